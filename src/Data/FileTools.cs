/*
 * Saves radio settings from a DataApplication, plus account values held as statics on FormMain, to
 * an indented XML stream, and loads them back from a file path. save writes one root element named
 * by theNameOfCompany, then one element per settings group whose attributes come in a fixed order
 * from the name arrays, then a list element with one child per channel. read walks every node,
 * picks sections by element name, and takes attributes by position rather than by name, so the
 * attribute order in save and the index order in read must stay in step. Parsed group values go
 * into a scratch DataApplication and are copied into the caller's object only when the root was
 * seen and no exception occurred. Account values go straight to FormMain as they are read.
 */
using System.IO;
using System.Xml;
namespace CPS_NoneDisplay.Data
{
    class FileTools
    {
        /// <summary>
        /// Root element name; save writes it and read uses it as a case label, so it must stay a
        /// const for the switch to compile, and a file is accepted only if some node carries
        /// exactly this name.
        /// </summary>
        private const string theNameOfCompany = "XY";
        /// <summary>
        /// Returns true when every section was written without an exception and false otherwise.
        /// The caller's stream is not closed, because CloseOutput keeps its default false, so the
        /// caller still owns and disposes it. The root element is never ended explicitly;
        /// XmlWriter.Close ends any element left open.
        /// </summary>
        public bool save(Stream path, DataApplication dat)
        {
            bool bok = false;
            XmlWriterSettings settings = new XmlWriterSettings();
            // Formatting only affects layout; read matches nodes by name and attributes by
            // position, so these settings can change without affecting loading.
            settings.Indent = true;
            // Puts each attribute on its own line, which takes effect only because Indent is on.
            settings.NewLineOnAttributes = true;
            XmlWriter xw = XmlWriter.Create(path, settings);
            try
            {
                xw.WriteStartDocument();
                // read looks for this root to decide whether to copy anything; a file without it
                // still reads back as true but loads none of the grouped values.
                xw.WriteStartElement(theNameOfCompany);
                saveDataInfo(xw, dat);
                // Reached only if saveDataInfo threw nothing; any exception, such as a null
                // settings group in dat, lands in the catch and the method reports false.
                bok = true;
            }
            catch
            {
                bok = false;
            }
            // Runs on both paths; Close flushes buffered output and ends the root and any element
            // a failure left open.
            xw.Close();
            return bok;
        }
        /// <summary>
        /// Writes the sections in a fixed order: the nodeOfICCIDInfo section, intercom basics,
        /// analog basics, radio basics, radio functions, the VFO channel, then the channel list.
        /// read finds sections by name, so their order does not matter to it, but within a section
        /// whose array holds the element name at [0], the name at index k becomes attribute k-1,
        /// which is what read's GetAttribute(k-1) expects.
        /// </summary>
        private void saveDataInfo(XmlWriter xWri, DataApplication dat)
        {
            // The account values come from FormMain's static fields, not from dat. Their positions
            // are 0 writeCode, 1 login flag, 2 writePWD, matching read's GetAttribute(0) to (2).
            xWri.WriteStartElement(nodeOfICCIDInfo[0]);
            xWri.WriteAttributeString(nodeOfICCIDInfo[1],FormMain.writeCode);
            // The bool is stored as "1" or "0" so that read can byte.Parse it; read only honours
            // the stored flag on platforms 0 and 2.
            if (FormMain.loginFlg) xWri.WriteAttributeString(nodeOfICCIDInfo[2],"1");
            else xWri.WriteAttributeString(nodeOfICCIDInfo[2], "0");
            xWri.WriteAttributeString(nodeOfICCIDInfo[3],FormMain.writePWD);
            xWri.WriteEndElement();
            //保存对讲基本参数
            xWri.WriteStartElement(nodeIntercomBasicInfo[0]);
            // read parses each of these with byte.Parse, so each stored text must be a whole
            // number from 0 to 255, or the later read fails as a whole.
            xWri.WriteAttributeString(nodeIntercomBasicInfo[1], dat.intercomBasicInfo.ToneQuality.ToString());
            xWri.WriteAttributeString(nodeIntercomBasicInfo[2], dat.intercomBasicInfo.SingleCallTimeOut.ToString());
            xWri.WriteAttributeString(nodeIntercomBasicInfo[3], dat.intercomBasicInfo.TxVolume.ToString());
            xWri.WriteAttributeString(nodeIntercomBasicInfo[4], dat.intercomBasicInfo.RxVolume.ToString());
            xWri.WriteAttributeString(nodeIntercomBasicInfo[5], dat.intercomBasicInfo.NetworkSet.ToString());
            xWri.WriteAttributeString(nodeIntercomBasicInfo[6], dat.intercomBasicInfo.SwitchPlatform.ToString());
            xWri.WriteAttributeString(nodeIntercomBasicInfo[7], dat.intercomBasicInfo.EarphoneVolume.ToString());
            xWri.WriteAttributeString(nodeIntercomBasicInfo[8], dat.intercomBasicInfo.SpkVolume.ToString());
            // Last attribute of this group: it is written under nodeIntercomBasicInfo[9] and read
            // back as GetAttribute(8).
            xWri.WriteAttributeString(nodeIntercomBasicInfo[9], dat.intercomBasicInfo.VolumnAuto.ToString());
            xWri.WriteEndElement();
            //保存模拟基本参数
            xWri.WriteStartElement(nodeOfAnaBasic[0]);
            // nodeOfAnaBasic holds seven attribute names after the element name; for example
            // StartUpChNum goes out under index 7 and is read back as GetAttribute(6).
            xWri.WriteAttributeString(nodeOfAnaBasic[1], dat.anaBasicInfo.Scan.ToString());
            xWri.WriteAttributeString(nodeOfAnaBasic[2], dat.anaBasicInfo.ChannelMode.ToString());
            xWri.WriteAttributeString(nodeOfAnaBasic[3], dat.anaBasicInfo.SingleToneFrequency.ToString());
            xWri.WriteAttributeString(nodeOfAnaBasic[4], dat.anaBasicInfo.DoubleToneTime.ToString());
            xWri.WriteAttributeString(nodeOfAnaBasic[5], dat.anaBasicInfo.DoubleToneGroup.ToString());
            xWri.WriteAttributeString(nodeOfAnaBasic[6], dat.anaBasicInfo.TxTimeOut.ToString());
            xWri.WriteAttributeString(nodeOfAnaBasic[7], dat.anaBasicInfo.StartUpChNum.ToString());
            xWri.WriteEndElement();

            //保存整机基本设置参数
            xWri.WriteStartElement(nodeOfRadioBasic[0]);
            // Eight attributes; LanguageMenu at [8] is read back as GetAttribute(7).
            xWri.WriteAttributeString(nodeOfRadioBasic[1], dat.radioBasicSetInfo.BackLightTime.ToString());
            xWri.WriteAttributeString(nodeOfRadioBasic[2], dat.radioBasicSetInfo.KeyTone.ToString());
            xWri.WriteAttributeString(nodeOfRadioBasic[3], dat.radioBasicSetInfo.AutoKeyLock.ToString());
            xWri.WriteAttributeString(nodeOfRadioBasic[4], dat.radioBasicSetInfo.ResetData.ToString());
            xWri.WriteAttributeString(nodeOfRadioBasic[5], dat.radioBasicSetInfo.BackgroundTheme.ToString());
            xWri.WriteAttributeString(nodeOfRadioBasic[6], dat.radioBasicSetInfo.StartUpVoice.ToString());
            xWri.WriteAttributeString(nodeOfRadioBasic[7], dat.radioBasicSetInfo.MenuVoice.ToString());
            xWri.WriteAttributeString(nodeOfRadioBasic[8], dat.radioBasicSetInfo.LanguageMenu.ToString());
            xWri.WriteEndElement();

            //保存整机功能参数
            xWri.WriteStartElement(nodeOfRadioFunc[0]);
            // Sixteen attributes follow; read takes them at indexes 0 to 15 in this same order.
            xWri.WriteAttributeString(nodeOfRadioFunc[1], dat.radioFuncSetInfo.IntercomSwitch.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[2], dat.radioFuncSetInfo.AnaSwitch.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[3], dat.radioFuncSetInfo.RxPriority.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[4], dat.radioFuncSetInfo.Transfer.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[5], dat.radioFuncSetInfo.Polling.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[6], dat.radioFuncSetInfo.GpsSwitch.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[7], dat.radioFuncSetInfo.SB1Select.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[8], dat.radioFuncSetInfo.SB2Select.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[9], dat.radioFuncSetInfo.SaveBattery.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[10], dat.radioFuncSetInfo.BackLightLv.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[11], dat.radioFuncSetInfo.MainChSelect.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[12], dat.radioFuncSetInfo.SimSwitch.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[13], dat.radioFuncSetInfo.PowerOnDefaultPlatform.ToString());
            xWri.WriteAttributeString(nodeOfRadioFunc[14], dat.radioFuncSetInfo.NowPlatform.ToString());
            //该处为时区、PTT提示音
            xWri.WriteAttributeString(nodeOfRadioFunc[15], dat.radioFuncSetInfo.TimeZone.ToString());
            // TimeZone and PTTTone sit last at [15] and [16] and are read as GetAttribute(14) and
            // (15). A new attribute has to be appended at the end of both the array and read's
            // case to keep earlier indexes valid.
            xWri.WriteAttributeString(nodeOfRadioFunc[16], dat.radioFuncSetInfo.PTTTone.ToString());
            xWri.WriteEndElement();
            //VFO信道参数
            xWri.WriteStartElement("VFO信道参数");
            // The first six values are written as text and read back unchanged as text.
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[0], dat.vfoChannelInfo.ChName);
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[1], dat.vfoChannelInfo.RxFreq);
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[2], dat.vfoChannelInfo.TxFreq);
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[3], dat.vfoChannelInfo.FreqErrFrequency);
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[4], dat.vfoChannelInfo.RxCtsDcs);
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[5], dat.vfoChannelInfo.TxCtsDcs);
            // From TxDoubleToneStart on, values are converted with ToString and read back with
            // byte.Parse at the same indexes 6 to 12.
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[6], dat.vfoChannelInfo.TxDoubleToneStart.ToString());
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[7], dat.vfoChannelInfo.TxDoubleToneEnd.ToString());
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[8], dat.vfoChannelInfo.PowerMode.ToString());
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[9], dat.vfoChannelInfo.DirectionOfFreqErr.ToString());
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[10], dat.vfoChannelInfo.FrequencyStep.ToString());
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[11], dat.vfoChannelInfo.Sq.ToString());
            xWri.WriteAttributeString(nodeOfVFOChannelInfo[12], dat.vfoChannelInfo.BandWide.ToString());
            xWri.WriteEndElement();

            //循环保存信道参数
            xWri.WriteStartElement("信道参数列表");
            // The list wrapper has no case in read and is skipped there; read relies only on the
            // child elements and numbers them by their order in the file. Every entry of
            // dat.channelInfo is written, so an array of n entries gives n children.
            for (int ch = 0; ch < dat.channelInfo.Length; ch++)
            {
                xWri.WriteStartElement("信道数据");
                // Same 13 attributes in the same order as the VFO element; nodeOfChannelInfo index
                // k is read back as GetAttribute(k).
                xWri.WriteAttributeString(nodeOfChannelInfo[0], dat.channelInfo[ch].ChName);
                xWri.WriteAttributeString(nodeOfChannelInfo[1], dat.channelInfo[ch].RxFreq);
                xWri.WriteAttributeString(nodeOfChannelInfo[2], dat.channelInfo[ch].TxFreq);
                xWri.WriteAttributeString(nodeOfChannelInfo[3], dat.channelInfo[ch].FreqErrFrequency);
                xWri.WriteAttributeString(nodeOfChannelInfo[4], dat.channelInfo[ch].RxCtsDcs);
                xWri.WriteAttributeString(nodeOfChannelInfo[5], dat.channelInfo[ch].TxCtsDcs);
                xWri.WriteAttributeString(nodeOfChannelInfo[6], dat.channelInfo[ch].TxDoubleToneStart.ToString());
                xWri.WriteAttributeString(nodeOfChannelInfo[7], dat.channelInfo[ch].TxDoubleToneEnd.ToString());
                xWri.WriteAttributeString(nodeOfChannelInfo[8], dat.channelInfo[ch].PowerMode.ToString());
                xWri.WriteAttributeString(nodeOfChannelInfo[9], dat.channelInfo[ch].DirectionOfFreqErr.ToString());
                xWri.WriteAttributeString(nodeOfChannelInfo[10], dat.channelInfo[ch].FrequencyStep.ToString());
                xWri.WriteAttributeString(nodeOfChannelInfo[11], dat.channelInfo[ch].Sq.ToString());
                xWri.WriteAttributeString(nodeOfChannelInfo[12], dat.channelInfo[ch].BandWide.ToString());

                // A channel element carries only attributes, so the writer emits it as an empty
                // element with no separate end tag, and read meets each channel's name exactly
                // once.
                xWri.WriteEndElement();
            }
            // Ends the channel list; the root stays open until save calls Close.
            xWri.WriteEndElement();
        }

        /// <summary>
        /// 对讲通用
        /// </summary>
        private string[] nodeIntercomBasicInfo = new string[] { "公网基本参数", "音质", "单呼超时", "发送音量", "接收音量", "网络设置", "平台切换", "耳机音量", "喇叭音量", "音量自适应"};
        /// <summary>
        /// 模拟基本参数
        /// </summary>
        private string[] nodeOfAnaBasic = new string[] { "模拟基本参数", "扫描功能", "信道模式", "单音频率", "双音时间", "双音频组", "发射超时", "开机信道号" };
        /// <summary>
        /// 整机基本设置
        /// </summary>
        private string[] nodeOfRadioBasic = new string[] { "整机基本设置", "背光时间", "按键音", "自动键锁", "复位数据", "背景主题", "开机播报", "菜单播报", "语言菜单" };
        /// <summary>
        /// 整机功能设置
        /// </summary>
        private string[] nodeOfRadioFunc = new string[] { "整机功能设置", "公网开关", "模拟开关", "接收优先", "中转", "巡检", "GPS开关", "侧键1选择", "侧键2选择", "省电", "背光灯等级", "主信道选择", "SIM卡选择", "开机默认平台", "当前平台","时区","PTT提示音" };
        /// <summary>
        /// 信道参数内容
        /// </summary>
        private string[] nodeOfChannelInfo = new string[] { "信道名称", "接收频率", "发射频率", "频差频率", "接收亚音频", "发射亚音频", "发射双音开始", "发射双音结束", "功率", "频差方向", "频率步进", "静噪", "带宽"};
        /// <summary>
        /// VFO信道参数内容
        /// </summary>
        private string[] nodeOfVFOChannelInfo = new string[] { "信道名称", "接收频率", "发射频率", "频差频率", "接收亚音频", "发射亚音频", "发射双音开始", "发射双音结束", "功率", "频差方向", "频率步进", "静噪", "带宽" };
        /// <summary>
        /// ICCID参数信息
        /// </summary>
        private string[] nodeOfICCIDInfo = new string[] {"公网账号", "ICCID", "账号登录使能", "卓智达登入密码" };
        /// <summary>
        /// Returns false if opening, parsing or any conversion throws; an exception during reading
        /// leaves dat unchanged. Returns true otherwise, even when no root named theNameOfCompany
        /// appeared, and in that case dat is left unchanged as well.
        /// </summary>
        public bool read(string path, DataApplication dat)
        {
            // Scratch target for everything parsed; its fresh default values are what any section
            // or channel missing from the file ends up copying into dat.
            DataApplication datTmp = new DataApplication();
            XmlReader xr = null;
            try
            {
                // Counts channel elements seen so far, so the n-th one in document order fills
                // entry n-1. A file with more channel elements than the array holds throws on the
                // index, and the method returns false.
                int ChannelIndex = 0;
                // Set only when a node named theNameOfCompany is met; it guards the copy into dat.
                bool bRootFound = false;
                xr = XmlReader.Create(path);
                while (xr.Read())
                {
                    // Every node is matched by name, including the declaration and whitespace. In
                    // a file written by save, end tags occur only for the root and the channel
                    // list, and only the root has a case, which just sets the flag again. An
                    // explicit end tag on a section element in an edited file would reach its
                    // case, where GetAttribute(0) throws and the read fails.
                    switch (xr.Name)
                    {
                        case theNameOfCompany:
                            bRootFound = true;
                            break;
                        case "公网基本参数":
                            // Attributes are taken by position, one lower than their index in
                            // nodeIntercomBasicInfo. byte.Parse throws on an empty or non-numeric
                            // value and on anything above 255, for example "256", and an index
                            // past the last attribute throws too; either ends the read with false.
                            datTmp.intercomBasicInfo.ToneQuality = byte.Parse(xr.GetAttribute(0));
                            datTmp.intercomBasicInfo.SingleCallTimeOut = byte.Parse(xr.GetAttribute(1));
                            datTmp.intercomBasicInfo.TxVolume = byte.Parse(xr.GetAttribute(2));
                            datTmp.intercomBasicInfo.RxVolume = byte.Parse(xr.GetAttribute(3));
                            datTmp.intercomBasicInfo.NetworkSet = byte.Parse(xr.GetAttribute(4));
                            datTmp.intercomBasicInfo.SwitchPlatform = byte.Parse(xr.GetAttribute(5));
                            datTmp.intercomBasicInfo.EarphoneVolume = byte.Parse(xr.GetAttribute(6));
                            datTmp.intercomBasicInfo.SpkVolume = byte.Parse(xr.GetAttribute(7));

                            datTmp.intercomBasicInfo.VolumnAuto = byte.Parse(xr.GetAttribute(8));
                            break;
                        case "公网账号":
                            // Unlike the other sections, these values go straight into FormMain's
                            // static fields instead of datTmp, so they take effect even if a later
                            // section fails or the root is never found.
                            FormMain.writeCode = xr.GetAttribute(0);
                            byte login = byte.Parse(xr.GetAttribute(1));
                            FormMain.writePWD = xr.GetAttribute(2);
                            // On platforms 0 and 2 only a stored 1 gives true; on any other
                            // platform the flag is forced on, so with Platform 1 and a stored 0,
                            // loginFlg still ends up true.
                            if(FormMain.Platform == 0 || FormMain.Platform == 2)
                            {
                                if (login == 1) FormMain.loginFlg = true;
                                else FormMain.loginFlg = false;
                            }
                            else
                            {
                                FormMain.loginFlg = true;
                            }
                            break;
                        case "模拟基本参数":
                            // Seven attributes at indexes 0 to 6, in nodeOfAnaBasic order from [1]
                            // to [7].
                            datTmp.anaBasicInfo.Scan = byte.Parse(xr.GetAttribute(0));
                            datTmp.anaBasicInfo.ChannelMode = byte.Parse(xr.GetAttribute(1));
                            datTmp.anaBasicInfo.SingleToneFrequency = byte.Parse(xr.GetAttribute(2));
                            datTmp.anaBasicInfo.DoubleToneTime = byte.Parse(xr.GetAttribute(3));
                            datTmp.anaBasicInfo.DoubleToneGroup = byte.Parse(xr.GetAttribute(4));
                            datTmp.anaBasicInfo.TxTimeOut = byte.Parse(xr.GetAttribute(5));
                            datTmp.anaBasicInfo.StartUpChNum = byte.Parse(xr.GetAttribute(6));
                            break;
                        case "整机基本设置":
                            // Eight attributes at indexes 0 to 7, in nodeOfRadioBasic order from
                            // [1] to [8].
                            datTmp.radioBasicSetInfo.BackLightTime = byte.Parse(xr.GetAttribute(0));
                            datTmp.radioBasicSetInfo.KeyTone = byte.Parse(xr.GetAttribute(1));
                            datTmp.radioBasicSetInfo.AutoKeyLock = byte.Parse(xr.GetAttribute(2));
                            datTmp.radioBasicSetInfo.ResetData = byte.Parse(xr.GetAttribute(3));
                            datTmp.radioBasicSetInfo.BackgroundTheme = byte.Parse(xr.GetAttribute(4));
                            datTmp.radioBasicSetInfo.StartUpVoice = byte.Parse(xr.GetAttribute(5));
                            datTmp.radioBasicSetInfo.MenuVoice = byte.Parse(xr.GetAttribute(6));
                            datTmp.radioBasicSetInfo.LanguageMenu = byte.Parse(xr.GetAttribute(7));
                            break;
                        case "整机功能设置":
                            // Sixteen attributes at indexes 0 to 15, matching nodeOfRadioFunc[1]
                            // to [16].
                            datTmp.radioFuncSetInfo.IntercomSwitch = byte.Parse(xr.GetAttribute(0));
                            datTmp.radioFuncSetInfo.AnaSwitch = byte.Parse(xr.GetAttribute(1));
                            datTmp.radioFuncSetInfo.RxPriority = byte.Parse(xr.GetAttribute(2));
                            datTmp.radioFuncSetInfo.Transfer = byte.Parse(xr.GetAttribute(3));
                            datTmp.radioFuncSetInfo.Polling = byte.Parse(xr.GetAttribute(4));
                            datTmp.radioFuncSetInfo.GpsSwitch = byte.Parse(xr.GetAttribute(5));
                            datTmp.radioFuncSetInfo.SB1Select = byte.Parse(xr.GetAttribute(6));
                            datTmp.radioFuncSetInfo.SB2Select = byte.Parse(xr.GetAttribute(7));
                            datTmp.radioFuncSetInfo.SaveBattery = byte.Parse(xr.GetAttribute(8));
                            datTmp.radioFuncSetInfo.BackLightLv = byte.Parse(xr.GetAttribute(9));
                            datTmp.radioFuncSetInfo.MainChSelect = byte.Parse(xr.GetAttribute(10));
                            datTmp.radioFuncSetInfo.SimSwitch = byte.Parse(xr.GetAttribute(11));
                            datTmp.radioFuncSetInfo.PowerOnDefaultPlatform = byte.Parse(xr.GetAttribute(12));
                            datTmp.radioFuncSetInfo.NowPlatform = byte.Parse(xr.GetAttribute(13));
                            //该处为时区、PTT提示音
                            datTmp.radioFuncSetInfo.TimeZone = byte.Parse(xr.GetAttribute(14));
                            datTmp.radioFuncSetInfo.PTTTone = byte.Parse(xr.GetAttribute(15));
                            break;
                        // Fills the next channel slot in place, so a file with fewer channel
                        // elements leaves the remaining datTmp entries at their defaults, and
                        // those then overwrite dat's entries during the copy.
                        case "信道数据":
                            //将读入的数据暂时存入临时配置类
                            datTmp.channelInfo[ChannelIndex].ChName = xr.GetAttribute(0); //读取信道名称
                            datTmp.channelInfo[ChannelIndex].RxFreq = xr.GetAttribute(1); //读取接收频率
                            datTmp.channelInfo[ChannelIndex].TxFreq = xr.GetAttribute(2); //读取发射频率
                            datTmp.channelInfo[ChannelIndex].FreqErrFrequency = xr.GetAttribute(3);//读取频差频率
                            datTmp.channelInfo[ChannelIndex].RxCtsDcs = xr.GetAttribute(4);//读取接收亚音频
                            datTmp.channelInfo[ChannelIndex].TxCtsDcs = xr.GetAttribute(5);//读取发射亚音频
                            // The six values above are kept as stored text; from here on each is
                            // parsed as a byte.
                            datTmp.channelInfo[ChannelIndex].TxDoubleToneStart = byte.Parse(xr.GetAttribute(6));
                            datTmp.channelInfo[ChannelIndex].TxDoubleToneEnd = byte.Parse(xr.GetAttribute(7));
                            datTmp.channelInfo[ChannelIndex].PowerMode = byte.Parse(xr.GetAttribute(8));
                            datTmp.channelInfo[ChannelIndex].DirectionOfFreqErr = byte.Parse(xr.GetAttribute(9));
                            datTmp.channelInfo[ChannelIndex].FrequencyStep = byte.Parse(xr.GetAttribute(10));
                            datTmp.channelInfo[ChannelIndex].Sq = byte.Parse(xr.GetAttribute(11));
                            datTmp.channelInfo[ChannelIndex].BandWide = byte.Parse(xr.GetAttribute(12));
                            //递增索引
                            ChannelIndex++;
                            break;
                        // Same positional layout as a channel element, but there is only one VFO
                        // slot, so a second VFO element in the file would overwrite the first.
                        case "VFO信道参数":
                            //将读入的数据暂时存入临时配置类
                            datTmp.vfoChannelInfo.ChName = xr.GetAttribute(0); //读取信道名称
                            datTmp.vfoChannelInfo.RxFreq = xr.GetAttribute(1); //读取接收频率
                            datTmp.vfoChannelInfo.TxFreq = xr.GetAttribute(2); //读取发射频率
                            datTmp.vfoChannelInfo.FreqErrFrequency = xr.GetAttribute(3);//读取频差频率
                            datTmp.vfoChannelInfo.RxCtsDcs = xr.GetAttribute(4);//读取接收亚音频
                            datTmp.vfoChannelInfo.TxCtsDcs = xr.GetAttribute(5);//读取发射亚音频
                            datTmp.vfoChannelInfo.TxDoubleToneStart = byte.Parse(xr.GetAttribute(6));
                            datTmp.vfoChannelInfo.TxDoubleToneEnd = byte.Parse(xr.GetAttribute(7));
                            datTmp.vfoChannelInfo.PowerMode = byte.Parse(xr.GetAttribute(8));
                            datTmp.vfoChannelInfo.DirectionOfFreqErr = byte.Parse(xr.GetAttribute(9));
                            datTmp.vfoChannelInfo.FrequencyStep = byte.Parse(xr.GetAttribute(10));
                            datTmp.vfoChannelInfo.Sq = byte.Parse(xr.GetAttribute(11));
                            datTmp.vfoChannelInfo.BandWide = byte.Parse(xr.GetAttribute(12));
                            break;
                    }
                }
                // Released as soon as the last node is read, before any of dat is touched.
                xr.Close();
                // Copies the staged values field by field into the caller's object, so references
                // the rest of the program holds to dat and its parts stay valid. Every field parsed
                // above is copied.
                if (bRootFound)
                {
                    //将临时区的数据读入到设置文件中：
                    //对讲基本信息读取
                    dat.intercomBasicInfo.ToneQuality = datTmp.intercomBasicInfo.ToneQuality;
                    dat.intercomBasicInfo.SingleCallTimeOut = datTmp.intercomBasicInfo.SingleCallTimeOut;
                    dat.intercomBasicInfo.TxVolume = datTmp.intercomBasicInfo.TxVolume;
                    dat.intercomBasicInfo.RxVolume = datTmp.intercomBasicInfo.RxVolume;
                    dat.intercomBasicInfo.NetworkSet = datTmp.intercomBasicInfo.NetworkSet;
                    dat.intercomBasicInfo.SwitchPlatform = datTmp.intercomBasicInfo.SwitchPlatform;
                    dat.intercomBasicInfo.EarphoneVolume = datTmp.intercomBasicInfo.EarphoneVolume;
                    dat.intercomBasicInfo.SpkVolume = datTmp.intercomBasicInfo.SpkVolume;
                    dat.intercomBasicInfo.VolumnAuto = datTmp.intercomBasicInfo.VolumnAuto;
                    //模拟基本信息读取
                    dat.anaBasicInfo.Scan = datTmp.anaBasicInfo.Scan;
                    dat.anaBasicInfo.ChannelMode = datTmp.anaBasicInfo.ChannelMode;
                    dat.anaBasicInfo.SingleToneFrequency = datTmp.anaBasicInfo.SingleToneFrequency;
                    dat.anaBasicInfo.DoubleToneTime = datTmp.anaBasicInfo.DoubleToneTime;
                    dat.anaBasicInfo.DoubleToneGroup = datTmp.anaBasicInfo.DoubleToneGroup;
                    dat.anaBasicInfo.TxTimeOut = datTmp.anaBasicInfo.TxTimeOut;
                    dat.anaBasicInfo.StartUpChNum = datTmp.anaBasicInfo.StartUpChNum;
                    //整机基本设置读取
                    dat.radioBasicSetInfo.BackLightTime = datTmp.radioBasicSetInfo.BackLightTime;
                    dat.radioBasicSetInfo.KeyTone = datTmp.radioBasicSetInfo.KeyTone;
                    dat.radioBasicSetInfo.AutoKeyLock = datTmp.radioBasicSetInfo.AutoKeyLock;
                    dat.radioBasicSetInfo.ResetData = datTmp.radioBasicSetInfo.ResetData;
                    dat.radioBasicSetInfo.BackgroundTheme = datTmp.radioBasicSetInfo.BackgroundTheme;
                    dat.radioBasicSetInfo.StartUpVoice = datTmp.radioBasicSetInfo.StartUpVoice;
                    dat.radioBasicSetInfo.MenuVoice = datTmp.radioBasicSetInfo.MenuVoice;
                    dat.radioBasicSetInfo.LanguageMenu = datTmp.radioBasicSetInfo.LanguageMenu;
                    //整机功能设置读取
                    dat.radioFuncSetInfo.IntercomSwitch = datTmp.radioFuncSetInfo.IntercomSwitch;
                    dat.radioFuncSetInfo.AnaSwitch = datTmp.radioFuncSetInfo.AnaSwitch;
                    dat.radioFuncSetInfo.RxPriority = datTmp.radioFuncSetInfo.RxPriority;
                    dat.radioFuncSetInfo.Transfer = datTmp.radioFuncSetInfo.Transfer;
                    dat.radioFuncSetInfo.Polling = datTmp.radioFuncSetInfo.Polling;
                    dat.radioFuncSetInfo.GpsSwitch = datTmp.radioFuncSetInfo.GpsSwitch;
                    dat.radioFuncSetInfo.SB1Select = datTmp.radioFuncSetInfo.SB1Select;
                    dat.radioFuncSetInfo.SB2Select = datTmp.radioFuncSetInfo.SB2Select;
                    dat.radioFuncSetInfo.SaveBattery = datTmp.radioFuncSetInfo.SaveBattery;
                    dat.radioFuncSetInfo.BackLightLv = datTmp.radioFuncSetInfo.BackLightLv;
                    dat.radioFuncSetInfo.MainChSelect = datTmp.radioFuncSetInfo.MainChSelect;
                    dat.radioFuncSetInfo.SimSwitch = datTmp.radioFuncSetInfo.SimSwitch;
                    dat.radioFuncSetInfo.PowerOnDefaultPlatform = datTmp.radioFuncSetInfo.PowerOnDefaultPlatform;
                    dat.radioFuncSetInfo.NowPlatform = datTmp.radioFuncSetInfo.NowPlatform;
                    dat.radioFuncSetInfo.TimeZone = datTmp.radioFuncSetInfo.TimeZone;
                    dat.radioFuncSetInfo.PTTTone = datTmp.radioFuncSetInfo.PTTTone;
                    //信道参数
                    for (int i = 0; i < dat.channelInfo.Length; i++)
                    {
                        // The loop runs over dat's array length and indexes datTmp with the same
                        // i, so datTmp's array must be at least as long. Entries the file did not
                        // fill copy datTmp's defaults; for example, a file with 10 channels read
                        // into a 16-entry array resets entries 10 to 15.
                        dat.channelInfo[i].ChName = datTmp.channelInfo[i].ChName;
                        dat.channelInfo[i].RxFreq = datTmp.channelInfo[i].RxFreq;
                        dat.channelInfo[i].TxFreq = datTmp.channelInfo[i].TxFreq;
                        dat.channelInfo[i].FreqErrFrequency = datTmp.channelInfo[i].FreqErrFrequency;
                        dat.channelInfo[i].RxCtsDcs = datTmp.channelInfo[i].RxCtsDcs;
                        dat.channelInfo[i].TxCtsDcs = datTmp.channelInfo[i].TxCtsDcs;
                        dat.channelInfo[i].TxDoubleToneStart = datTmp.channelInfo[i].TxDoubleToneStart;
                        dat.channelInfo[i].TxDoubleToneEnd = datTmp.channelInfo[i].TxDoubleToneEnd;
                        dat.channelInfo[i].PowerMode = datTmp.channelInfo[i].PowerMode;
                        dat.channelInfo[i].DirectionOfFreqErr = datTmp.channelInfo[i].DirectionOfFreqErr;
                        dat.channelInfo[i].FrequencyStep = datTmp.channelInfo[i].FrequencyStep;
                        dat.channelInfo[i].Sq = datTmp.channelInfo[i].Sq;
                        dat.channelInfo[i].BandWide = datTmp.channelInfo[i].BandWide;


                    }
                    // If the file had no VFO element, these lines copy datTmp's fresh defaults
                    // over dat's current VFO values.
                    dat.vfoChannelInfo.ChName = datTmp.vfoChannelInfo.ChName;
                    dat.vfoChannelInfo.RxFreq = datTmp.vfoChannelInfo.RxFreq;
                    dat.vfoChannelInfo.TxFreq = datTmp.vfoChannelInfo.TxFreq;
                    dat.vfoChannelInfo.FreqErrFrequency = datTmp.vfoChannelInfo.FreqErrFrequency;
                    dat.vfoChannelInfo.RxCtsDcs = datTmp.vfoChannelInfo.RxCtsDcs;
                    dat.vfoChannelInfo.TxCtsDcs = datTmp.vfoChannelInfo.TxCtsDcs;
                    dat.vfoChannelInfo.TxDoubleToneStart = datTmp.vfoChannelInfo.TxDoubleToneStart;
                    dat.vfoChannelInfo.TxDoubleToneEnd = datTmp.vfoChannelInfo.TxDoubleToneEnd;
                    dat.vfoChannelInfo.PowerMode = datTmp.vfoChannelInfo.PowerMode;
                    dat.vfoChannelInfo.DirectionOfFreqErr = datTmp.vfoChannelInfo.DirectionOfFreqErr;
                    dat.vfoChannelInfo.FrequencyStep = datTmp.vfoChannelInfo.FrequencyStep;
                    dat.vfoChannelInfo.Sq = datTmp.vfoChannelInfo.Sq;
                    dat.vfoChannelInfo.BandWide = datTmp.vfoChannelInfo.BandWide;
                }

                // Also reached when bRootFound stayed false, so true means only that no exception
                // occurred, not that dat was updated.
                return true;
            }
            catch
            {
                // A file that fails part way is closed here, so it can be saved over at once.
                if (xr != null) xr.Close();
                return false;
            }
        }
    }
}
