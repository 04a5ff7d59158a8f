/*
 * Programs a radio over a serial port. DoIt either reads the device's settings memory into a
 * 912-byte image and unpacks it into a DataApplication, or packs one into that image and writes it
 * back in 8-byte blocks. DoIt3 writes or reads a code through text AT commands. Each step is a
 * polling loop over state that sends a command and waits for a reply framed as 0x53 0x59, two
 * address bytes, command, length, payload and XOR checksum. A timer thread shares flagRetry,
 * timesForRetry and flagTransmitting with these loops and ends a stalled step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using System.Timers;
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// One instance serves one session in the direction fixed by the constructor. readInfo relies
    /// on the starting values of eepAddr, bufDataIdx and the address bytes in read_cmd, and nothing
    /// in the class sets them back, so a read starts at address 64 only on a fresh instance.
    /// Several results, such as Platform, Version, writeCode, writePWD and loginFlg, are also
    /// written to static FormMain fields and outlive the instance.
    /// </summary>
    class WriFreq
    {
        private MySerialPort sP; //COM口
        private System.Timers.Timer timer; //定时器
        /// <summary>
        /// Snapshot of port names, taken once in the constructor. SearchPorts walks this array, so
        /// a port that appears after construction is not tried.
        /// </summary>
        private string[] Ports; //端口号数组
        private bool F;
        private void TimerInit() //定时器初始化
        {
            timer = new System.Timers.Timer();
            // This interval is the unit of the retry budget. With timesForRetry at 3, a step that
            // gets no reset is ended on the third tick, between 1.2 and 1.8 s after its last
            // reset, depending on where the first tick falls.
            timer.Interval = 600; //初始化发送电台联络命令后，定时器的时间
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed); //绑定事件方法
            timer.AutoReset = true; //自动更新
            timer.Enabled = true;   //启用定时器
        }
        private DataApplication dataApplication = new DataApplication();
        private byte counts = 0;
        public bool model_pd = true;            //Y100~Y130为true; Y5机型false
        /// <summary>
        /// Nothing in this class sets this to true. In every binary receive state the branch
        /// guarded by it is therefore skipped, and the branch that checks the first frame after a
        /// command is the one that runs.
        /// </summary>
        private bool single_comport = false;    //单通口 for Y130
        public int progressV = 96;              //半双工串口写频进度条的数值，Y100到Y130为96（56+40），Y5为52

        /// <summary>
        /// Shared by all binary receive states. It turns true once the six header bytes of the
        /// current reply sit in bufForReceiveData[0..5], so that later passes only wait for the
        /// payload. Each send step clears it.
        /// </summary>
        private bool headerReceived = false;  			//接收到包头 SYXX		
        /// <summary>
        /// Copied from header byte 5. It counts the bytes that follow the header, checksum
        /// included, so a whole reply is 6 + packetPageLen bytes long.
        /// </summary>
        private int packetPageLen = 0;		    //包的长度
        /// <summary>
        /// Frame counter for single_comport mode. It is 1 while the first frame after a command is
        /// read and dropped, and 2 when the next frame is checked. Each send step sets it back to
        /// 1.
        /// </summary>
        private int times = 1;
        private int pkt_count = 0;
        /// <summary>
        /// Bytes copied out of each read reply. It matches the count byte 0x10 in read_cmd, and
        /// readInfo advances eepAddr by the same 16, so image index and device address stay equal.
        /// </summary>
        private int data_count = 16;
        /// <summary>
        /// The receive checksum starts at index 2, so the two header bytes 0x53 0x59 lie outside
        /// it. This matches the range Composition_Package uses on the send side.
        /// </summary>
        private int pktIdx = 2;
        /// <summary>
        /// Index of a reply's checksum byte, 5 + packetPageLen, which is the last byte of the
        /// frame. For packetPageLen 3 the frame spans bytes 0 to 8, and byte 8 is the checksum.
        /// </summary>
        private int chkIdx = 0;
        /// <summary>
        /// Replies carry their payload from index 6, right after the six header bytes.
        /// </summary>
        private int dataIdx = 6;
        private byte[] send_data_package = new byte[100];//发送数据包

        /// <summary>
        /// Image of device addresses 0 to 911, indexed by address. readInfo fills it and
        /// RecdataForAppdata then unpacks it. In the other direction AppdataToRecdataBuf fills it
        /// and writeInfo sends it. On a new instance, addresses that neither side touches stay
        /// zero.
        /// </summary>
        private byte[] bufDataApplication = new byte[912]; //读的数据


        //Y100-130机型偏移
        private int DATABLOCKCOUNT = 64;
        /// <summary>
        /// Section start addresses in the image: 64 intercom, 72 analog and 80 radio basic (8 bytes
        /// each), 88 radio function (16 bytes), 224 the VFO record and 272 the channel records at
        /// 40 bytes apiece. The span 272 to 911 is 640 bytes, room for exactly 16 records.
        /// </summary>
        private const int INTERCOMBASICOFFSET = 64;
        private const int ANABASICOFFSET = 72;
        private const int RADIOBASICSETOFFSET = 80;
        private const int RADIOFUNCOFFSET = 88;
        private const int VFOCHANNELOFFSET = 224;
        private const int CHANNELOFFSET = 272;
        /// <summary>
        /// Next index into bufDataApplication, used by readInfo's 16-byte copy and by writeInfo's
        /// 8-byte slice. It starts equal to eepAddr and is moved together with it at every address
        /// jump.
        /// </summary>
        private int bufDataIdx = INTERCOMBASICOFFSET;

        /// <summary>
        /// Read request. Bytes 2 and 3 are the start address, low byte first, so 0x40 0x00 means
        /// 64. Byte 4 is the command, byte 5 the length 2 (count byte plus checksum), and byte 6
        /// the count of 16. The last byte is overwritten by Composition_Package before each send.
        /// </summary>
        byte[] read_cmd = new byte[]{0x53,0x59,0x40,0x00,0x72,0x02,0x10,0xff};//读端口命令
        /// <summary>
        /// end() sends this command, and rst() sends rst_cmd, exactly as stored, without
        /// Composition_Package. Neither method reads a reply to it.
        /// </summary>
        byte[] finish_cmd = new byte[]{0x53, 0x59, 0x00, 0x00, 0x65, 0x03, 0x45, 0x4E, 0x44};//结束通讯命令
        byte[] rst_cmd = new byte[] { 0x53, 0x59, 0x00, 0x00, 0x65, 0x03, 0x52, 0x53, 0x54 };//重启设备
        /// <summary>
        /// Holds only the five fixed header bytes between uses. checkPwd appends the length, the
        /// sub-command, the password and a checksum slot, sends the frame, then trims the list back
        /// to these five.
        /// </summary>
        List<byte> customerPwd_cmd = new List<byte>{0x53, 0x59, 0x00, 0x00, 0x69};//验证开机密码命令
        /// <summary>
        /// The model and version requests share one frame shape, with sub-commands 0x02 and 0x01.
        /// Their last byte is the checksum slot, which is rewritten in place on the shared array
        /// each time they are sent.
        /// </summary>
        private byte[] read_Model_cmd = new byte[] { 0x53, 0x59, 0x00, 0x00, 0x69, 0x02, 0x02, 0x00 };
        private byte[] read_Version_cmd = new byte[] { 0x53, 0x59, 0x00, 0x00, 0x69, 0x02, 0x01, 0x00 };

        /// <summary>
        /// wirteCode and readCode send these ASCII line commands. Their replies are raw text, read
        /// straight from the port, not 0x53 0x59 frames.
        /// </summary>
        private byte[] searchCom_cmd = Encoding.ASCII.GetBytes("AT+XY=?\r\n"); //公司开机密码搜索开机码命令
        /// <summary>
        /// Built at construction from FormMain.writeCode as it is at that moment, padded with NUL
        /// to 19 characters. wirteCode rebuilds both writeOpen_cmd and writeColse_cmd before it
        /// sends either, so these initial values are not what goes out.
        /// </summary>
        private byte[] writeOpen_cmd = Encoding.ASCII.GetBytes("AT+XYACCOUNT=1,"
                                                        + FormMain.writeCode.PadRight(19, '\x00')+ "\r\n");//公司开机密码：开机码输入命令
        private byte[] writeColse_cmd = Encoding.ASCII.GetBytes("AT+XYACCOUNT=0,0000000000000000000\r\n");//公司开机密码：开机码屏蔽命令
        private byte[] readCode_cmd = Encoding.ASCII.GetBytes("AT+XYACCOUNT=?\r\n");//公司开机密码：开机码查询命令
        private byte[] readPWD4_cmd = Encoding.ASCII.GetBytes("AT+XYACCOUNT=4\r\n");//公司开机密码：读修改密码命令
        private byte[] readPWD3_cmd = Encoding.ASCII.GetBytes("AT+XYACCOUNT=3\r\n");//公司开机密码：读厂商密码命令
        private byte[] buf1 = new byte[8];//存读写端口

        /// <summary>
        /// Sent as plain text with no frame or checksum. The device answers with a single byte,
        /// which handshake compares to 0x41.
        /// </summary>
        private byte[] handshake_cmd = Encoding.ASCII.GetBytes("PROGRAM\r\n");//握手命令
        /// <summary>
        /// Write request. The address sits at bytes 2 and 3, low byte first, and the command at
        /// byte 4. The length is 9, counting eight data bytes plus the checksum. Data fills bytes 6
        /// to 13 and the checksum is byte 14. DoIt sets the first address, and writeInfo copies in
        /// each slice before computing the checksum.
        /// </summary>
        private byte[] write_cmd = new byte[] { 0x53, 0x59, 0x40, 0x00, 0x77, 0x09,
                0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };//写端口命令

        private byte[] TabelEndCommucation = new byte[4] { 0x45,0x4e,0x44, 0x23 };//表尾

        /// <summary>
        /// Scratch buffer shared by every step. It holds binary replies with the header at 0 to 5
        /// and the payload from 6, and it also holds whole text replies for the AT commands. Each
        /// step overwrites what the previous one left.
        /// </summary>
        private byte[] bufForReceiveData = new byte[206];
        /// <summary>
        /// After a read, this is a new DataApplication that RecdataForAppdata fills. In write mode
        /// it is the caller's object, the same one appData refers to.
        /// </summary>
        public DataApplication bufForData = null;
        /// <summary>
        /// Source for AppdataToRecdataBuf in write mode. In read mode it holds the caller's object,
        /// which RecdataForAppdata never writes to.
        /// </summary>
        private DataApplication appData = null;

        DataApplication dataApp = new DataApplication();

        /// <summary>
        /// Device address of the block being transferred. readInfo moves it by 16 up to 896, and
        /// writeInfo moves it by 8 up to eepEndAddr. DoIt sets it only for writes, so a read uses
        /// the initial 64.
        /// </summary>
        public ushort eepAddr = INTERCOMBASICOFFSET;
        /// <summary>
        /// Address of the last block that writeInfo sends; DoIt sets it per write type, to 64 or
        /// 904. readInfo ignores it and stops at a fixed 896 instead.
        /// </summary>
        public ushort eepEndAddr = 896;
        public ushort eepAddr1 = 992;

        public MySerialPort sp = null;
        public WRIFREQ_DIR opDir = WRIFREQ_DIR.DIR_READ;
        /// <summary>
        /// Current step of whichever worker loop is running; each worker sets its own first state
        /// on entry. Timer_Elapsed also reads this field and can change it.
        /// </summary>
        public STATE state = STATE.STATE_HANDSHAKE1;
        /// <summary>
        /// Run flag for the worker loops. DoIt, DoIt3, end and rst set it, and Timer_Elapsed clears
        /// it when the retry budget runs out. Every loop tests it at the top, so clearing it makes
        /// the current worker fall out and return false.
        /// </summary>
        public bool flagTransmitting = false;
        /// <summary>
        /// Set by Timer_Elapsed while it runs. On any pass that sees it true, a worker loop does
        /// nothing. readInfo, writeInfo, wirteCode and readCode also clear it themselves on such a
        /// pass.
        /// </summary>
        private bool flagRetry = false;
        /// <summary>
        /// Ticks left before the current step is abandoned. Every send step sets it to 3, and so
        /// does each accepted reply in the block and text loops. Timer_Elapsed decrements it once
        /// per tick.
        /// </summary>
        private int timesForRetry = 3;
        /// <summary>
        /// Port search state for SearchPorts. CurrentPortIdx is the port last tried, Traversal_num
        /// is the index the session started from, and Traversal_flg records that the search has
        /// already wrapped around to index 0.
        /// </summary>
        private int CurrentPortIdx = 0;
        private int Traversal_num = 0;
        private bool Traversal_flg = false;
        public int writeProgressMax = 96;
        public int readProgressMax = 48;
        /// <summary>
        /// Counts accepted blocks in readInfo and writeInfo. Nothing in this class resets it, so it
        /// keeps rising if one instance runs more than one transfer.
        /// </summary>
        public int progress = 0;

        /// <summary>
        /// 带表参构造函数
        /// </summary>
        /// <param name="sp">串口类指针</param>
        /// <param name="data">写进或者读出的数据的指针</param>
        /// <param name="dir">方向</param>
        public WriFreq(MySerialPort sP, DataApplication data, WRIFREQ_DIR dir)
        {
            sp = sP;
            // The direction decides the data flow. A read fills a new DataApplication that is
            // exposed as bufForData, leaving the caller's object untouched. A write packs the
            // caller's object, which both fields then reference.
            if (dir == WRIFREQ_DIR.DIR_READ)
            {
                appData = data;
                bufForData = new DataApplication();
                opDir = WRIFREQ_DIR.DIR_READ;
            }
            else
            {
                bufForData = data;
                appData = data;
                opDir = WRIFREQ_DIR.DIR_WRITE;
            }
            Ports = SerialPort.GetPortNames(); //初始化获取串口设备名称
            // The timer starts here; DoIt and DoIt3 start it again and stop it when they end.
            TimerInit(); //初始化定时器
        }

        /// <summary>
        /// 读写过程中发送了改变的event
        /// </summary>
        public event comState comstate;
        public event RWState rwstate;
        /// <summary>
        /// 异或校验
        /// </summary>
        /// <param name="buf">数据</param>
        /// <param name="offset">下标</param>
        /// <param name="len">长度</param>
        /// <returns>异或出来的结果</returns>
        
        private byte xorChecksum(byte[] buf, int offset, int len)
        {
            // The third argument is an end index, not a count: the method XORs buf[offset] through
            // buf[len - 1]. Receive states pass 2 and 5 + packetPageLen. For packetPageLen 3 that
            // covers bytes 2 to 7, and the result is compared with byte 8.
            byte checksum = buf[offset];
            for (int i = offset + 1; i < len; i++)
            {
                checksum = (byte)(checksum ^ buf[i]);//异或运算
            }
            return checksum;
        }
        /// <summary>
        /// 将Byte数组转换成16进制string
        /// </summary>
        /// <param name="bytes">字节数据</param>
        /// <returns>16进制string</returns>
        private static string ToHexString(byte[] bytes)
        {
            // Produces two uppercase hex digits per byte with no separator, so {0x0A, 0xFF} gives
            // 0AFF. A null array returns string.Empty.
            string hexString = string.Empty;
            if (bytes != null)
            {
                StringBuilder buf = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    buf.Append(bytes[i].ToString("X2"));  //转换进制
                }
                hexString = buf.ToString();
            }
            return hexString;
        }
        /// <summary>
        /// 读写频流程
        /// </summary>
        /// <returns>结果</returns>
        public RESULT_STATE DoIt()
        {
            // IndexOf returns -1 when FormMain.portName is not in the snapshot. SearchPorts then
            // moves to index 0 on its first step.
            CurrentPortIdx = Array.IndexOf(Ports, FormMain.portName); //获取当前端口Idx
            Traversal_flg = false;
            Traversal_num = CurrentPortIdx;
            // Raised before any step so that the first worker loop runs. After this point the
            // timer may clear it on any later tick.
            flagTransmitting = true;
            timer.Start();
            try
            {
                // ConfigComPort may switch to another listed port and store that port's name in
                // FormMain.portName. A false result means no candidate port opened.
                if (!ConfigComPort(FormMain.portName))
                {
                    return RESULT_STATE.ILLEAGE_PORT;
                }
                if (opDir == WRIFREQ_DIR.DIR_READ)
                {
                    // Each step must succeed before the next one runs, and the first failure picks
                    // the result code. checkModelInfo records FormMain.Platform, readInfo fills
                    // the image, and readCode stores the code and password text in FormMain. end
                    // then closes the session on the device before the image is unpacked.
                    if (handshake())
                    {
                        if (checkModelInfo())
                        {
                            if (checkPwd())
                            {
                                if (readInfo())
                                {
                                    if (readCode())
                                    {
                                        // end's return value is not checked. Its sleeps add at
                                        // least 710 ms before RecdataForAppdata fills bufForData.
                                        end();
                                        RecdataForAppdata();
                                        return RESULT_STATE.SUCCESS;
                                    }
                                    else
                                    {
                                        return RESULT_STATE.READCODEFAIL;
                                    }
                                }
                                else
                                {
                                    return RESULT_STATE.FAIL;
                                }
                            }
                            else
                            {
                                return RESULT_STATE.ILLEAGE_PWD;
                            }
                        }
                        else
                        {
                            return RESULT_STATE.ILLEAGE_MODEL;
                        }
                    }
                    else
                    {
                        return RESULT_STATE.ILLEAGE_HANDSHAKE;
                    }
                }
                else
                {
                    // Packs appData into the image before the handshake is sent. A field that
                    // cannot be packed therefore throws here, for example a channel name longer
                    // than 8 characters or tone text that does not parse. The catch reports it as
                    // ILLEGAL_DATA.
                    AppdataToRecdataBuf();
                    // Each write type fixes the first block and the last block. NET writes only
                    // the 8 bytes at 64. ANA starts at 72 and runs to 904. ALL runs from 64 to
                    // 904. Any other WriteType leaves eepAddr, eepEndAddr, bufDataIdx and
                    // write_cmd as they already were.
                    switch (FormMain.WriteType)  //根据写频时选择改变eepAddr地址，开始和结束
                    {
                        case WRITETYPE.WRITETYPE_NET:
                            eepAddr = INTERCOMBASICOFFSET;
                            eepEndAddr = INTERCOMBASICOFFSET;
                            bufDataIdx = INTERCOMBASICOFFSET;
                            write_cmd[2] = (byte)(eepAddr & 0x00ff);
                            write_cmd[3] = (byte)(eepAddr >> 8);
                            break;
                        case WRITETYPE.WRITETYPE_ANA:
                            eepAddr = ANABASICOFFSET;
                            eepEndAddr = 904;
                            bufDataIdx = ANABASICOFFSET;
                            write_cmd[2] = (byte)(eepAddr & 0x00ff);
                            write_cmd[3] = (byte)(eepAddr >> 8);
                            break;
                        case WRITETYPE.WRITETYPE_ALL:
                            eepAddr = INTERCOMBASICOFFSET;
                            eepEndAddr = 904;
                            bufDataIdx = INTERCOMBASICOFFSET;
                            write_cmd[2] = (byte)(eepAddr & 0x00ff);
                            write_cmd[3] = (byte)(eepAddr >> 8);
                            break;
                    }

                    // The write path runs the same handshake, model and password steps as a read.
                    // checkModelInfo additionally rejects a device whose model text names a
                    // platform other than FormMain.Platform.
                    if (handshake())
                    {
                        if (checkModelInfo())
                        {
                            if (checkPwd())
                            {
                                if (writeInfo())
                                {
                                    // The code is written only after all data blocks are
                                    // acknowledged, and only when FormProgressBar.WriteCodeEn is
                                    // set. Either way, rst ends the session, and that call also
                                    // closes the port.
                                    if (FormProgressBar.WriteCodeEn)
                                    {
                                        if (wirteCode())
                                        {
                                            rst();
                                            return RESULT_STATE.SUCCESS;
                                        }
                                        else
                                        {
                                            return RESULT_STATE.WRITECODEFAIL;
                                        }
                                    }
                                    rst();
                                    return RESULT_STATE.SUCCESS;
                                }
                                else
                                {
                                    return RESULT_STATE.FAIL;
                                }
                            }
                            else
                            {
                                return RESULT_STATE.ILLEAGE_PWD;
                            }
                        }
                        else
                        {
                            return RESULT_STATE.ILLEAGE_MODEL;
                        }
                    }
                    else
                    {
                        return RESULT_STATE.ILLEAGE_HANDSHAKE;
                    }

                }
            }
            catch 
            {
                return RESULT_STATE.ILLEGAL_DATA;
            }
            finally
            {
                // On the write path rst has already closed the port. CloseComPort closes the port
                // only if it is still open.
                CloseComPort();
                timer.Stop();
            }
        }

        /// <summary>
        /// 以下能满足十年质保写需求的
        /// </summary>
        /// <returns></returns>
        public RESULT_STATE DoIt3()
        {
            // Port selection, flag and timer handling are the same as in DoIt.
            CurrentPortIdx = Array.IndexOf(Ports, FormMain.portName);
            Traversal_flg = false;
            Traversal_num = CurrentPortIdx;
            flagTransmitting = true;
            timer.Start();
            try
            {
                if (!ConfigComPort(FormMain.portName))
                {
                    return RESULT_STATE.ILLEAGE_PORT;
                }
                // A write runs the handshake, model and password steps, then wirteCode, then
                // resets the device. A read calls readCode alone with no handshake, so its
                // platform branch depends on a FormMain.Platform recorded by an earlier
                // checkModelInfo.
                if (opDir == WRIFREQ_DIR.DIR_WRITE)
                {

                    if (handshake())
                    {
                        if (checkModelInfo())
                        {
                            if (checkPwd())
                            {
                                if (wirteCode())
                                {
                                    rst();
                                    return RESULT_STATE.WRITECODESUCCESS;
                                }
                                else
                                {
                                    return RESULT_STATE.WRITECODEFAIL;
                                }


                            }
                            else
                            {
                                return RESULT_STATE.ILLEAGE_PWD;
                            }
                        }
                        else
                        {
                            return RESULT_STATE.ILLEAGE_MODEL;
                        }
                    }
                    else
                    {
                        return RESULT_STATE.ILLEAGE_HANDSHAKE;
                    }

                }
                else
                {
                    if (readCode())
                    {
                        return RESULT_STATE.READCODESUCCESS;
                    }
                    else
                    {
                        return RESULT_STATE.READCODEFAIL;
                    }
                }
            }
            catch
            {
                return RESULT_STATE.ILLEGAL_DATA;
            }
            finally
            {
                CloseComPort();
                timer.Stop();
            }
        }

        /// <summary>
        /// 发送握手命令
        /// </summary>
        /// <returns>结果</returns>
        public bool handshake()
        {

            // Unlike the other steps, the reply here is a single raw byte, not a frame.
            state = STATE.STATE_READ1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_READ1://发送握手命令 
                            headerReceived = false; times = 1;
                            sp.Write(handshake_cmd, 0, handshake_cmd.Length);
                            state = STATE.STATE_READ2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READ2://读是否响应
                            // Each pass waits 500 ms, close to one 600 ms tick, and timesForRetry
                            // is not renewed while waiting. If no byte arrives, the third tick
                            // clears flagTransmitting and handshake returns false.
                            Thread.Sleep(500);
                            if (sp.BytesToRead >= 1)
                            {
                                // Only one byte is taken. Any bytes after it stay in the input
                                // buffer, where the next step's frame search drops them one at a
                                // time until it meets 0x53.
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] == 0x41)//A
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            break;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 开机密码检查
        /// </summary>
        /// <returns></returns>
        private bool checkPwd()
        {
            state = STATE.STATE_PWD1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_PWD1://验证客户写密码
                            headerReceived = false; times = 1;
                            // Frame: 0x53 0x59, address 0, command 0x69, length, sub-command 0x09,
                            // the password's ASCII bytes and a checksum slot. The length counts
                            // sub-command, password and checksum, so a four-character password
                            // gives length 6 and a 12-byte frame. Encoding.ASCII sends characters
                            // outside ASCII as '?'.
                            customerPwd_cmd.Add((byte)(Encoding.ASCII.GetBytes(FormMain.Password).Length + 2));
                            customerPwd_cmd.Add(0x09);//验证密码0x09
                            customerPwd_cmd.AddRange(Encoding.ASCII.GetBytes(FormMain.Password));
                            customerPwd_cmd.Add(0x00);
                            byte[] pwd = customerPwd_cmd.ToArray();
                            Composition_Package(pwd);
                            sp.Write(pwd, 0, pwd.Length);
                            // Trims the list back to its five header bytes so the next STATE_PWD1
                            // appends to a bare header. The frame already sent is the separate
                            // array made by ToArray.
                            customerPwd_cmd.RemoveRange(5, customerPwd_cmd.Count-5);
                            state = STATE.STATE_PWD2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_PWD2://验证是否正确
                            // A frame is taken in two passes. The first pass waits until six bytes
                            // are buffered, reads the two header bytes and the four after them,
                            // the last of which is the length, and sets headerReceived. Later
                            // passes skip this and wait until packetPageLen more bytes are
                            // buffered. A byte other than 0x53 is dropped, so stray bytes before a
                            // frame are skipped one per pass.
                            if (sp.IsOpen && headerReceived == false && sp.BytesToRead >= 6)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x53)
                                {
                                    break;
                                }
                                sp.Read(bufForReceiveData, 1, 1);
                                if (bufForReceiveData[1] == 0x59)  //帧头
                                {
                                    sp.Read(bufForReceiveData, 2, 4);   //读
                                    packetPageLen = bufForReceiveData[5];
                                    headerReceived = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0) { break; }
                            else if (!(sp.IsOpen && headerReceived == true)) { break; }
                            if (single_comport && times == 1)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerReceived = false;
                                }
                            }
                            else if (!single_comport || times == 2)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    // The payload is stored right after the header, so the frame
                                    // occupies bytes 0 to 5 + packetPageLen and the checksum is
                                    // its last byte.
                                    sp.Read(bufForReceiveData, 6, packetPageLen);//读
                                    pkt_count = 5 + packetPageLen;
                                    chkIdx = 5 + packetPageLen;
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // Byte 7 is the second payload byte, and only 0x41
                                        // accepts. A frame that fails the checksum changes
                                        // nothing, so the state stays at STATE_PWD2 until a good
                                        // reply arrives or the timer ends the loop.
                                        if (bufForReceiveData[7] == 0x41)
                                        {
                                            if (opDir == WRIFREQ_DIR.DIR_READ)
                                            {
                                                return true;
                                            }
                                            else
                                            {
                                                // Only on a write with FormMain.WriteNewPwdFlg set
                                                // does an accepted password lead into sending the
                                                // new one; a read never changes the password.
                                                if (FormMain.WriteNewPwdFlg == true)
                                                {
                                                    state = STATE.STATE_PWD3;
                                                }
                                                else
                                                {
                                                    return true;
                                                }
                                                 
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                            break;
                        case STATE.STATE_PWD3://写新的密码
                            headerReceived = false; times = 1;
                            // Rebuilt from a fresh list, in the same layout as STATE_PWD1, but
                            // with sub-command 0x88 and the bytes of FormMain.NewPassword.
                            customerPwd_cmd = new List<byte>{0x53, 0x59, 0x00, 0x00, 0x69};//验证开机密码命令
                            customerPwd_cmd.Add((byte)(Encoding.ASCII.GetBytes(FormMain.NewPassword).Length + 2));
                            customerPwd_cmd.Add(0x88);//写密码
                            customerPwd_cmd.AddRange(Encoding.ASCII.GetBytes(FormMain.NewPassword));
                            customerPwd_cmd.Add(0x00);
                            byte[] newPwd = customerPwd_cmd.ToArray();
                            Composition_Package(newPwd);
                            sp.Write(newPwd, 0, newPwd.Length);
                            state = STATE.STATE_PWD4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_PWD4://验证是否正确
                            // Same two-pass frame intake as STATE_PWD2. A payload byte 7 of 0x41
                            // confirms the new password, and any other value returns false.
                            if (sp.IsOpen && headerReceived == false && sp.BytesToRead >= 6)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x53)
                                {
                                    break;
                                }
                                sp.Read(bufForReceiveData, 1, 1);
                                if (bufForReceiveData[1] == 0x59)  //帧头
                                {
                                    sp.Read(bufForReceiveData, 2, 4);   //读
                                    packetPageLen = bufForReceiveData[5];
                                    headerReceived = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0) { break; }
                            else if (!(sp.IsOpen && headerReceived == true)) { break; }
                            if (single_comport && times == 1)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerReceived = false;
                                }
                            }
                            else if (!single_comport || times == 2)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 6, packetPageLen);//读
                                    pkt_count = 5 + packetPageLen;
                                    chkIdx = 5 + packetPageLen;
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        if (bufForReceiveData[7] == 0x41)
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 读取机型或者扫描平台信息
        /// </summary>
        /// <returns></returns>
        public bool checkModelInfo()
        {
            state = STATE.STATE_MODEL1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        // Composition_Package fills the checksum slot of the shared read_Model_cmd
                        // array in place before it is sent.
                        case STATE.STATE_MODEL1://读机型1
                            headerReceived = false; times = 1;
                            Composition_Package(read_Model_cmd);
                            sp.Write(read_Model_cmd, 0, read_Model_cmd.Length);
                            state = STATE.STATE_MODEL2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_MODEL2://验证是否正确
                            // Same two-pass frame intake as in checkPwd.
                            if (sp.IsOpen && headerReceived == false && sp.BytesToRead >= 6)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x53)
                                {
                                    break;
                                }
                                sp.Read(bufForReceiveData, 1, 1);
                                if (bufForReceiveData[1] == 0x59)  //帧头
                                {
                                    sp.Read(bufForReceiveData, 2, 4);   //读
                                    packetPageLen = bufForReceiveData[5];
                                    headerReceived = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0) { break; }
                            else if (!(sp.IsOpen && headerReceived == true)) { break; }
                            if (single_comport && times == 1)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerReceived = false;
                                }
                            }
                            else if (!single_comport || times == 2)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 6, packetPageLen);//读
                                    pkt_count = 5 + packetPageLen;
                                    chkIdx = 5 + packetPageLen;
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // The model text is the packetPageLen - 2 bytes from index
                                        // 6, which leaves out the checksum and the payload byte
                                        // before it. A read records Platform from it: ZZD is 1,
                                        // BND is 0, SL is 2, and any other text leaves Platform as
                                        // it was. A write returns false, reported as
                                        // ILLEAGE_MODEL, when the text names a platform other than
                                        // FormMain.Platform.
                                        if (opDir == WRIFREQ_DIR.DIR_READ)//读扫描平台
                                        {
                                            if ("ZZD" == Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2)) {
                                                FormMain.Platform = 1;
                                            }
                                            else if ("BND" == Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                            {
                                                FormMain.Platform = 0;
                                            }
                                            else if ("SL" == Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                            {
                                                FormMain.Platform = 2;
                                            }
                                        }
                                        else//判断是否在对应的频段上
                                        {
                                            if ("ZZD" == Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                            {
                                                if (FormMain.Platform != 1) return false;
                                            }
                                            else if ("BND" == Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                            {
                                                if (FormMain.Platform != 0) return false;
                                            }
                                            else if ("SL" == Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                            {
                                                if (FormMain.Platform !=2) return false;
                                            }
                                        }
                                        // In both directions, an accepted model reply leads on to
                                        // the version request.
                                        state = STATE.STATE_MODEL3;
                                    }
                                }
                            }
                            break;
                        case STATE.STATE_MODEL3:
                            headerReceived = false; times = 1;
                            Composition_Package(read_Version_cmd);
                            sp.Write(read_Version_cmd, 0, read_Version_cmd.Length);
                            state = STATE.STATE_MODEL4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_MODEL4://验证是否正确
                            // Same two-pass frame intake as in checkPwd.
                            if (sp.IsOpen && headerReceived == false && sp.BytesToRead >= 6)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x53)
                                {
                                    break;
                                }
                                sp.Read(bufForReceiveData, 1, 1);
                                if (bufForReceiveData[1] == 0x59)  //帧头
                                {
                                    sp.Read(bufForReceiveData, 2, 4);   //读
                                    packetPageLen = bufForReceiveData[5];
                                    headerReceived = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0) { break; }
                            else if (!(sp.IsOpen && headerReceived == true)) { break; }
                            if (single_comport && times == 1)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerReceived = false;
                                }
                            }
                            else if (!single_comport || times == 2)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 6, packetPageLen);//读
                                    pkt_count = 5 + packetPageLen;
                                    chkIdx = 5 + packetPageLen;
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // The version text keeps packetPageLen - 1 bytes, which is
                                        // everything but the checksum, one byte more than the
                                        // model text above.
                                        FormMain.Version = Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 1);
                                        return true;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            return false;
        }
  

        /// <summary>
        /// 发送结束命令
        /// </summary>
        /// <returns>结果</returns>
        private bool end()
        {
            // Raised again so the loop runs even if a tick cleared the flag after the previous
            // step. The method then needs just two passes, STATE_END1 and STATE_END2.
            flagTransmitting = true;
            state = STATE.STATE_END1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_END1:
                            Thread.Sleep(10); //间隔10MS
                            headerReceived = false; times = 1;
                            sp.Write(finish_cmd, 0, finish_cmd.Length);
                            state = STATE.STATE_END2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_END2://写完之后，等700MS，开机
                            // No reply is read. The fixed 700 ms wait is the only pause before
                            // returning, and true comes back whenever the loop reaches STATE_END2.
                            Thread.Sleep(700);
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 重启设备
        /// </summary>
        /// <returns>结果</returns>
        private bool rst()
        {
            flagTransmitting = true;
            state = STATE.STATE_END1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_END1:
                            Thread.Sleep(10); //间隔10MS
                            headerReceived = false; times = 1;
                            sp.Write(rst_cmd, 0, rst_cmd.Length);
                            state = STATE.STATE_END2;
                            timesForRetry = 3;
                            flagRetry = false;
                            // The port is closed right after the reset command is written, so
                            // nothing more is read from the device in this session.
                            sp.Close();
                            break;
                        case STATE.STATE_END2://写完之后，等700MS，开机
                            Thread.Sleep(700);
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 发送读取命令并读取数据
        /// </summary>
        /// <returns></returns>
        private bool readInfo()
        {
            // Reads 16-byte blocks starting at eepAddr until the block at 896 is stored. Each
            // block takes one STATE_READ3 send and one STATE_READ4 reply.
            state = STATE.STATE_READ3;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_READ3://发送读命令
                            headerReceived = false; times = 1;
                            // The address bytes set after the previous block are folded into this
                            // send's checksum here.
                            Composition_Package(read_cmd);
                            sp.Write(read_cmd, 0, read_cmd.Length);
                            state = STATE.STATE_READ4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READ4://接受数据
                            Thread.Sleep(40);
                            // Same two-pass frame intake as in checkPwd, with a 40 ms pause per
                            // pass.
                            if (sp.IsOpen && headerReceived == false && sp.BytesToRead >= 6)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x53)
                                {
                                    break;
                                }
                                sp.Read(bufForReceiveData, 1, 1);
                                if (bufForReceiveData[1] == 0x59)  //帧头
                                {
                                    sp.Read(bufForReceiveData, 2, 4);   //读
                                    packetPageLen = bufForReceiveData[5];
                                    headerReceived = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0) { break; }
                            else if (!(sp.IsOpen && headerReceived == true)) { break; }
                            if (single_comport && times == 1)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerReceived = false;
                                }
                            }
                            else if (!single_comport || times == 2)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 6, packetPageLen);//读
                                    pkt_count = 5 + packetPageLen;
                                    chkIdx = 5 + packetPageLen;
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // Copies the 16 data bytes at indices 6 to 21 into the
                                        // image at bufDataIdx. bufDataIdx advances by 16, keeping
                                        // it equal to the next block's address.
                                        for (int i = 0; i < data_count; i++)
                                        {
                                            bufDataApplication[bufDataIdx++] = bufForReceiveData[i + dataIdx];
                                        }
                                        // A block below 896 leads to another request. The block at
                                        // 896 fills the image up to index 911, and the read then
                                        // returns true.
                                        if (eepAddr < 896)
                                        {
                                            eepAddr += 16;
                                            // Device addresses 128 to 223 are not read. With
                                            // 16-byte blocks the read covers 64 to 127 (4 blocks)
                                            // and 224 to 911 (43 blocks), 47 in all, so progress
                                            // reaches 46.
                                            if (eepAddr == 128)
                                            {
                                                eepAddr = VFOCHANNELOFFSET;
                                                bufDataIdx = VFOCHANNELOFFSET;
                                            }

                                            read_cmd[2] = (byte)(eepAddr & 0x00ff);
                                            read_cmd[3] = (byte)(eepAddr >> 8);
                                            progress++; //总共进度
                                            state = STATE.STATE_READ3;
                                        }
                                        else
                                        {
                                            return true;
                                        }

                                        // An accepted block renews the retry budget, so the
                                        // timeout applies to each block, not to the whole read.
                                        timesForRetry = 3;
                                        flagRetry = false;
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // A pass that finds flagRetry set clears it here, without waiting for
                    // Timer_Elapsed to reach its own reset.
                    flagRetry = false;
                }
            }
            return false;
        }
        /// <summary>
        /// 写入信息
        /// </summary>
        /// <returns></returns>
        private bool writeInfo()
        {
            // Sends 8-byte slices starting at eepAddr until the block at eepEndAddr is
            // acknowledged. Each slice takes one STATE_WRITE3 send and one STATE_WRITE4
            // acknowledgement.
            state = STATE.STATE_WRITE3;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_WRITE3:
                            headerReceived = false; times = 1;
                            // The slice is copied in before Composition_Package runs, because the
                            // checksum covers bytes 2 to 13, data included.
                            Array.Copy(bufDataApplication, bufDataIdx, write_cmd, 6, 8);
                            bufDataIdx += 8;
                            Composition_Package(write_cmd);
                            sp.Write(write_cmd, 0, write_cmd.Length);
                            state = STATE.STATE_WRITE4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITE4:
                            Thread.Sleep(40);
                            // Same two-pass frame intake as in checkPwd, with a 40 ms pause per
                            // pass.
                            if (sp.IsOpen && headerReceived == false && sp.BytesToRead >= 6)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x53)
                                {
                                    break;
                                }
                                sp.Read(bufForReceiveData, 1, 1);//读
                                if (bufForReceiveData[1] == 0x59)  //帧头
                                {
                                    sp.Read(bufForReceiveData, 2, 4);   //读
                                    packetPageLen = bufForReceiveData[5];
                                    headerReceived = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0) { break; }
                            else if (!(sp.IsOpen && headerReceived == true)) { break; }
                            if (single_comport && times == 1)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerReceived = false;
                                }
                            }
                            else if (!single_comport || times == 2)
                            {
                                if (sp.BytesToRead >= packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 6, packetPageLen);//读
                                    pkt_count = 5 + packetPageLen;
                                    chkIdx = 5 + packetPageLen;
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // A block below eepEndAddr leads to the next slice, and
                                        // the acknowledgement of the block at eepEndAddr returns
                                        // true. For NET, eepEndAddr equals the start address, so
                                        // exactly one block goes out.
                                        if (eepAddr < eepEndAddr)
                                        {
                                            eepAddr += 8;   //线型

                                            // For an analog write, the settings part ends after
                                            // the 8 bytes at 72, and the next block is the VFO
                                            // record at 224.
                                            if ((FormMain.WriteType == WRITETYPE.WRITETYPE_ANA) && (eepAddr == RADIOBASICSETOFFSET))
                                            {
                                                eepAddr = VFOCHANNELOFFSET;
                                                bufDataIdx = VFOCHANNELOFFSET;
                                            }

                                            // For a full write the address sequence is 64 to 120,
                                            // then 224 to 256, then 272 to 904, in steps of 8.
                                            // Addresses 128 to 223 and 264 to 271 are not sent,
                                            // and bufDataIdx jumps with eepAddr so the image slice
                                            // matches.
                                            if (eepAddr == 128)
                                            {
                                                eepAddr = VFOCHANNELOFFSET;
                                                bufDataIdx = VFOCHANNELOFFSET;
                                            }
                                            else if (eepAddr == 264)
                                            {
                                                eepAddr = CHANNELOFFSET;
                                                bufDataIdx = CHANNELOFFSET;
                                            }

                                            // The next address goes out low byte first; for
                                            // example, 272 is sent as 0x10 0x01.
                                            write_cmd[2] = (byte)(eepAddr & 0x00ff);
                                            write_cmd[3] = (byte)(eepAddr >> 8);
                                            // progress counts acknowledged blocks except the last: 92
                                            // for a full write, 85 for analog, 0 for NET.
                                            progress++;
                                            state = STATE.STATE_WRITE3;
                                        }
                                        else
                                        {
                                            return true;
                                        }

                                        timesForRetry = 3;
                                        flagRetry = false;
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }
        /// <summary>
        /// 工厂机编程，写上工厂机码
        /// </summary>
        /// <returns></returns>
        private bool wirteCode()
        {
            // Text-command exchange that writes the code and password held in FormMain. A reply
            // counts as success when its first four bytes read XYOK, and any other reply of four
            // or more bytes returns false.
            state = STATE.STATE_WRITECODE1;
            byte[] OpenWrite = Encoding.ASCII.GetBytes("AT+XYACCOUNT=1,"
                                                        + FormMain.writeCode + "\x00" + "\r\n");//公司开机密码：开机码输入命令
            writeOpen_cmd = Encoding.ASCII.GetBytes("AT+XYACCOUNT=1,"
                                                        + FormMain.writeCode +   "\r\n");//公司开机密码：开机码输入命令
            byte[] CloseWrite = Encoding.ASCII.GetBytes("AT+XYACCOUNT=0,");//公司开机密码：开机码屏蔽命令
            writeColse_cmd = Encoding.ASCII.GetBytes("AT+XYACCOUNT=0,21345"+ "\r\n");
            
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_WRITECODE1:
                            headerReceived = false; times = 1;
                            //写工厂机码
                            sp.Write(searchCom_cmd, 0, searchCom_cmd.Length);
                            state = STATE.STATE_WRITECODE2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITECODE2://验证是否正确
                            // Fewer than 4 waiting bytes leave the state unchanged, so the step
                            // keeps waiting until a reply arrives or the timer ends the loop. A
                            // full reply is read in one go, clearing the input.
                            Thread.Sleep(500);
                            if (sp.BytesToRead >= 4)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK" )
                                {
                                    // FormMain.loginFlg, which readCode sets, chooses what
                                    // follows. When it is set, the code in writeOpen_cmd is
                                    // written; otherwise writeColse_cmd is sent instead.
                                    if (FormMain.loginFlg)
                                        state = STATE.STATE_WRITECODE3;
                                    else
                                        state = STATE.STATE_WRITECODE5;
                                }
                                else
                                {
                                    return false;
                                }

                                timesForRetry = 3;
                                flagRetry = false;
                            }
                            break;

                        case STATE.STATE_WRITECODE3:
                            headerReceived = false; times = 1;
                            //写工厂机码
                            sp.Write(writeOpen_cmd, 0, writeOpen_cmd.Length);
                            state = STATE.STATE_WRITECODE4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITECODE4: //验证是否正确
                            // As in STATE_WRITECODE2, the wait lets the whole reply, line ending
                            // included, arrive before it is read.
                            Thread.Sleep(500);
                            if (sp.BytesToRead >= 4)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
                                {
                                    // Platform 0 finishes once the code is written, while
                                    // platforms 1 and 2 go on to send FormMain.writePWD. Any other
                                    // Platform value keeps the state at STATE_WRITECODE4, so the
                                    // step waits until the timer ends it and wirteCode returns
                                    // false.
                                    if (FormMain.Platform == 0)
                                    {
                                        return true;
                                    }
                                    else if (FormMain.Platform == 1 || FormMain.Platform == 2)
                                    {
                                        state = STATE.STATE_WRITECODE11;
                                    }

                                }
                                else
                                {
                                    return false;
                                }

                                timesForRetry = 3;
                                flagRetry = false;
                            }

                            break;
                        case STATE.STATE_WRITECODE5:
                            headerReceived = false; times = 1;
                            //关闭工厂机屏蔽
                            sp.Write(writeColse_cmd, 0, writeColse_cmd.Length);
                            state = STATE.STATE_WRITECODE6;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITECODE6: //验证是否正确
                            Thread.Sleep(500);
                            if (sp.BytesToRead >= 4)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            break;
                        case STATE.STATE_WRITECODE11:
                            headerReceived = false; times = 1;
                            //写工厂机码
                            OpenWrite = Encoding.ASCII.GetBytes("AT+XYACCOUNT=4,"
                                                        + FormMain.writePWD + "\r\n");//公司开机密码：开机码输入命令
                            // FormMain.writePWD is the text that readCode took from the reply to
                            // readPWD4_cmd, unless something else has changed it since.
                            writeOpen_cmd = Encoding.ASCII.GetBytes("AT+XYACCOUNT=4,"
                                                        + FormMain.writePWD + "\r\n");//公司开机密码：开机码输入命令
                            sp.Write(writeOpen_cmd, 0, writeOpen_cmd.Length);
                            state = STATE.STATE_WRITECODE12;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITECODE12: //验证是否正确
                            Thread.Sleep(500);
                            if (sp.BytesToRead >= 4)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }

                            }
                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }
        /// <summary>
        /// 读取工厂编程机码
        /// </summary>
        /// <returns></returns>
        private bool readCode()
        {
            // Sends the search command, then reads the code and a second text field into FormMain.
            // Unlike the binary steps, the two read states give up at once when too little data
            // has arrived after 100 ms.
            state = STATE.STATE_READCODE1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_READCODE1:
                            headerReceived = false; times = 1;
                            //发搜索命令
                            sp.Write(searchCom_cmd, 0, searchCom_cmd.Length);
                            state = STATE.STATE_READCODE2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READCODE2://验证是否正确
                            Thread.Sleep(500);
                            if (sp.BytesToRead >= 4)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
                                {
                                    state = STATE.STATE_READCODE3;
                                }
                                else
                                {
                                    return false;
                                }

                                timesForRetry = 3;
                                flagRetry = false;
                            }

                            break;

                        case STATE.STATE_READCODE3:
                            headerReceived = false; times = 1;
                            //发读码命令
                            sp.Write(readCode_cmd, 0, readCode_cmd.Length);
                            state = STATE.STATE_READCODE4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READCODE4: //验证是否正确
                            Thread.Sleep(100);
                            // At least 20 bytes must be waiting after the 100 ms pause. Fewer
                            // returns false immediately, with no second look and no wait for the
                            // timer.
                            if (sp.BytesToRead > 19)
                            {

                                int buflenLocal = sp.BytesToRead;
                                int i = 0;
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                // Only platforms 0 and 2 take the login flag from the reply: a
                                // first byte of 0x30 clears it and anything else sets it. Every
                                // other platform sets it unconditionally. wirteCode later branches
                                // on this flag.
                                if (FormMain.Platform == 0 || FormMain.Platform == 2)
                                {
                                    if (bufForReceiveData[0] == 0x30)
                                    {
                                        FormMain.loginFlg = false;
                                    }
                                    else
                                        FormMain.loginFlg = true;
                                }
                                else
                                {
                                    FormMain.loginFlg = true;
                                }
                                // The code starts at byte 1 and runs until the first byte outside
                                // printable ASCII, 0x20 to 0x7E. If byte 0 is followed by ten
                                // printable bytes and then 0x0D, i stops at 11 and writeCode
                                // becomes bytes 1 to 10. If every byte is printable, all bytes
                                // except the first are taken.
                                for (i = 1; i < buflenLocal; i++)//同步波特率ＣＲ为ＡＳＣＩＩ码0Ｄ截播过程中会出现问题因此只取前１2位数据
                                {
                                    if (bufForReceiveData[i] < 0x20 || bufForReceiveData[i] > 0x7e)
                                    {
                                        break;
                                    }
                                }
                                FormMain.writeCode = Encoding.ASCII.GetString(bufForReceiveData, 1, i - 1);
                                state = STATE.STATE_READCODE5;
                                timesForRetry = 3;
                                flagRetry = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        case STATE.STATE_READCODE5:
                            headerReceived = false; times = 1;
                            //发读码命令
                            sp.Write(readPWD4_cmd, 0, readPWD4_cmd.Length);
                            state = STATE.STATE_READCODE6;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READCODE6: //验证是否正确
                            Thread.Sleep(100);
                            // Any byte waiting after 100 ms counts as a reply. The text before the
                            // first CR LF pair becomes FormMain.writePWD, or the whole reply if no
                            // such pair is found.
                            if (sp.BytesToRead > 0)
                            {

                                int buflenLocal = sp.BytesToRead;
                                int i = 0;
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                for (i = 0; i < buflenLocal; i++)//同步波特率ＣＲ为ＡＳＣＩＩ码0Ｄ截播过程中会出现问题因此只取前１2位数据
                                {
                                    if (bufForReceiveData[i] == 0x0d && (bufForReceiveData[i + 1] == 0x0a))
                                    {
                                        break;
                                    }
                                }
                                FormMain.writePWD = Encoding.ASCII.GetString(bufForReceiveData, 0, i);
                                return true;
                            }
                            else
                            {
                                return false;
                            }


                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }
      /// <summary>
        /// 计算检验值
        /// </summary>
        /// <param name="data">数据</param>

        private void Composition_Package(byte[] data)
        {
            {
                // Writes the XOR of data[2] through data[Length - 2] into the last byte, in place.
                // For read_cmd, the bytes 0x40, 0x00, 0x72, 0x02 and 0x10 XOR to 0x20, which
                // replaces the initial 0xFF. xorChecksum checks the same range on replies.
                int idx = data.Length;
                byte checksum = 0x00;
                for (int i = 2; i < idx - 1; i++)
                {
                    checksum ^= data[i];
                }
                data[idx - 1] = checksum;
            }
        }
        /// <summary>
        /// 关闭串口
        /// </summary>
        private void CloseComPort()
        {
            if (sp.IsOpen)
            {
                sp.Close();
            }

        }

        private bool ConfigComPort(string pName)
        {
            // Opens sp on pName at 9600 baud, 8 data bits, no parity and one stop bit, with DTR
            // and RTS raised. If Open throws, SearchPorts moves FormMain.portName to the next
            // candidate and the method calls itself with that name. Each failure adds one level of
            // recursion until a port opens or the candidates run out.
            try
            {
                sp.PortName = pName; //端口名称
                sp.BaudRate = 9600; //波特率
                sp.DataBits = 8; //数据位
                sp.Parity = Parity.None; //校验位(无)
                sp.StopBits = StopBits.One; //1个停止位
                sp.WriteBufferSize = 1024; //1024个字节
                sp.ReadBufferSize = 1024;//1024个字节
                sp.DtrEnable = true;
                sp.RtsEnable = true;
                sp.Open(); //打开串口
                return true;
            }
            catch 
            {    //使用try/catch语句，测试打开COM口是否失败
                // If Ports is empty, SearchPorts reads Ports[0] and throws from inside this catch.
                // DoIt and DoIt3 catch that exception and report ILLEGAL_DATA.
                if (SearchPorts())  //如果仍未能成功打开串口，就查找下一个串口，发现串口后，重新打开
                {
                    if (ConfigComPort(FormMain.portName))
                    {
                        return true;
                    }
                    return false;

                }
            }
            return false;
        }
        /// <summary>
        /// Runs on a thread-pool thread every 600 ms from construction until DoIt or DoIt3 ends,
        /// and again while either runs, alongside whichever worker loop is active, and shares its
        /// fields.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs only when no earlier call holds flagRetry. Each tick spends one unit of
            // timesForRetry, and only the tick that brings it to exactly 0 clears
            // flagTransmitting. Later ticks push it below zero with no further effect until a
            // worker sets it back to 3.
            if (!flagRetry)
            {
                flagRetry = true;
                if ((--timesForRetry) == 0)
                {
                    // Both branches clear flagTransmitting. The active worker loop then leaves its
                    // while on its next check and returns false.
                    if (state == STATE.STATE_HANDSHAKE2)
                    {
                        flagTransmitting = false;
                    }
                    else
                    {
                        flagTransmitting = false;
                    }
                    // Cleared so that a later step or session, which raises flagTransmitting
                    // again, is not held by it.
                    flagRetry = false;
                }
                else
                {
                    // While budget remains, the only state change is moving STATE_HANDSHAKE2 back
                    // to STATE_HANDSHAKE1; the worker loops in this class use other states.
                    if (state == STATE.STATE_HANDSHAKE2)
                    {
                        state = STATE.STATE_HANDSHAKE1;

                    }
                    flagRetry = false;
                }
            }
        }
        /// <summary>
        /// Searches Ports in two passes. The first goes from the index after the starting port to
        /// the end. After wrapping to 0, the second goes up to but not including the starting index
        /// Traversal_num. With Ports A, B, C and a start at B, the calls yield C, then A, then
        /// false. Each hit writes the name into FormMain.portName.
        /// </summary>
        private bool SearchPorts()//搜索COM口是否存在
        {
            if (Traversal_flg == false)
            {
                if (++CurrentPortIdx < Ports.Length) //遍历所有合法的COM口
                {
                    FormMain.portName = Ports[CurrentPortIdx];
                }
                else
                {
                    CurrentPortIdx = 0;
                    FormMain.portName = Ports[CurrentPortIdx];
                    Traversal_flg = true;
                }
            }
            else
            {
                if (++CurrentPortIdx < Traversal_num)
                {
                    FormMain.portName = Ports[CurrentPortIdx];
                }
                else { return false; }
            }
            return true;
        }
        /// <summary>
        /// Unpacks the image into bufForData by fixed offsets and only reads bufDataApplication.
        /// None of the fields here come from addresses 128 to 223, which the read skips.
        /// </summary>
        private void RecdataForAppdata()
        {
            #region 对讲设置

            // Byte 64 packs two flags: bit 0 is ToneQuality and bit 1 is VolumnAuto. A byte of
            // 0x03 sets both to 1, and bits 2 to 7 are dropped.
            bufForData.intercomBasicInfo.ToneQuality =
                    (byte)(bufDataApplication[INTERCOMBASICOFFSET] & 0x01);
            bufForData.intercomBasicInfo.VolumnAuto =
                (byte)((bufDataApplication[INTERCOMBASICOFFSET] & 0x02) >> 1);
            bufForData.intercomBasicInfo.SingleCallTimeOut =
                bufDataApplication[INTERCOMBASICOFFSET + 1];
            bufForData.intercomBasicInfo.TxVolume =
                bufDataApplication[INTERCOMBASICOFFSET + 2];
            bufForData.intercomBasicInfo.RxVolume =
                bufDataApplication[INTERCOMBASICOFFSET + 3];
            bufForData.intercomBasicInfo.NetworkSet =
                bufDataApplication[INTERCOMBASICOFFSET + 4];
            bufForData.intercomBasicInfo.SwitchPlatform =
                bufDataApplication[INTERCOMBASICOFFSET + 5];
            #endregion

            #region 模拟设置
            bufForData.anaBasicInfo.Scan =
                bufDataApplication[ANABASICOFFSET];
            bufForData.anaBasicInfo.ChannelMode =
                bufDataApplication[ANABASICOFFSET + 1];
            bufForData.anaBasicInfo.SingleToneFrequency =
                bufDataApplication[ANABASICOFFSET + 2];
            bufForData.anaBasicInfo.DoubleToneTime =
                bufDataApplication[ANABASICOFFSET + 3];
            bufForData.anaBasicInfo.TxTimeOut =
                bufDataApplication[ANABASICOFFSET + 5];
            // The device stores the start-up channel one higher. Byte 1 reads as 0, and byte 0
            // wraps to 255 under the byte cast. AppdataToRecdataBuf adds the 1 back.
            bufForData.anaBasicInfo.StartUpChNum =
                (byte)(bufDataApplication[ANABASICOFFSET + 6] - 1);
            #endregion

            #region 收音机基本设置

            bufForData.radioBasicSetInfo.BackLightTime =
                bufDataApplication[RADIOBASICSETOFFSET];
            bufForData.radioBasicSetInfo.KeyTone =
                bufDataApplication[RADIOBASICSETOFFSET + 1];
            bufForData.radioBasicSetInfo.AutoKeyLock =
                bufDataApplication[RADIOBASICSETOFFSET + 2];
            bufForData.radioBasicSetInfo.ResetData =
                bufDataApplication[RADIOBASICSETOFFSET + 3];
            bufForData.radioBasicSetInfo.BackgroundTheme =
                bufDataApplication[RADIOBASICSETOFFSET + 4];
            bufForData.radioBasicSetInfo.StartUpVoice =
                bufDataApplication[RADIOBASICSETOFFSET + 5];
            bufForData.radioBasicSetInfo.MenuVoice =
                bufDataApplication[RADIOBASICSETOFFSET + 6];
            bufForData.radioBasicSetInfo.LanguageMenu =
                bufDataApplication[RADIOBASICSETOFFSET + 7];
            #endregion

            #region 电台功能设置

            bufForData.radioFuncSetInfo.IntercomSwitch =
                bufDataApplication[RADIOFUNCOFFSET];
            bufForData.radioFuncSetInfo.AnaSwitch =
                bufDataApplication[RADIOFUNCOFFSET + 1];
            bufForData.radioFuncSetInfo.RxPriority =
                bufDataApplication[RADIOFUNCOFFSET + 2];
            bufForData.radioFuncSetInfo.Transfer =
                bufDataApplication[RADIOFUNCOFFSET + 3];
            bufForData.radioFuncSetInfo.Polling =
                bufDataApplication[RADIOFUNCOFFSET + 4];
            bufForData.radioFuncSetInfo.GpsSwitch =
                bufDataApplication[RADIOFUNCOFFSET + 5];
            bufForData.radioFuncSetInfo.SaveBattery =
                bufDataApplication[RADIOFUNCOFFSET + 8];
            bufForData.radioFuncSetInfo.BackLightLv =
                bufDataApplication[RADIOFUNCOFFSET + 9];
            bufForData.radioFuncSetInfo.MainChSelect =
                bufDataApplication[RADIOFUNCOFFSET + 10];
            bufForData.radioFuncSetInfo.SimSwitch =
                bufDataApplication[RADIOFUNCOFFSET + 11];
            bufForData.radioFuncSetInfo.PowerOnDefaultPlatform =
                bufDataApplication[RADIOFUNCOFFSET + 12];
            bufForData.radioFuncSetInfo.NowPlatform =
                bufDataApplication[RADIOFUNCOFFSET + 13];
            bufForData.radioFuncSetInfo.TimeZone =
                bufDataApplication[RADIOFUNCOFFSET + 14];
            bufForData.radioFuncSetInfo.PTTTone =
                bufDataApplication[RADIOFUNCOFFSET + 15];
            #endregion

            #region vfo设置                
            // The name is 16 bytes of UTF-16 text, so at most 8 characters, cut at the first NUL.
            bufForData.vfoChannelInfo.ChName =
                Bytes2String(bufDataApplication, VFOCHANNELOFFSET, 16);

                bufForData.vfoChannelInfo.RxFreq =
                    caculateFreq(bufDataApplication, VFOCHANNELOFFSET + 16);
                bufForData.vfoChannelInfo.TxFreq =
                    caculateFreq(bufDataApplication, VFOCHANNELOFFSET + 20);
                // The VFO shift at +24 is read as a 2-byte value in 10 kHz units. The channel
                // records below instead read +24 as a 4-byte Hz value with caculateFreq.
                bufForData.vfoChannelInfo.FreqErrFrequency =
                    caculateShiftFreq(bufDataApplication, VFOCHANNELOFFSET + 24);

                byte[] rxSub = new byte[2] { bufDataApplication[VFOCHANNELOFFSET + 28], 
                    bufDataApplication[VFOCHANNELOFFSET + 29] };
                byte[] txSub = new byte[2] { bufDataApplication[VFOCHANNELOFFSET + 30],
                    bufDataApplication[VFOCHANNELOFFSET + 31] };
                // Bit 7 of the high tone byte picks the decoder through getTypeOfSubaudio. An off
                // pair FF FF has bit 7 set, goes to caculateCDCSS, and comes back as the off text
                // that caculateSubAudio accepts.
                if (getTypeOfSubaudio(rxSub[1]) == SUBAUDIO_TYPE.CTCSS)
                {
                    bufForData.vfoChannelInfo.RxCtsDcs = caculateCTCSS(rxSub);
                }
                else
                {
                    bufForData.vfoChannelInfo.RxCtsDcs = caculateCDCSS(rxSub);
                }
                if (getTypeOfSubaudio(txSub[1]) == SUBAUDIO_TYPE.CTCSS)
                {
                    bufForData.vfoChannelInfo.TxCtsDcs = caculateCTCSS(txSub);
                }
                else
                {
                    bufForData.vfoChannelInfo.TxCtsDcs = caculateCDCSS(txSub);
                }

                bufForData.vfoChannelInfo.TxDoubleToneStart =
                    bufDataApplication[VFOCHANNELOFFSET + 32];
                bufForData.vfoChannelInfo.TxDoubleToneEnd =
                    bufDataApplication[VFOCHANNELOFFSET + 33];
                bufForData.vfoChannelInfo.PowerMode =
                    bufDataApplication[VFOCHANNELOFFSET + 34];
                bufForData.vfoChannelInfo.DirectionOfFreqErr =
                    bufDataApplication[VFOCHANNELOFFSET + 35];
                bufForData.vfoChannelInfo.FrequencyStep =
                    bufDataApplication[VFOCHANNELOFFSET + 36];
                bufForData.vfoChannelInfo.Sq =
                    bufDataApplication[VFOCHANNELOFFSET + 37];
                bufForData.vfoChannelInfo.BandWide =
                    bufDataApplication[VFOCHANNELOFFSET + 38];
                #endregion

                #region 频道组
                // Each record is 40 bytes from 272, in the VFO layout except that +24 is a 4-byte
                // value. The length of channelInfo sets how many records are read. Sixteen records
                // end exactly at index 911, and a longer array would index past the image and
                // throw.
                for (int i = 0; i < bufForData.channelInfo.Length; i++)
                {
                    bufForData.channelInfo[i].ChName =
                        Bytes2String(bufDataApplication, CHANNELOFFSET + i * 40, 16);
                    bufForData.channelInfo[i].RxFreq =
                        caculateFreq(bufDataApplication, CHANNELOFFSET + i * 40 + 16);
                    bufForData.channelInfo[i].TxFreq =
                        caculateFreq(bufDataApplication, CHANNELOFFSET + i * 40 + 20);
                    bufForData.channelInfo[i].FreqErrFrequency =
                        caculateFreq(bufDataApplication, CHANNELOFFSET + i * 40 + 24);

                    rxSub = new byte[2] { bufDataApplication[CHANNELOFFSET + i * 40 + 28], bufDataApplication[CHANNELOFFSET + i * 40 + 29] };
                    txSub = new byte[2] { bufDataApplication[CHANNELOFFSET + i * 40 + 30], bufDataApplication[CHANNELOFFSET + i * 40 + 31] };
                    if (getTypeOfSubaudio(rxSub[1]) == SUBAUDIO_TYPE.CTCSS)
                    {
                        bufForData.channelInfo[i].RxCtsDcs = caculateCTCSS(rxSub);
                    }
                    else
                    {
                        bufForData.channelInfo[i].RxCtsDcs = caculateCDCSS(rxSub);
                    }
                    if (getTypeOfSubaudio(txSub[1]) == SUBAUDIO_TYPE.CTCSS)
                    {
                        bufForData.channelInfo[i].TxCtsDcs = caculateCTCSS(txSub);
                    }
                    else
                    {
                        bufForData.channelInfo[i].TxCtsDcs = caculateCDCSS(txSub);
                    }

                    bufForData.channelInfo[i].TxDoubleToneStart =
                        bufDataApplication[CHANNELOFFSET + i * 40 + 32];
                    bufForData.channelInfo[i].TxDoubleToneEnd =
                        bufDataApplication[CHANNELOFFSET + i * 40 + 33];
                    bufForData.channelInfo[i].PowerMode =
                        bufDataApplication[CHANNELOFFSET + i * 40 + 34];
                    bufForData.channelInfo[i].DirectionOfFreqErr =
                        bufDataApplication[CHANNELOFFSET + i * 40 + 35];
                    bufForData.channelInfo[i].FrequencyStep =
                        bufDataApplication[CHANNELOFFSET + i * 40 + 36];
                    bufForData.channelInfo[i].Sq =
                        bufDataApplication[CHANNELOFFSET + i * 40 + 37];
                    bufForData.channelInfo[i].BandWide =
                        bufDataApplication[CHANNELOFFSET + i * 40 + 38];
                }
                #endregion
        }
        /// <summary>
        /// Reverse of RecdataForAppdata, writing appData into the image at the same offsets. Bytes
        /// it does not set, such as ANABASICOFFSET + 4 or addresses 104 to 127, keep their earlier
        /// value, zero on a new instance, and writeInfo sends them with the rest.
        /// </summary>
        private void AppdataToRecdataBuf()
        {
            #region 对讲设置

            bufDataApplication[INTERCOMBASICOFFSET] = 0;
            // Bit 0 comes from ToneQuality and bit 1 from VolumnAuto shifted left by one, which is
            // the inverse of the split made on read.
            bufDataApplication[INTERCOMBASICOFFSET] =
                appData.intercomBasicInfo.ToneQuality;
            bufDataApplication[INTERCOMBASICOFFSET] |=
                (byte)(appData.intercomBasicInfo.VolumnAuto << 1);
            bufDataApplication[INTERCOMBASICOFFSET + 1] =
                appData.intercomBasicInfo.SingleCallTimeOut;
            bufDataApplication[INTERCOMBASICOFFSET + 2] =
                appData.intercomBasicInfo.TxVolume;
            bufDataApplication[INTERCOMBASICOFFSET + 3] =
                appData.intercomBasicInfo.RxVolume;
            // NetworkSet is not taken from appData; +4 is written as 1 on every write.
            bufDataApplication[INTERCOMBASICOFFSET + 4] = 1;
            bufDataApplication[INTERCOMBASICOFFSET + 5] =
                appData.intercomBasicInfo.SwitchPlatform;

            #endregion

            #region 模拟设置

            bufDataApplication[ANABASICOFFSET] =
                appData.anaBasicInfo.Scan;
            bufDataApplication[ANABASICOFFSET + 1] =
                appData.anaBasicInfo.ChannelMode;
            bufDataApplication[ANABASICOFFSET + 2] =
                appData.anaBasicInfo.SingleToneFrequency;
            bufDataApplication[ANABASICOFFSET + 3] =
                appData.anaBasicInfo.DoubleToneTime;
            bufDataApplication[ANABASICOFFSET + 5] =
                appData.anaBasicInfo.TxTimeOut;
            // Adds the 1 that RecdataForAppdata subtracts, so start-up channel 0 is stored as 1.
            bufDataApplication[ANABASICOFFSET + 6] =
                (byte)(appData.anaBasicInfo.StartUpChNum + 1);

            #endregion

            #region 收音机基本设置

            bufDataApplication[RADIOBASICSETOFFSET] =
                appData.radioBasicSetInfo.BackLightTime;
            bufDataApplication[RADIOBASICSETOFFSET + 1] =
                appData.radioBasicSetInfo.KeyTone;
            bufDataApplication[RADIOBASICSETOFFSET + 2] =
                appData.radioBasicSetInfo.AutoKeyLock;
            bufDataApplication[RADIOBASICSETOFFSET + 3] =
                appData.radioBasicSetInfo.ResetData;
            bufDataApplication[RADIOBASICSETOFFSET + 4] =
                appData.radioBasicSetInfo.BackgroundTheme;
            bufDataApplication[RADIOBASICSETOFFSET + 5] =
                appData.radioBasicSetInfo.StartUpVoice;
            bufDataApplication[RADIOBASICSETOFFSET + 6] =
                appData.radioBasicSetInfo.MenuVoice;
            bufDataApplication[RADIOBASICSETOFFSET + 7] =
                appData.radioBasicSetInfo.LanguageMenu;
            #endregion

            #region 电台功能设置

            bufDataApplication[RADIOFUNCOFFSET] =
                appData.radioFuncSetInfo.IntercomSwitch;
            bufDataApplication[RADIOFUNCOFFSET + 1] =
                appData.radioFuncSetInfo.AnaSwitch;
            bufDataApplication[RADIOFUNCOFFSET + 2] =
                appData.radioFuncSetInfo.RxPriority;
            bufDataApplication[RADIOFUNCOFFSET + 3] =
                appData.radioFuncSetInfo.Transfer;
            bufDataApplication[RADIOFUNCOFFSET + 4] =
                appData.radioFuncSetInfo.Polling;
            bufDataApplication[RADIOFUNCOFFSET + 5] =
                appData.radioFuncSetInfo.GpsSwitch;
            bufDataApplication[RADIOFUNCOFFSET + 8] =
                appData.radioFuncSetInfo.SaveBattery;
            bufDataApplication[RADIOFUNCOFFSET + 9] =
                appData.radioFuncSetInfo.BackLightLv;
            bufDataApplication[RADIOFUNCOFFSET + 10] =
                appData.radioFuncSetInfo.MainChSelect;
            bufDataApplication[RADIOFUNCOFFSET + 11] =
                appData.radioFuncSetInfo.SimSwitch;
            bufDataApplication[RADIOFUNCOFFSET + 12] =
                appData.radioFuncSetInfo.PowerOnDefaultPlatform;
            bufDataApplication[RADIOFUNCOFFSET + 13] =
                appData.radioFuncSetInfo.NowPlatform;
            bufDataApplication[RADIOFUNCOFFSET + 14] =
                appData.radioFuncSetInfo.TimeZone;
            bufDataApplication[RADIOFUNCOFFSET + 15] =
                appData.radioFuncSetInfo.PTTTone;

            #endregion


            #region vfo设置
                // The name's UTF-16 bytes are copied into a zeroed 16-byte block, so shorter names
                // are padded with NUL. A name longer than 8 characters gives more than 16 bytes,
                // Array.Copy throws, and DoIt returns ILLEGAL_DATA.
                byte[] strNameBytes = new byte[16];
                Array.Copy(Encoding.Unicode.GetBytes(appData.vfoChannelInfo.ChName),strNameBytes,
                    Encoding.Unicode.GetBytes(appData.vfoChannelInfo.ChName).Length); //设置频道名称

                Array.Copy(strNameBytes, 0, bufDataApplication, VFOCHANNELOFFSET, strNameBytes.Length);

                // caculateFreqForTx turns each frequency into 4 bytes, low byte first. Text that
                // does not parse becomes FF FF FF FF.
                byte[] freq = caculateFreqForTx(appData.vfoChannelInfo.RxFreq);
                bufDataApplication[VFOCHANNELOFFSET + 16] = freq[0];
                bufDataApplication[VFOCHANNELOFFSET + 17] = freq[1];
                bufDataApplication[VFOCHANNELOFFSET + 18] = freq[2];
                bufDataApplication[VFOCHANNELOFFSET + 19] = freq[3];

                freq = caculateFreqForTx(appData.vfoChannelInfo.TxFreq);
                bufDataApplication[VFOCHANNELOFFSET + 20] = freq[0];
                bufDataApplication[VFOCHANNELOFFSET + 21] = freq[1];
                bufDataApplication[VFOCHANNELOFFSET + 22] = freq[2];
                bufDataApplication[VFOCHANNELOFFSET + 23] = freq[3];
                // FreqErrFrequency is MHz text as caculateShiftFreq produces it. Dividing by 10000
                // before caculateFreqForTx multiplies by 1000000 stores the value in 10 kHz units.
                // For example, 5.000000 becomes 0.0005, then 500 = 0x01F4, stored as F4 01 00 00,
                // which reads back as 5.000000. double.Parse here throws on bad text, giving
                // ILLEGAL_DATA.
                double shiftFreq = double.Parse(appData.vfoChannelInfo.FreqErrFrequency) / 10000;
                freq = caculateFreqForTx(shiftFreq.ToString());
                bufDataApplication[VFOCHANNELOFFSET + 24] = freq[0];
                bufDataApplication[VFOCHANNELOFFSET + 25] = freq[1];
                bufDataApplication[VFOCHANNELOFFSET + 26] = freq[2];
                bufDataApplication[VFOCHANNELOFFSET + 27] = freq[3];

                // caculateSubAudio packs the tone text into two bytes, low byte first, matching
                // the pair that RecdataForAppdata reads.
                byte[] sub = caculateSubAudio(appData.vfoChannelInfo.RxCtsDcs);
                bufDataApplication[VFOCHANNELOFFSET + 28] = sub[0];
                bufDataApplication[VFOCHANNELOFFSET + 29] = sub[1];

                sub = caculateSubAudio(appData.vfoChannelInfo.TxCtsDcs);
                bufDataApplication[VFOCHANNELOFFSET + 30] = sub[0];
                bufDataApplication[VFOCHANNELOFFSET + 31] = sub[1];

                bufDataApplication[VFOCHANNELOFFSET + 32] =
                    appData.vfoChannelInfo.TxDoubleToneStart;
                bufDataApplication[VFOCHANNELOFFSET + 33] =
                    appData.vfoChannelInfo.TxDoubleToneEnd;
                bufDataApplication[VFOCHANNELOFFSET + 34] =
                    appData.vfoChannelInfo.PowerMode;
                bufDataApplication[VFOCHANNELOFFSET + 35] =
                    appData.vfoChannelInfo.DirectionOfFreqErr;
                bufDataApplication[VFOCHANNELOFFSET + 36] =
                    appData.vfoChannelInfo.FrequencyStep;
                bufDataApplication[VFOCHANNELOFFSET + 37] =
                    appData.vfoChannelInfo.Sq;
                bufDataApplication[VFOCHANNELOFFSET + 38] =
                    appData.vfoChannelInfo.BandWide;
                #endregion

                #region 频道组
                for (int i = 0; i < appData.channelInfo.Length; i++)
                {
                    strNameBytes = new byte[16];
                    Array.Copy(Encoding.Unicode.GetBytes(appData.channelInfo[i].ChName),strNameBytes,
                        Encoding.Unicode.GetBytes(appData.channelInfo[i].ChName).Length); //设置频道名称

                    Array.Copy(strNameBytes, 0, bufDataApplication, 
                        CHANNELOFFSET + i * 40, strNameBytes.Length);

                    freq = caculateFreqForTx(appData.channelInfo[i].RxFreq);
                    bufDataApplication[CHANNELOFFSET + i * 40 + 16] = freq[0];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 17] = freq[1];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 18] = freq[2];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 19] = freq[3];

                    freq = caculateFreqForTx(appData.channelInfo[i].TxFreq);
                    bufDataApplication[CHANNELOFFSET + i * 40 + 20] = freq[0];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 21] = freq[1];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 22] = freq[2];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 23] = freq[3];

                    // Channel shifts are passed to caculateFreqForTx as plain MHz text and stored
                    // in whole Hz, matching caculateFreq on read.
                    freq = caculateFreqForTx(appData.channelInfo[i].FreqErrFrequency);
                    bufDataApplication[CHANNELOFFSET + i * 40 + 24] = freq[0];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 25] = freq[1];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 26] = freq[2];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 27] = freq[3];

                    sub = caculateSubAudio(appData.channelInfo[i].RxCtsDcs);
                    bufDataApplication[CHANNELOFFSET + i * 40 + 28] = sub[0];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 29] = sub[1];

                    sub = caculateSubAudio(appData.channelInfo[i].TxCtsDcs);
                    bufDataApplication[CHANNELOFFSET + i * 40 + 30] = sub[0];
                    bufDataApplication[CHANNELOFFSET + i * 40 + 31] = sub[1];

                    bufDataApplication[CHANNELOFFSET + i * 40 + 32] =
                        appData.channelInfo[i].TxDoubleToneStart;
                    bufDataApplication[CHANNELOFFSET + i * 40 + 33] =
                        appData.channelInfo[i].TxDoubleToneEnd;
                    bufDataApplication[CHANNELOFFSET + i * 40 + 34] =
                        appData.channelInfo[i].PowerMode;
                    bufDataApplication[CHANNELOFFSET + i * 40 + 35] =
                        appData.channelInfo[i].DirectionOfFreqErr;
                    bufDataApplication[CHANNELOFFSET + i * 40 + 36] =
                        appData.channelInfo[i].FrequencyStep;
                    bufDataApplication[CHANNELOFFSET + i * 40 + 37] =
                        appData.channelInfo[i].Sq;
                    bufDataApplication[CHANNELOFFSET + i * 40 + 38] =
                        appData.channelInfo[i].BandWide;
                }
                #endregion
        }
        private byte[] caculateFreqForTx(string freq)
        {
            byte[] data = new byte[4];
            uint tmp = 0;
            try
            {
                double onlyfreq = Double.Parse(freq);
                // Frequency text is in MHz and goes out as whole Hz, low byte first, rounded to
                // the nearest Hz. "438.500" gives 438500000 = 0x1A22FAA0, stored A0 FA 22
                // 1A. Double.Parse follows the current culture's decimal separator.
                tmp = (uint)Math.Round(onlyfreq * 1000000.0);
                data[3] = (byte)(tmp >> 24);
                data[2] = (byte)(tmp >> 16);
                data[1] = (byte)(tmp >> 8);
                data[0] = (byte)(tmp);
            }
            catch (Exception)
            {
                // Text that does not parse becomes FF FF FF FF. caculateFreq reads a low byte of
                // 0xFF as an empty slot.
                data[3] = 0xff;
                data[2] = 0xff;
                data[1] = 0xff;
                data[0] = 0xff;
            }
            return data;
        }
        private byte[] caculateSubAudio(string strDat)
        {
            byte[] data = new byte[2];
            // A code form is five characters: D, three digits each packed as a nibble, then N or
            // another letter. For D023N the value is 0x023, so byte 0 is 0x23 and byte 1 is 0x00 |
            // 0x80. Any final letter other than N sets 0xC0 instead. A non-digit makes Int32.Parse
            // throw.
            if (strDat[0] == 'D' && strDat.Length == 5)
            {
                int value1 = Int32.Parse(strDat[1].ToString());
                int value2 = Int32.Parse(strDat[2].ToString());
                int value3 = Int32.Parse(strDat[3].ToString());
                int tmpValue = (value1 << 8) | (value2 << 4) | (value3);
                if (strDat[4] == 'N')
                {
                    data[0] = (byte)(tmpValue);
                    data[1] = (byte)((tmpValue >> 8) | 0x80);
                }
                else
                {
                    data[0] = (byte)(tmpValue);
                    data[1] = (byte)((tmpValue >> 8) | 0xc0);
                }
            }
            else if (strDat != "OFF" && strDat != "Off" && strDat != "关闭")
            {
                // A tone value has one decimal digit, and removing the character before the last
                // drops the point: 88.5 becomes 885. The decimal digits are then packed two per
                // byte, tens and units in byte 0 and thousands and hundreds in byte 1, giving 0x85
                // then 0x08. Similarly, 123.0 gives 0x30 then 0x12.
                int Idx = strDat.Length - 2;
                strDat = strDat.Remove(Idx, 1);

                ushort value = ushort.Parse(strDat);
                byte tmpValue_units = (byte)(value % 10);          // 个位
                byte tmpValue_tens = (byte)((value % 100) / 10);   // 十位
                byte tmpValue_hundreds = (byte)((value % 1000) / 100); //百位
                byte tmpValue_thousands = (byte)(value / 1000); //千位
                
                data[0] = (byte)((tmpValue_tens << 4) | tmpValue_units);
                data[1] = (byte)((tmpValue_thousands << 4) | tmpValue_hundreds);
            }
            else
            {
                // The three off spellings give FF FF, which the read side turns back into the off
                // text.
                data[0] = 0xff;
                data[1] = 0xff;
            }
            return data;
        }
        private string Bytes2String(byte[] dat, int idx, int len)
        {
            // Copies len bytes and decodes them as UTF-16 little-endian text, then cuts the string
            // at the first NUL. A name with no NUL keeps all len / 2 characters.
            byte[] tmpDat = new byte[len];
            int i = 0;
            for (i = 0; i < len; i++)
            {
                tmpDat[i] = dat[idx + i];
            }
            string dataString = Encoding.Unicode.GetString(tmpDat); // 字符格式转化
            for (i = 0; i < dataString.Length; i++)
            {
                if (dataString[i] == 0)
                {
                    break;//遇到0 退出
                }
            }
            dataString = dataString.Substring(0, i); //摘取0之前字符
            return dataString;
        }
        private byte[] String2Bytes(string str)
        {
            return Encoding.ASCII.GetBytes(str);
        }
        private string caculateFreq(byte[] data, int idx)  //计算频率时，将高位地址数据作为最终数据，再计算
        {
            uint tmpValue = 0;
            byte[] tmpDat = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                tmpDat[i] = data[idx + i];
            }

            // A low byte of 0xFF marks an empty slot, the fill caculateFreqForTx writes for text
            // it cannot parse, and the method returns the empty string for it.
            if (tmpDat[0] != 0xff)
            {
                // The bytes are little-endian, so byte 3 is shifted in first. For example, 00 2D
                // 31 01 becomes 0x01312D00 = 20000000, shown as 20.000000.
                tmpValue = tmpDat[3];
                tmpValue = (tmpValue << 8) | tmpDat[2];
                tmpValue = (tmpValue << 8) | tmpDat[1];
                tmpValue = (tmpValue << 8) | tmpDat[0];
                string str_freq;
                try
                {
                    // The Hz value is shown as MHz with six decimals, so 438500000 becomes
                    // "438.500000" and 5000000 "5.000000".
                    str_freq = (tmpValue / 1000000) + "." + (tmpValue % 1000000).ToString("D6");
                }
                catch
                {
                    str_freq = "";
                }
                return str_freq;
            }
            else
            {
                return "";
            }
        }
        private string caculateShiftFreq(byte[] data, int idx)
        {
            uint tmpValue = 0;
            byte[] tmpDat = new byte[2];
            for (int i = 0; i < 2; i++)
            {
                tmpDat[i] = data[idx + i];
            }

            if (tmpDat[0] != 0xff)
            {
                // Only two bytes are read, little-endian, and the value counts 10 kHz steps. For
                // example, 0x01F4 = 500 becomes 500 × 10000 / 1000000 = 5, printed as 5.000000.
                tmpValue = (tmpValue << 8) | tmpDat[1];
                tmpValue = (tmpValue << 8) | tmpDat[0];
                string str_freq;
                try
                {
                    str_freq = (tmpValue * 10000.0 / 1000000).ToString("F6");
                }
                catch
                {
                    str_freq = "";
                }
                return str_freq;
            }
            else
            {
                return "";
            }
        }
        private SUBAUDIO_TYPE getTypeOfSubaudio(byte dat)
        {
            // Bit 7 set selects CDCSS. caculateSubAudio sets that bit, as 0x80 or 0xC0, on every D
            // code, and an FF FF off pair also tests as CDCSS.
            if ((dat & 0x80) == 0x80) return SUBAUDIO_TYPE.CDCSS;
            else return SUBAUDIO_TYPE.CTCSS;
        }
        private string caculateCTCSS(byte[] dat)
        {
            uint data;
            try
            {
                if ((dat[0] != 0xff) && (dat[1] != 0xff))//转化
                {
                    // Reads four BCD digits, byte 1 first: byte 1 0x08 with byte 0 0x85 gives 885,
                    // and 0x12 with 0x30 gives 1230. The point is inserted before the last digit,
                    // at index 2 or 3, giving 88.5 or 123.0. Values below 10 make Insert throw,
                    // and the catch returns the off text.
                    data = (uint)((((dat[1] >> 4) & 0x0f) * 1000) + ((dat[1] & 0x0f) * 100));
                    data += (uint)(((dat[0] >> 4) & 0x0f) * 10 + (dat[0] & 0x0f));
                    string tmp;
                    if (data >= 1000)
                    {
                        tmp = data.ToString().Insert(3, ".");
                    }
                    else
                    {
                        tmp = data.ToString().Insert(2, ".");
                    }
                    return tmp;
                }
                else
                {
                    return "关闭";
                }
            }
            catch (Exception)
            {
                return "关闭";
            }
        }
        private string caculateCDCSS(byte[] dat)
        {
            bool IBit = false;
            if ((dat[1] != 0xff) && (dat[0] != 0xff))
            {
                if ((dat[1] & 0xc0) == 0xc0)
                {
                    IBit = true;
                }
                string strDat;
                ushort tmpValue = 0;
                tmpValue = (ushort)((dat[1] & 0x0f) * 100);
                tmpValue += (ushort)(((dat[0] >> 4) & 0x0f) * 10 + (dat[0] & 0x0f));
                strDat = tmpValue.ToString();
                if (strDat.Length == 2)
                {
                    strDat = "D0" + strDat;
                }
                else if (strDat.Length == 1)
                {
                    strDat = "D00" + strDat;
                }
                else
                {
                    strDat = "D" + strDat;
                }
                if (IBit)
                {
                    strDat += "I";
                }
                else
                {
                    strDat += "N";
                }
                return strDat;
            }
            return "关闭";
        }
        static byte[] lastsettime1 = new byte[8];
        static byte[] lastsettime2 = new byte[8];
        static int pIdx = 0;
    }
}
