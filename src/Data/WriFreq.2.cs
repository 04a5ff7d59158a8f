/*
 * Reads a radio's settings into a DataApplication, or writes them back, over an already open
 * serial port. It uses framed packets with an XOR checksum and AT-style text commands for the
 * account code. DoIt and DoIt3 call blocking step methods in a fixed order (handshake, model and
 * version check, password, block transfer, account code, then an end or reset notice) and map the
 * first failing step to a RESULT_STATE. Each step is its own send-then-poll state loop, and all of
 * them share state, headerReceived, times, packetPageLen and bufForReceiveData. A 600 ms timer
 * counts down timesForRetry, which every send resets to 3; when it reaches zero it clears
 * flagTransmitting, which ends the running loop and makes later steps return false until end or
 * rst raise it again. RecdataForAppdata and AppdataToRecdataBuf map bufDataApplication, indexed by
 * device address, to and from the application fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// WriFreq 调频
    /// </summary>
    class WriFreq
    {
        #region Timer

        /// <summary>
        /// Ticks on a thread-pool thread, independently of the serial loops. Its handler is the
        /// step loops' only deadline: none of them gives up on its own while waiting for a reply.
        /// </summary>
        System.Timers.Timer timer;

        private void TimerInit()
        {
            timer = new System.Timers.Timer();
            // 600 ms per tick. With a budget of 3, a step that gets no progress is ended between
            // two and three ticks after its last reset, so about 1.2 to 1.8 s.
            timer.Interval = 600;
            timer.Elapsed += Timer_Elapsed;
            // AutoReset keeps it firing until DoIt or DoIt3 stop it in their finally blocks.
            // Enabled starts it at construction, before any step runs.
            timer.AutoReset = true;
            timer.Enabled = true;
        }
        #endregion
        DataApplication dataApplication = new DataApplication();
        byte counts = 0;
        public bool model_pd = true;
        /// <summary>
        /// When true, the reply parsers read and discard the first complete frame (times goes from
        /// 1 to 2) and validate the second. It starts false and nothing in this class sets it, so
        /// the first frame is the one validated.
        /// </summary>
        bool single_comport = false;
        public int progressV = 96;
        /// <summary>
        /// True once the 6-byte reply header has been consumed and packetPageLen holds the payload
        /// length. Every send state clears it so that the next reply is framed from scratch.
        /// </summary>
        bool headerReceived = false;
        /// <summary>
        /// Payload length taken from header byte 5. The payload, whose last byte is the checksum,
        /// is read into bufForReceiveData starting at index 6, so a frame occupies indexes 0 to 5 +
        /// packetPageLen.
        /// </summary>
        int packetPageLen = 0;
        /// <summary>
        /// Frame counter for the single_comport case: 1 means the next complete frame is discarded,
        /// and 2 means it is validated. Every send state resets it to 1.
        /// </summary>
        int times = 1;
        int pkt_count = 0;
        /// <summary>
        /// Bytes copied out of each read reply. readInfo advances the address by the same 16, so
        /// consecutive replies land back to back in bufDataApplication.
        /// </summary>
        int data_count = 16;
        /// <summary>
        /// First index covered by the reply checksum. The two start bytes are excluded, matching
        /// Composition_Package, which also begins at index 2 when it builds outgoing frames.
        /// </summary>
        int pktIdx = 2;
        int chkIdx = 0;
        /// <summary>
        /// Offset of the payload in bufForReceiveData, just past the 6-byte header. Read data is
        /// copied from here.
        /// </summary>
        int dataIdx = 6;
        byte[] send_data_package = new byte[100];
        /// <summary>
        /// Image of the device memory, indexed by device address: the byte at address 240 lives at
        /// index 240. Its 912 bytes end exactly after the last read block (896 + 16), and also
        /// after 16 channel records (272 + 16 × 40).
        /// </summary>
        byte[] bufDataApplication = new byte[912];
        private string[] Ports;
        /// <summary>
        /// Device addresses of the sections in bufDataApplication: intercom settings at 64, analog
        /// at 72, radio basics at 80, radio functions at 88–103, the VFO record at 224–262, the
        /// channel-presence masks at 264–271, and 40-byte channel records from 272.
        /// </summary>
        const int VFOCHANNELOFFSET = 224;
        const int CHANNELLISTOFFSET = 264;
        const int CHANNELOFFSET = 272;
        int DATABLOCKCOUNT = 64;
        const int INTERCOMBASICOFFSET = 64;
        const int ANABASICOFFSET = 72;
        const int RADIOBASICSETOFFSET = 80;
        const int RADIOFUNCOFFSET = 88;
        /// <summary>
        /// Next index in bufDataApplication to fill (read) or to send from (write). It moves in
        /// step with eepAddr and is set equal to it whenever the address jumps, so the buffer index
        /// and the device address stay the same number.
        /// </summary>
        int bufDataIdx = INTERCOMBASICOFFSET;



        /// <summary>
        /// Bytes 2–3 carry the block address, low byte first; it starts as 0x40, 0x00, which is 64.
        /// The last byte is a checksum slot that Composition_Package overwrites before each send.
        /// </summary>
        byte[] read_cmd = { 0x53, 0x59, 0x40, 0x00, 0x72, 0x02, 0x10, 0xff };//读数据
        /// <summary>
        /// Sent as written. end() does not run Composition_Package over it, so its last byte is not
        /// recomputed.
        /// </summary>
        byte[] finish_cmd = { 0x53, 0x59, 0x00, 0x00, 0x65, 0x03, 0x45, 0x4E, 0x44 };//结束命令
        //复位指令
        byte[] rst_cmd = { 0x53, 0x59, 0x00, 0x00, 0x65, 0x03, 0x52, 0x53, 0x54 };



        /// <summary>
        /// Header prefix of the password command. checkPwd appends a length, a sub-command, the
        /// password bytes and a checksum slot to this list; the password-change step rebuilds the
        /// list from the same prefix.
        /// </summary>
        List<byte> customerPwd_cmd = new List<byte>() { 0x53, 0x59, 0x00, 0x00, 0x69 };
        /// <summary>
        /// The last byte is a checksum slot filled by Composition_Package. For these bytes it comes
        /// to 0x00 ^ 0x00 ^ 0x69 ^ 0x02 ^ 0x02 = 0x69.
        /// </summary>
        byte[] read_Model_cmd = { 0x53, 0x59, 0x00, 0x00, 0x69, 0x02, 0x02, 0x00 };
        /// <summary>
        /// Same frame as the model query except byte 6. Its checksum therefore comes to 0x6A
        /// instead of 0x69.
        /// </summary>
        byte[] read_Version_cmd = { 0x53, 0x59, 0x00, 0x00, 0x69, 0x02, 0x01, 0x00 };
        /// <summary>
        /// Text probe sent before any account command. wirteCode and readCode go on only if the
        /// reply starts with the four characters XYOK.
        /// </summary>
        byte[] searchCom_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XY=?\r\n");
        //带加密
        byte[] writeOpen_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XYACCOUNT=1," + FormMain.writeCode.PadRight(19, '\0') + "\r\n");
        /// <summary>
        /// wirteCode replaces both this command and writeOpen_cmd with new byte arrays before
        /// sending, so these initial values are not what goes out from there.
        /// </summary>
        byte[] writeColse_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XYACCOUNT=0,0000000000000000000\r\n");
        /// <summary>
        /// The reply is parsed in STATE_READCODE4: a flag byte that sets FormMain.loginFlg,
        /// followed by printable characters that become FormMain.writeCode.
        /// </summary>
        byte[] readCode_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XYACCOUNT=?\r\n");

        /// <summary>
        /// The reply text up to the first CR LF becomes FormMain.writePWD. wirteCode later sends
        /// that value back with AT+XYACCOUNT=4.
        /// </summary>
        byte[] readPWD4_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XYACCOUNT=4\r\n");

        byte[] readPWD3_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XYACCOUNT=3\r\n");


        byte[] buf1 = new byte[8];
        /// <summary>
        /// Plain-text opener. The reply is a single byte compared with 0x41; it has no header and
        /// no checksum.
        /// </summary>
        byte[] handshake_cmd = System.Text.Encoding.ASCII.GetBytes("PROGRAM\r\n");
        /// <summary>
        /// 15 bytes: the start bytes, the address low and high at 2–3, two fixed bytes, 8 data
        /// bytes at 6–13 copied from bufDataApplication, and a checksum at 14 filled by
        /// Composition_Package. The 0xff data bytes are overwritten before the first send.
        /// </summary>
        byte[] write_cmd = { 0x53, 0x59, 0x40, 0x00, 0x77, 0x09, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
        byte[] TabelEndCommucation = { 0x45, 0x4E, 0x44, 0x23 };//push 0时的表尾
        /// <summary>
        /// Receive buffer shared by every step: the header goes at 0–5 and the payload from 6. The
        /// text replies read by wirteCode and readCode are copied in from index 0 and overwrite it.
        /// </summary>
        private byte[] bufForReceiveData = new byte[206];
        private static byte[] lastsettime1 = new byte[8];
        private static byte[] lastsettime2 = new byte[8];
        private static int pIdx = 0;
        /// <summary>
        /// Decode target. In read mode it is a fresh DataApplication filled by RecdataForAppdata;
        /// in write mode it is the caller's own object.
        /// </summary>
        public DataApplication bufForData = null;
        /// <summary>
        /// Source of the values that AppdataToRecdataBuf packs for writing.
        /// </summary>
        private DataApplication appData = null;
        private DataApplication dataApp = new DataApplication();
        /// <summary>
        /// Device address of the block being transferred. readInfo and writeInfo advance it and
        /// copy it into bytes 2–3 of their command. The read path and the constructor never reset
        /// it, so a read starts at 64 only on a fresh instance.
        /// </summary>
        public ushort eepAddr = INTERCOMBASICOFFSET;
        /// <summary>
        /// Last address that writeInfo sends; DoIt sets it for each WriteType. The default 0x380
        /// (896) applies in write mode only when WriteType matches none of the three cases.
        /// </summary>
        public ushort eepEndAddr = 0x380;
        public ushort eepAddr1 = 992;
        /// <summary>
        /// Port supplied by the caller, which is expected to be open already. rst() closes it.
        /// </summary>
        public MySerialPort sp = null;
        public WRIFREQ_DIR opDir = WRIFREQ_DIR.DIR_READ;
        /// <summary>
        /// Current state of whichever step loop is running. Each loop sets its own first state on
        /// entry, so leftovers from an earlier step do not carry over.
        /// </summary>
        public STATE state = STATE.STATE_HANDSHAKE1;
        /// <summary>
        /// Loop condition of every step. Timer_Elapsed clears it once the retry budget runs out;
        /// DoIt, DoIt3, end and rst raise it again.
        /// </summary>
        public bool flagTransmitting = false;//是否正在传输
        /// <summary>
        /// Set by Timer_Elapsed while its handler runs. During that time the step loops skip their
        /// switch; readInfo, writeInfo, wirteCode and readCode also clear it themselves.
        /// </summary>
        bool flagRetry = false;//定时器是否允许重发
        /// <summary>
        /// Ticks left before the current step is abandoned. Every send resets it to 3, and so does
        /// every accepted block that is not the last, so the budget applies to each exchange rather
        /// than to the whole transfer.
        /// </summary>
        int timesForRetry = 3;//最大允许重发3次
        /// <summary>
        /// Port traversal state for SearchPorts. CurrentPortIdx is the port being tried,
        /// Traversal_num is the index the search started from, and Traversal_flg marks that the
        /// search has wrapped past the end of Ports.
        /// </summary>
        int CurrentPortIdx = 0;
        int Traversal_num = 0;
        bool Traversal_flg = false;
        public int writeProgressMax = 96;//8*12
        public int readProgressMax = 48;
        /// <summary>
        /// Incremented once for each accepted block in readInfo and writeInfo, except the final
        /// block, which returns instead.
        /// </summary>
        public int progress = 0;
#pragma warning disable CS0067
        public event comState comstate;
#pragma warning restore CS0067
        public event RWState rwstate;
        /// <summary>
        /// In read mode, device data is decoded into a fresh DataApplication. In write mode, the
        /// caller's data is both the source and bufForData. The timer starts immediately; DoIt and
        /// DoIt3 start it again and stop it when they end.
        /// </summary>
        public WriFreq(MySerialPort sP, DataApplication data, WRIFREQ_DIR dir)
        {
            sp = sP;
            // Only DIR_READ gets a separate decode target. Any other direction value is treated as
            // a write, with the caller's data used both as the source and as bufForData.
            if (dir == WRIFREQ_DIR.DIR_READ)
            {
                appData = data;
                bufForData = new DataApplication();
                opDir = WRIFREQ_DIR.DIR_READ;
            }
            else//写调频
            {
                bufForData = data;
                appData = data;
                opDir = WRIFREQ_DIR.DIR_WRITE;
            }
            // The port list is taken once here. DoIt and SearchPorts index into this snapshot, so
            // ports added after construction are not seen by this instance.
            Ports = System.IO.Ports.SerialPort.GetPortNames();
            TimerInit();
        }

        #region 通用函数
        /// <summary>
        /// 校验和function
        /// </summary>
        private byte xorChecksum(byte[] buf, int offset, int len)
        {
            // len is an end index, not a count: bytes buf[offset] through buf[len-1] are XORed.
            // The reply parsers pass 2 and 5 + payload length, so for a 3-byte payload bytes 2–7
            // are covered and compared with byte 8, the payload's last byte.
            byte checksum = buf[offset];
            for (int i = offset + 1; i < len; i++)
                checksum = (byte)(checksum ^ buf[i]);
            return checksum;
        }

        /// <summary>
        /// Returns an empty string for null. Each byte becomes two upper-case hex digits in order,
        /// with no separators.
        /// </summary>
        private static string ToHexString(byte[] bytes) // 0xae00cf => "AE00CF"
        {
            string hexString = string.Empty;
            if (bytes != null)
            {
                StringBuilder strB = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    strB.Append(bytes[i].ToString("X2"));
                }
                hexString = strB.ToString();
            }
            return hexString;
        }

        /// <summary>
        /// Runs one full read or write session on the open port and maps the first failing step to
        /// a RESULT_STATE. Any exception becomes ILLEGAL_DATA, including a parse error while
        /// packing or a failed log write after a read. The timer is stopped on every exit through
        /// the finally block.
        /// </summary>
        public RESULT_STATE DoIt()
        {
            // IndexOf gives -1 when FormMain.portName is not in the snapshot. These three values
            // seed the traversal state that SearchPorts walks.
            CurrentPortIdx = Array.IndexOf<string>(Ports, FormMain.portName);
            Traversal_flg = false;
            Traversal_num = CurrentPortIdx;
            // Raised before the timer starts so that the first step loop runs. A timeout in an
            // earlier call on this instance would otherwise leave it false and end every step at
            // once.
            flagTransmitting = true;
            timer.Start();
            try
            {
                // Read order: handshake, model check (which sets FormMain.Platform), password, 47
                // block reads, account-code read, end notice, then decoding. readCode runs before
                // RecdataForAppdata, so a failure there returns READCODEFAIL with bufForData still
                // undecoded.
                if (opDir == WRIFREQ_DIR.DIR_READ)
                {
                    if (handshake())
                    {
                        if (checkModelInfo())
                        {
                            if (checkPwd())//读密码
                            {
                                if (readInfo())
                                {
                                    if (readCode())
                                    {
                                        // end() raises flagTransmitting again and returns true
                                        // without reading a reply, which is why its result is not
                                        // checked.
                                        end();//设置结束通知设备
                                        RecdataForAppdata();//数据转换
                                        return RESULT_STATE.SUCCESS;
                                    }
                                    else
                                    {
                                        return RESULT_STATE.READCODEFAIL;//读加密失败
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
                    // Packing runs before any serial traffic. A value the packer cannot parse,
                    // such as a VFO offset that double.Parse rejects, therefore fails the call as
                    // ILLEGAL_DATA before anything is sent to the device.
                    AppdataToRecdataBuf();
                    // NET writes one 8-byte block at 64. ANA starts at 72 and writeInfo jumps from
                    // 80 to 224, giving 1 + 86 = 87 blocks. ALL sends 64 to 120 and then 224 to
                    // 904, giving 8 + 86 = 94 blocks. Any other value keeps the current eepAddr,
                    // eepEndAddr and bufDataIdx.
                    switch (FormMain.WriteType)
                    {
                        case WRITETYPE.WRITETYPE_NET:
                            eepAddr = INTERCOMBASICOFFSET;
                            eepEndAddr = INTERCOMBASICOFFSET;
                            bufDataIdx = INTERCOMBASICOFFSET;
                            // Address low byte first: 64 becomes 0x40, 0x00, and 72 in the ANA
                            // case becomes 0x48, 0x00.
                            write_cmd[2] = (byte)eepAddr;
                            write_cmd[3] = (byte)(eepAddr >> 8);
                            break;
                        case WRITETYPE.WRITETYPE_ANA:
                            eepAddr = ANABASICOFFSET;
                            eepEndAddr = 904;
                            bufDataIdx = ANABASICOFFSET;
                            write_cmd[2] = (byte)eepAddr;
                            write_cmd[3] = (byte)(eepAddr >> 8);
                            break;
                        case WRITETYPE.WRITETYPE_ALL:
                            eepAddr = INTERCOMBASICOFFSET;
                            eepEndAddr = 904;
                            bufDataIdx = INTERCOMBASICOFFSET;
                            write_cmd[2] = (byte)eepAddr;
                            write_cmd[3] = (byte)(eepAddr >> 8);
                            break;
                    }
                    if (handshake())
                    {
                        if (checkModelInfo())
                        {
                            if (checkPwd())
                            {
                                if (writeInfo())
                                {
                                    // The account code is written only when the progress form
                                    // enables it. Either way the session ends with rst(), which
                                    // sends the reset command and closes the port.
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
                                    else
                                    {
                                        rst();//设置调频器复位
                                        return RESULT_STATE.SUCCESS;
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
            }
            catch
            {
                // Any exception from a step or from packing lands here, so a malformed value and a
                // serial-port fault are reported the same way.
                return RESULT_STATE.ILLEGAL_DATA;
            }
            finally
            {
                timer.Stop();
            }
        }
        /// <summary>
        /// Account-code-only session. In write mode it runs the handshake, the model check and the
        /// password check, then wirteCode and rst. In read mode it sends readCode's commands
        /// straight away, with no handshake, and leaves the port open because neither end nor rst
        /// is called.
        /// </summary>
        public RESULT_STATE DoIt3()
        {
            CurrentPortIdx = Array.IndexOf<string>(Ports, FormMain.portName);
            Traversal_flg = false;
            Traversal_num = CurrentPortIdx;
            flagTransmitting = true;
            timer.Start();
            try
            {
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
                        return RESULT_STATE.READCODESUCCESS;
                    else
                        return RESULT_STATE.READCODEFAIL;
                }
            }
            catch
            {
                return RESULT_STATE.ILLEGAL_DATA;
            }
            finally
            {
                timer.Stop();
            }
        }
        #endregion

        #region 数据传输状态机
        /// <summary>
        /// 握手
        /// </summary>
        public bool handshake()
        {
            // Unlike the framed steps, the reply is a single raw byte with no header or checksum.
            // After each 500 ms pause, once at least one byte is buffered, that byte alone decides
            // the result. If nothing arrives, the timer ends the loop and false is returned.
            state = STATE.STATE_READ1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_READ1:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(handshake_cmd, 0, handshake_cmd.Length);
                            state = STATE.STATE_READ2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READ2:
                            Thread.Sleep(500);
                            if (sp.BytesToRead >= 1)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                // Any first byte other than 0x41 fails the handshake at once, with
                                // no retry and without reading any further bytes.
                                if (bufForReceiveData[0] == 0x41)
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
        /// 检查密码
        /// </summary>
        private bool checkPwd()
        {
            // Sends the stored password and accepts it when byte 7 of the reply is 0x41. In write
            // mode with FormMain.WriteNewPwdFlg set, it then sends FormMain.NewPassword in a
            // second frame, which must be accepted the same way.
            state = STATE.STATE_PWD1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_PWD1:
                            {
                                headerReceived = false;
                                times = 1;//用于某些只返回数据有效帧的情况
                                // The length byte counts the password bytes plus two, for the
                                // sub-command and the checksum slot. "1234" gives 6, and the whole
                                // frame is 5 + 1 + 1 + 4 + 1 = 12 bytes.
                                customerPwd_cmd.Add((byte)(System.Text.Encoding.ASCII.GetBytes(FormMain.Password).Length + 2));
                                customerPwd_cmd.Add(0x09);
                                customerPwd_cmd.AddRange(System.Text.Encoding.ASCII.GetBytes(FormMain.Password));
                                // Placeholder that Composition_Package overwrites with the XOR of
                                // bytes 2 through the last password byte.
                                customerPwd_cmd.Add(0x00);
                                byte[] pwd = customerPwd_cmd.ToArray();
                                Composition_Package(pwd);
                                sp.Write(pwd, 0, pwd.Length);
                                state = STATE.STATE_PWD2;
                                timesForRetry = 3;
                                flagRetry = false;
                                break;
                            }
                        case STATE.STATE_PWD2:
                            {
                                // Reply framing is in two stages. First, once six bytes are
                                // buffered, the 6-byte header is found by its two start bytes,
                                // and byte 5 gives the payload length.
                                // Stray bytes before the header are dropped one at a time.
                                if (sp.IsOpen && !headerReceived && sp.BytesToRead >= 6)
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    if (bufForReceiveData[0] != 0x53)
                                        break;
                                    sp.Read(bufForReceiveData, 1, 1);
                                    if (bufForReceiveData[1] == 0x59)
                                    {
                                        sp.Read(bufForReceiveData, 2, 4);
                                        packetPageLen = bufForReceiveData[5];
                                        headerReceived = true;
                                    }
                                }
                                else
                                {
                                    if (sp.IsOpen && sp.BytesToRead == 0)
                                        break;
                                    if (!(sp.IsOpen && headerReceived))
                                        break;
                                }
                                // With single_comport false, only the branch below runs. With it
                                // set, a first complete frame would be read over index 0 and
                                // discarded, and the next frame validated.
                                if (single_comport == true && times == 1)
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
                                        sp.Read(bufForReceiveData, 6, packetPageLen);
                                        // The payload's last byte, at index 5 + length, is the
                                        // checksum, and bytes 2 up to it must XOR to the same
                                        // value. A mismatch neither fails nor advances the step;
                                        // the step ends by timeout unless a later read passes.
                                        pkt_count = (5 + packetPageLen);//8-1
                                        chkIdx = (5 + packetPageLen);   //校验位
                                        if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                        {
                                            // Byte 7, the second payload byte, equal to 0x41
                                            // accepts the password. Any other value with a good
                                            // checksum fails the step at once.
                                            if (bufForReceiveData[7] == 0x41)//带密码调频
                                            {
                                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                                {
                                                    return true;
                                                }
                                                else//键入带密码调频的密码和数据
                                                {
                                                    // A new password is sent only in write mode and only
                                                    // when FormMain.WriteNewPwdFlg is set; otherwise
                                                    // acceptance of the old password is enough.
                                                    if (FormMain.WriteNewPwdFlg)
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
                            }
                        case STATE.STATE_PWD3:
                            {
                                headerReceived = false;
                                times = 1;
                                // Rebuilt from the bare prefix, so the new-password frame does not
                                // carry the bytes appended in STATE_PWD1. The sub-command byte
                                // here is 0x88 instead of 0x09.
                                customerPwd_cmd = new List<byte>() { 0x53, 0x59, 0x00, 0x00, 0x69 };
                                customerPwd_cmd.Add((byte)(System.Text.Encoding.ASCII.GetBytes(FormMain.NewPassword).Length + 2));
                                customerPwd_cmd.Add(0x88);
                                customerPwd_cmd.AddRange(System.Text.Encoding.ASCII.GetBytes(FormMain.NewPassword));
                                customerPwd_cmd.Add(0x00);
                                byte[] newPwd = customerPwd_cmd.ToArray();
                                Composition_Package(newPwd);
                                sp.Write(newPwd, 0, newPwd.Length);
                                state = STATE.STATE_PWD4;
                                timesForRetry = 3;
                                flagRetry = false;
                            }
                            break;
                        case STATE.STATE_PWD4:
                            {
                                if (sp.IsOpen && !headerReceived && sp.BytesToRead >= 6)
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    if (bufForReceiveData[0] != 0x53)
                                        break;
                                    sp.Read(bufForReceiveData, 1, 1);
                                    if (bufForReceiveData[1] == 0x59)
                                    {
                                        sp.Read(bufForReceiveData, 2, 4);
                                        packetPageLen = bufForReceiveData[5];
                                        headerReceived = true;
                                    }
                                }
                                else
                                {
                                    if (sp.IsOpen && sp.BytesToRead == 0)
                                        break;
                                    if (!(sp.IsOpen && headerReceived))
                                        break;
                                }
                                if (single_comport == true && times == 1)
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
                                        sp.Read(bufForReceiveData, 6, packetPageLen);
                                        pkt_count = (5 + packetPageLen);//8-1
                                        chkIdx = (5 + packetPageLen);   //校验位
                                        if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                        {
                                            // Same framing and checksum rule as STATE_PWD2.
                                            // Acceptance of the new password ends the step,
                                            // because no further state follows.
                                            if (bufForReceiveData[7] == 0x41)//带密码调频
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
            }
            return false;
        }
        /// <summary>
        /// 模式检查，以及调频固件版本检查
        /// </summary>
        public bool checkModelInfo()
        {
            // Two framed exchanges. The model text decides FormMain.Platform, or is checked
            // against it, and then the version text is stored in FormMain.Version.
            state = STATE.STATE_MODEL1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_MODEL1:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            // Composition_Package rewrites the last byte of the shared command
                            // array in place. These bytes never change, so the result is the same
                            // on every call.
                            Composition_Package(read_Model_cmd);
                            sp.Write(read_Model_cmd, 0, read_Model_cmd.Length);
                            state = STATE.STATE_MODEL2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_MODEL2:
                            {
                                if (sp.IsOpen && !headerReceived && sp.BytesToRead >= 6)
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    if (bufForReceiveData[0] != 0x53)
                                        break;
                                    sp.Read(bufForReceiveData, 1, 1);
                                    if (bufForReceiveData[1] == 0x59)
                                    {
                                        sp.Read(bufForReceiveData, 2, 4);
                                        packetPageLen = bufForReceiveData[5];
                                        headerReceived = true;
                                    }
                                }
                                else
                                {
                                    if (sp.IsOpen && sp.BytesToRead == 0)
                                        break;
                                    if (!(sp.IsOpen && headerReceived))
                                        break;
                                }
                                if (single_comport == true && times == 1)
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
                                        sp.Read(bufForReceiveData, 6, packetPageLen);
                                        pkt_count = (5 + packetPageLen);//8-1
                                        chkIdx = (5 + packetPageLen);   //校验位
                                        if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                        {
                                            if (opDir == WRIFREQ_DIR.DIR_READ)
                                            {
                                                // The model text is the payload minus its last two
                                                // bytes: with packetPageLen 5, payload bytes 6–8 are
                                                // compared. In read mode ZZD, BND and SL set
                                                // Platform to 1, 0 and 2; any other text leaves
                                                // Platform as it was.
                                                if ("ZZD" == System.Text.Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                                {
                                                    FormMain.Platform = 1;
                                                }
                                                else if ("BND" == System.Text.Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                                {
                                                    FormMain.Platform = 0;
                                                }
                                                else if ("SL" == System.Text.Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                                {
                                                    FormMain.Platform = 2;
                                                }
                                            }
                                            else
                                            if ("ZZD" == System.Text.Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                            {
                                                if (FormMain.Platform != 1)
                                                {
                                                    return false;
                                                }
                                            }
                                            else if ("BND" == System.Text.Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                            {
                                                if (FormMain.Platform != 0)
                                                {
                                                    return false;
                                                }
                                            }
                                            else if ("SL" == System.Text.Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 2))
                                            {
                                                if (FormMain.Platform != 2)
                                                {
                                                    return false;
                                                }
                                            }
                                            // Reached after a good checksum whenever no mismatch
                                            // returned false.
                                            state = STATE.STATE_MODEL3;
                                        }
                                    }
                                }
                                break;
                            }
                        case STATE.STATE_MODEL3:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            Composition_Package(read_Version_cmd);
                            sp.Write(read_Version_cmd, 0, read_Version_cmd.Length);
                            state = STATE.STATE_MODEL4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_MODEL4:
                            {
                                // Same two-stage framing as STATE_MODEL2. A good checksum is the
                                // only condition for success.
                                if (sp.IsOpen && !headerReceived && sp.BytesToRead >= 6)
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    if (bufForReceiveData[0] != 0x53)
                                        break;
                                    sp.Read(bufForReceiveData, 1, 1);
                                    if (bufForReceiveData[1] == 0x59)
                                    {
                                        sp.Read(bufForReceiveData, 2, 4);
                                        packetPageLen = bufForReceiveData[5];
                                        headerReceived = true;
                                    }
                                }
                                else
                                {
                                    if (sp.IsOpen && sp.BytesToRead == 0)
                                        break;
                                    if (!(sp.IsOpen && headerReceived))
                                        break;
                                }
                                if (single_comport == true && times == 1)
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
                                        sp.Read(bufForReceiveData, 6, packetPageLen);
                                        pkt_count = (5 + packetPageLen);//8-1
                                        chkIdx = (5 + packetPageLen);   //校验位
                                        if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                        {
                                            // The version is the payload minus only its checksum
                                            // byte. With packetPageLen 6, the five bytes at 6–10
                                            // are stored.
                                            FormMain.Version = System.Text.Encoding.ASCII.GetString(bufForReceiveData, 6, packetPageLen - 1);
                                            return true;
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 本次读写正常，通知调频器
        /// </summary>
        private bool end()
        {
            // Raised again because a timed-out earlier step may have cleared it; this lets the
            // finish command go out even then.
            flagTransmitting = true;
            state = STATE.STATE_END1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_END1:
                            Thread.Sleep(10);
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(finish_cmd, 0, finish_cmd.Length);
                            state = STATE.STATE_END2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_END2:
                            // A fixed 700 ms wait is used instead of reading a reply, so the
                            // method returns true whatever the device does.
                            Thread.Sleep(700);
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 本次写入完成，通知调频器复位
        /// </summary>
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
                            Thread.Sleep(10);
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(rst_cmd, 0, rst_cmd.Length);
                            state = STATE.STATE_END2;
                            timesForRetry = 3;
                            flagRetry = false;
                            // The port is closed right after the reset command is written.
                            // Anything after rst must reopen sp before using it.
                            sp.Close();
                            break;
                        case STATE.STATE_END2:
                            Thread.Sleep(700);
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 读取调频信息
        /// </summary>
        private bool readInfo()
        {
            // Reads the device in 16-byte blocks: 64, 80, 96 and 112, then a jump to 224 and on to
            // 896, 47 blocks in all. Each block fills bufDataApplication at the indexes equal to
            // its addresses.
            state = STATE.STATE_READ3;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_READ3:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            Composition_Package(read_cmd);
                            sp.Write(read_cmd, 0, read_cmd.Length);
                            state = STATE.STATE_READ4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READ4:
                            {
                                // 40 ms pause between polls while waiting for a block reply, so
                                // the loop does not spin on an empty buffer.
                                Thread.Sleep(40);
                                if (sp.IsOpen && !headerReceived && sp.BytesToRead >= 6)
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    if (bufForReceiveData[0] != 0x53)
                                        break;
                                    sp.Read(bufForReceiveData, 1, 1);
                                    if (bufForReceiveData[1] == 0x59)
                                    {
                                        sp.Read(bufForReceiveData, 2, 4);
                                        packetPageLen = bufForReceiveData[5];
                                        headerReceived = true;
                                    }
                                }
                                else
                                {
                                    if (sp.IsOpen && sp.BytesToRead == 0)
                                        break;
                                    if (!(sp.IsOpen && headerReceived))
                                        break;
                                }
                                if (single_comport == true && times == 1)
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
                                        sp.Read(bufForReceiveData, 6, packetPageLen);
                                        pkt_count = (5 + packetPageLen);//8-1
                                        chkIdx = (5 + packetPageLen);   //校验位
                                        if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                        {
                                            // Copies payload bytes 6–21 of the reply: dataIdx
                                            // skips the header and data_count is the block size.
                                            for (int i = 0; i < data_count; i++)
                                            {
                                                bufDataApplication[bufDataIdx++] = bufForReceiveData[i + dataIdx];
                                            }
                                            // The block at 896 is read and then ends the loop, so
                                            // bufDataIdx finishes at 912, the length of the
                                            // buffer.
                                            if (eepAddr < 896)
                                            {
                                                eepAddr += 16;
                                                // Addresses 128–223 are not read: after 112 the next
                                                // read is 224, and bufDataIdx jumps with it so that
                                                // buffer index and address stay equal.
                                                if (eepAddr == 128)
                                                {
                                                    eepAddr = VFOCHANNELOFFSET;
                                                    bufDataIdx = VFOCHANNELOFFSET;
                                                }
                                                // Address low byte first: 224 becomes 0xE0, 0x00,
                                                // and 256 becomes 0x00, 0x01.
                                                read_cmd[2] = (byte)(eepAddr);
                                                read_cmd[3] = (byte)(eepAddr >> 8);
                                                progress++;
                                                state = STATE.STATE_READ3;
                                            }
                                            else
                                            {
                                                return true;
                                            }
                                            // Each accepted block refreshes the retry budget, so a
                                            // slow but steady transfer is not cut off by the
                                            // timer.
                                            timesForRetry = 3;
                                            flagRetry = false;
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
                else
                {
                    // Reached while the timer handler holds flagRetry. Clearing it here lets the
                    // loop go on with its next pass.
                    flagRetry = false;
                }
            }
            return false;
        }

        /// <summary>
        /// 设置调频信息
        /// </summary>
        private bool writeInfo()
        {
            // Sends 8-byte blocks from bufDataApplication at eepAddr and waits for a framed reply
            // with a valid checksum before moving on. Only the checksum of the reply is examined,
            // not its content.
            state = STATE.STATE_WRITE3;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_WRITE3:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            // bufDataIdx advances at send time, so after the block at 72 is sent
                            // it points at 80 until a jump resets it.
                            System.Array.Copy(bufDataApplication, bufDataIdx, write_cmd, 6, 8);
                            bufDataIdx += 8;
                            Composition_Package(write_cmd);
                            sp.Write(write_cmd, 0, write_cmd.Length);
                            state = STATE.STATE_WRITE4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITE4:
                            {
                                Thread.Sleep(40);
                                if (sp.IsOpen && !headerReceived && sp.BytesToRead >= 6)
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    if (bufForReceiveData[0] != 0x53)
                                        break;
                                    sp.Read(bufForReceiveData, 1, 1);
                                    if (bufForReceiveData[1] == 0x59)
                                    {
                                        sp.Read(bufForReceiveData, 2, 4);
                                        packetPageLen = bufForReceiveData[5];
                                        headerReceived = true;
                                    }
                                }
                                else
                                {
                                    if (sp.IsOpen && sp.BytesToRead == 0)
                                        break;
                                    if (!(sp.IsOpen && headerReceived))
                                        break;
                                }
                                if (single_comport == true && times == 1)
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
                                        sp.Read(bufForReceiveData, 6, packetPageLen);
                                        pkt_count = (5 + packetPageLen);//8-1
                                        chkIdx = (5 + packetPageLen);   //校验位
                                        if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                        {
                                            // The block at eepEndAddr is itself sent. With NET,
                                            // start and end are both 64, so exactly one block goes
                                            // out and the first good reply returns true.
                                            if (eepAddr < eepEndAddr)
                                            {
                                                eepAddr += 8;
                                                if (FormMain.WriteType == WRITETYPE.WRITETYPE_ANA)
                                                {
                                                    // For ANA the radio-basic and radio-function blocks
                                                    // (80–127) are skipped: after 72 the next block sent
                                                    // is 224.
                                                    if (eepAddr == RADIOBASICSETOFFSET)
                                                    {
                                                        eepAddr = VFOCHANNELOFFSET;
                                                        bufDataIdx = VFOCHANNELOFFSET;
                                                    }
                                                }
                                                // Addresses 128–223 are skipped for every type. For
                                                // ALL, the block after 120 is 224.
                                                if (eepAddr == 128)
                                                {
                                                    eepAddr = VFOCHANNELOFFSET;
                                                    bufDataIdx = VFOCHANNELOFFSET;
                                                }
                                                write_cmd[2] = (byte)(eepAddr);
                                                write_cmd[3] = (byte)(eepAddr >> 8);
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
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }
        #endregion


        #region 加密

        /// <summary>
        /// 写入密码
        /// </summary>
        private bool wirteCode()
        {
            // Text-command exchange. First the probe; then either the open command with
            // FormMain.writeCode, when FormMain.loginFlg is set, or the close command. For
            // Platform 1 or 2 a successful open is followed by sending FormMain.writePWD. Each
            // reply is judged after a 500 ms pause by whether its first four characters are XYOK.
            state = STATE.STATE_WRITECODE1;
            // Rebuilt from the current FormMain values on each call. The open command here carries
            // writeCode as it is, without the NUL padding to 19 characters that the field
            // initializer applies.
            writeOpen_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XYACCOUNT=1," + FormMain.writeCode + "\r\n");
            writeColse_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XYACCOUNT=0,21345\r\n");
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_WRITECODE1:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(searchCom_cmd, 0, searchCom_cmd.Length);
                            state = STATE.STATE_WRITECODE2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITECODE2:
                            {
                                Thread.Sleep(500);
                                // At least four bytes must be buffered before the reply is read.
                                // The whole buffered reply is then consumed, and only its first
                                // four characters are compared.
                                if (sp.BytesToRead >= 4)
                                {
                                    sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                    if (System.Text.Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
                                    {
                                        if (FormMain.loginFlg)
                                            state = STATE.STATE_WRITECODE3;
                                        else//加密关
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
                            }
                        case STATE.STATE_WRITECODE3:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(writeOpen_cmd, 0, writeOpen_cmd.Length);
                            state = STATE.STATE_WRITECODE4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITECODE4:
                            {
                                Thread.Sleep(500);
                                if (sp.BytesToRead >= 4)
                                {
                                    sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                    if (System.Text.Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
                                    {
                                        // Platform 0 stops here with success, while 1 and 2 go on
                                        // to send writePWD. Any other value stays in this state
                                        // and keeps polling until the timer ends the step with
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
                            }
                        case STATE.STATE_WRITECODE5:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(writeColse_cmd, 0, writeColse_cmd.Length);
                            state = STATE.STATE_WRITECODE6;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITECODE6:
                            {
                                Thread.Sleep(500);
                                if (sp.BytesToRead >= 4)
                                {
                                    sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                    if (System.Text.Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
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
                        case STATE.STATE_WRITECODE11:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            // The command carries FormMain.writePWD, which readCode fills from the
                            // device's reply to AT+XYACCOUNT=4.
                            writeOpen_cmd = System.Text.Encoding.ASCII.GetBytes("AT+XYACCOUNT=4," + FormMain.writePWD + "\r\n");
                            sp.Write(writeOpen_cmd, 0, writeOpen_cmd.Length);
                            state = STATE.STATE_WRITECODE12;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITECODE12:
                            {
                                Thread.Sleep(500);
                                if ((sp.BytesToRead >= 4))
                                {
                                    sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                    if (System.Text.Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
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
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }
        /// <summary>
        /// 读取密码
        /// </summary>
        private bool readCode()
        {
            // Probe, then query the account code, then query the value returned by AT+XYACCOUNT=4.
            // The results go to FormMain.loginFlg, FormMain.writeCode and FormMain.writePWD, which
            // wirteCode later sends back.
            state = STATE.STATE_READCODE1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_READCODE1:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(searchCom_cmd, 0, searchCom_cmd.Length);
                            state = STATE.STATE_READCODE2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READCODE2:
                            {
                                Thread.Sleep(500);
                                if (sp.BytesToRead >= 4)
                                {
                                    sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                    if (System.Text.Encoding.ASCII.GetString(bufForReceiveData, 0, 4) == "XYOK")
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
                            }
                        case STATE.STATE_READCODE3:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(readCode_cmd, 0, readCode_cmd.Length);
                            state = STATE.STATE_READCODE4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READCODE4:
                            {
                                // After 100 ms the reply must already be longer than 19 bytes.
                                // Otherwise the step fails at once, without waiting for the timer.
                                Thread.Sleep(100);
                                if (sp.BytesToRead > 19)
                                {
                                    int buflenLocal = sp.BytesToRead;
                                    int i = 0;
                                    sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                    // For Platform 0 and 2, a first byte of 0x30 clears loginFlg
                                    // and any other first byte sets it. For every other platform
                                    // value, loginFlg is set.
                                    if (FormMain.Platform == 0 || FormMain.Platform == 2)
                                    {
                                        if (bufForReceiveData[0] == 0x30)
                                        {
                                            FormMain.loginFlg = false;
                                        }
                                        else
                                        {
                                            FormMain.loginFlg = true;
                                        }
                                    }
                                    else
                                        FormMain.loginFlg = true;
                                    // The code is the run of printable ASCII characters (32–126)
                                    // that starts at byte 1. For bytes 0x31, 'A', 'B', 'C', 0x0D
                                    // the scan stops at index 4 and writeCode becomes "ABC".
                                    for (i = 1; i < buflenLocal; i++)
                                    {
                                        if (bufForReceiveData[i] < 32 || bufForReceiveData[i] > 126)
                                            break;
                                    }
                                    FormMain.writeCode = System.Text.Encoding.ASCII.GetString(bufForReceiveData, 1, i - 1);
                                    state = STATE.STATE_READCODE5;
                                    timesForRetry = 3;
                                    flagRetry = false;
                                }
                                else
                                {
                                    return false;
                                }
                                break;
                            }
                        case STATE.STATE_READCODE5:
                            headerReceived = false;
                            times = 1;//用于某些只返回数据有效帧的情况
                            sp.Write(readPWD4_cmd, 0, readPWD4_cmd.Length);
                            state = STATE.STATE_READCODE6;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READCODE6:
                            {
                                Thread.Sleep(100);
                                // Fails at once if nothing has arrived after 100 ms.
                                if (sp.BytesToRead > 0)
                                {
                                    int buflenLocal = sp.BytesToRead;
                                    int i = 0;
                                    sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                    // writePWD is the text before the first CR followed by LF. If
                                    // none is found, i ends at the reply length and the whole
                                    // reply is taken.
                                    for (i = 0; i < buflenLocal; i++)
                                    {
                                        if (bufForReceiveData[i] == 0x0D)
                                        {
                                            if (bufForReceiveData[i + 1] == 0x0A)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    FormMain.writePWD = System.Text.Encoding.ASCII.GetString(bufForReceiveData, 0, i);
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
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
        #endregion



        #region 数据发送打包函数
        /// <summary>
        /// 数据组包函数
        /// </summary>
        private void Composition_Package(byte[] data)
        {
            // XORs bytes 2 through len-2 and writes the result into the last byte in place, so
            // every caller must reserve that slot. The reply parsers check incoming frames by the
            // same rule.
            int len = data.Length;
            byte crc = 0;
            //计算校验值
            for (int i = 2; i < len - 1; i++)
            {
                crc = (byte)(crc ^ data[i]);
            }
            //校验值放置到最后检验位
            data[len - 1] = crc;
        }

        private void CloseComPort()
        {
            if (sp.IsOpen)
            {
                sp.Close();
            }
        }

        /// <summary>
        /// Applies 9600 baud, 8 data bits, no parity, one stop bit, 1024-byte buffers and DTR/RTS
        /// to the named port, then opens it. On any failure, SearchPorts moves FormMain.portName to
        /// the next port and the method calls itself again. It ends true on the first port that
        /// opens, or false once the search comes back round to the start.
        /// </summary>
        private bool ConfigComPort(string pName)
        {
            try
            {
                sp.PortName = pName;
                sp.BaudRate = 9600;
                sp.DataBits = 8;
                sp.Parity = System.IO.Ports.Parity.None;
                sp.StopBits = System.IO.Ports.StopBits.One;
                sp.WriteBufferSize = 1024;
                sp.ReadBufferSize = 1024;
                sp.DtrEnable = true;
                sp.RtsEnable = true;
                sp.Open();
                return true;
            }
            catch
            {
                if (SearchPorts())
                {
                    // Retries with the name that SearchPorts has just put in FormMain.portName.
                    // The recursion stops when SearchPorts returns false.
                    if (ConfigComPort(FormMain.portName))
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }
        #endregion
        /// <summary>
        /// Retry countdown: each tick decrements timesForRetry, and the tick that takes it to 0
        /// clears flagTransmitting, which ends the running step loop. Later ticks drive the count
        /// negative with no further effect until the next send resets it to 3.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!flagRetry)
            {
                // Raised while the handler runs, so the step loops skip their switch in the
                // meantime.
                flagRetry = true;
                if (--timesForRetry == 0)
                {
                    if (state == STATE.STATE_HANDSHAKE2)
                    {
                        flagTransmitting = false;
                    }
                    else
                    {
                        flagTransmitting = false;//错误帧超过次数
                    }
                    // Cleared so that a later step or transfer, which raises flagTransmitting
                    // again, is not held by it.
                    flagRetry = false;
                }
                else
                {
                    if (state == STATE.STATE_HANDSHAKE2)
                    {
                        state = STATE.STATE_HANDSHAKE1;//上次状态未收到，重发
                    }

                    flagRetry = false;
                }
            }
        }
        /// <summary>
        /// Advances FormMain.portName through Ports: first from the current index to the end, then
        /// from 0 up to just below the starting index. With ports A, B and C and a start at B,
        /// successive calls give C, then A, then false.
        /// </summary>
        private bool SearchPorts()
        {
            #region
            if (Traversal_flg == false)
            {
                // First pass. Running off the end wraps to index 0 and sets Traversal_flg, so
                // later calls stop before the start index.
                if (++CurrentPortIdx < Ports.Length)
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
                else
                {
                    return false;
                }
            }
            return true;
            #endregion
        }
        #region 数据解析及组包函数
        /// <summary>
        /// 将调频上传的原始数据解析并存到应用层数据结构中
        /// </summary>
        private void RecdataForAppdata()
        {
            #region 读取对讲基础
            // Decodes by fixed address. Bit 0 of address 64 is ToneQuality and bit 1 is
            // VolumnAuto; the other fields are whole bytes.
            bufForData.intercomBasicInfo.ToneQuality = (byte)(bufDataApplication[INTERCOMBASICOFFSET] & 0x01);
            bufForData.intercomBasicInfo.VolumnAuto = (byte)((bufDataApplication[INTERCOMBASICOFFSET] & 0x02) >> 1);
            bufForData.intercomBasicInfo.SingleCallTimeOut = bufDataApplication[INTERCOMBASICOFFSET + 1];
            bufForData.intercomBasicInfo.TxVolume = bufDataApplication[INTERCOMBASICOFFSET + 2];
            bufForData.intercomBasicInfo.RxVolume = bufDataApplication[INTERCOMBASICOFFSET + 3];
            bufForData.intercomBasicInfo.NetworkSet = bufDataApplication[INTERCOMBASICOFFSET + 4];
            bufForData.intercomBasicInfo.SwitchPlatform = bufDataApplication[INTERCOMBASICOFFSET + 5];
            #endregion

            #region 读取模拟基础
            bufForData.anaBasicInfo.Scan = bufDataApplication[ANABASICOFFSET];
            bufForData.anaBasicInfo.ChannelMode = bufDataApplication[ANABASICOFFSET + 1];
            bufForData.anaBasicInfo.SingleToneFrequency = bufDataApplication[ANABASICOFFSET + 2];
            bufForData.anaBasicInfo.DoubleToneTime = bufDataApplication[ANABASICOFFSET + 3];
            // Address 76 (offset 4) is not decoded.
            bufForData.anaBasicInfo.TxTimeOut = bufDataApplication[ANABASICOFFSET + 5];
            // Stored 1-based on the device and 0-based here: a stored 1 becomes 0, and a stored 0
            // wraps to 255 through the byte cast.
            bufForData.anaBasicInfo.StartUpChNum = (byte)(bufDataApplication[ANABASICOFFSET + 6] - 1);
            #endregion

            #region 读取电台基本设置
            bufForData.radioBasicSetInfo.BackLightTime = bufDataApplication[RADIOBASICSETOFFSET];
            bufForData.radioBasicSetInfo.KeyTone = bufDataApplication[RADIOBASICSETOFFSET + 1];
            bufForData.radioBasicSetInfo.AutoKeyLock = bufDataApplication[RADIOBASICSETOFFSET + 2];
            bufForData.radioBasicSetInfo.ResetData = bufDataApplication[RADIOBASICSETOFFSET + 3];
            bufForData.radioBasicSetInfo.BackgroundTheme = bufDataApplication[RADIOBASICSETOFFSET + 4];
            bufForData.radioBasicSetInfo.StartUpVoice = bufDataApplication[RADIOBASICSETOFFSET + 5];
            bufForData.radioBasicSetInfo.MenuVoice = bufDataApplication[RADIOBASICSETOFFSET + 6];
            bufForData.radioBasicSetInfo.LanguageMenu = bufDataApplication[RADIOBASICSETOFFSET + 7];
            #endregion

            #region 读取电台功能设置
            bufForData.radioFuncSetInfo.IntercomSwitch = bufDataApplication[RADIOFUNCOFFSET];
            bufForData.radioFuncSetInfo.AnaSwitch = bufDataApplication[RADIOFUNCOFFSET + 1];
            bufForData.radioFuncSetInfo.RxPriority = bufDataApplication[RADIOFUNCOFFSET + 2];
            bufForData.radioFuncSetInfo.Transfer = bufDataApplication[RADIOFUNCOFFSET + 3];
            bufForData.radioFuncSetInfo.Polling = bufDataApplication[RADIOFUNCOFFSET + 4];
            bufForData.radioFuncSetInfo.GpsSwitch = bufDataApplication[RADIOFUNCOFFSET + 5];
            // Addresses 94 and 95 (offsets 6 and 7) are not decoded.
            bufForData.radioFuncSetInfo.SaveBattery = bufDataApplication[RADIOFUNCOFFSET + 8];
            bufForData.radioFuncSetInfo.BackLightLv = bufDataApplication[RADIOFUNCOFFSET + 9];
            bufForData.radioFuncSetInfo.MainChSelect = bufDataApplication[RADIOFUNCOFFSET + 10];
            bufForData.radioFuncSetInfo.SimSwitch = bufDataApplication[RADIOFUNCOFFSET + 11];
            bufForData.radioFuncSetInfo.PowerOnDefaultPlatform = bufDataApplication[RADIOFUNCOFFSET + 12];
            bufForData.radioFuncSetInfo.NowPlatform = bufDataApplication[RADIOFUNCOFFSET + 13];
            bufForData.radioFuncSetInfo.TimeZone = bufDataApplication[RADIOFUNCOFFSET + 14];
            bufForData.radioFuncSetInfo.PTTTone = bufDataApplication[RADIOFUNCOFFSET + 15];
            #endregion

            #region 读取VFO
            // The name is 16 bytes of UTF-16, so at most 8 characters, cut at the first NUL
            // character.
            bufForData.vfoChannelInfo.ChName = Bytes2String(bufDataApplication, VFOCHANNELOFFSET, 16);
            bufForData.vfoChannelInfo.RxFreq = caculateFreq(bufDataApplication, 240);
            bufForData.vfoChannelInfo.TxFreq = caculateFreq(bufDataApplication, 244);
            // The VFO offset is a 2-byte count decoded by caculateShiftFreq. Channel offsets below
            // use the 4-byte caculateFreq instead.
            bufForData.vfoChannelInfo.FreqErrFrequency = caculateShiftFreq(bufDataApplication, 248);
            byte[] byte252 = new byte[] { bufDataApplication[252], bufDataApplication[253] };
            byte[] byte254 = new byte[] { bufDataApplication[254], bufDataApplication[255] };
            // Bit 7 of each tone's second byte selects CDCSS decoding. An unset pair (0xFF, 0xFF)
            // has that bit set and decodes to 关闭.
            if (getTypeOfSubaudio(byte252[1]) == SUBAUDIO_TYPE.CTCSS)
            {

                bufForData.vfoChannelInfo.RxCtsDcs = caculateCTCSS(byte252);
            }
            else
            {

                bufForData.vfoChannelInfo.RxCtsDcs = caculateCDCSS(byte252);
            }
            if (getTypeOfSubaudio(byte254[1]) == SUBAUDIO_TYPE.CTCSS)
            {

                bufForData.vfoChannelInfo.TxCtsDcs = caculateCTCSS(byte254);
            }
            else
            {

                bufForData.vfoChannelInfo.TxCtsDcs = caculateCDCSS(byte254);
            }
            bufForData.vfoChannelInfo.TxDoubleToneStart = bufDataApplication[256];
            bufForData.vfoChannelInfo.TxDoubleToneEnd = bufDataApplication[257];
            bufForData.vfoChannelInfo.PowerMode = bufDataApplication[258];
            bufForData.vfoChannelInfo.DirectionOfFreqErr = bufDataApplication[259];
            bufForData.vfoChannelInfo.FrequencyStep = bufDataApplication[260];
            bufForData.vfoChannelInfo.Sq = bufDataApplication[261];
            bufForData.vfoChannelInfo.BandWide = bufDataApplication[262];
            #endregion

            #region 读取选择列表
            int list1 = 0;
            int list0 = 0;
            // Two little-endian 32-bit masks: list1 from addresses 264–267 and list0 from 268–271.
            // AppdataToRecdataBuf sets a bit for each channel that has a receive frequency.
            list1 |= bufDataApplication[CHANNELLISTOFFSET];
            list1 |= bufDataApplication[CHANNELLISTOFFSET + 1] << 8;
            list1 |= bufDataApplication[CHANNELLISTOFFSET + 2] << 16;
            list1 |= bufDataApplication[CHANNELLISTOFFSET + 3] << 24;
            list0 |= bufDataApplication[CHANNELLISTOFFSET + 4];
            list0 |= bufDataApplication[CHANNELLISTOFFSET + 5] << 8;
            list0 |= bufDataApplication[CHANNELLISTOFFSET + 6] << 16;
            list0 |= bufDataApplication[CHANNELLISTOFFSET + 7] << 24;
            #endregion

            #region 读取CH
            string path;
            // Slots whose bit is clear are skipped and keep the values bufForData already had.
            // Record i starts at 272 + 40 × i, so slot 2 starts at 352 and its receive frequency
            // at 368.
            for (int i = 0; i < bufForData.channelInfo.Length; i++)
            {
                if (i > 32)
                {
                    if (((list0 >> (i - 32)) & 0x01) == 0)
                        continue;
                }
                else
                {
                    if (((list1 >> i) & 0x01) == 0)
                        continue;
                }
                bufForData.channelInfo[i].ChName = Bytes2String(bufDataApplication, CHANNELOFFSET + i * 40, 16);
                bufForData.channelInfo[i].RxFreq = caculateFreq(bufDataApplication, CHANNELOFFSET + i * 40 + 16);
                bufForData.channelInfo[i].TxFreq = caculateFreq(bufDataApplication, CHANNELOFFSET + i * 40 + 20);
                bufForData.channelInfo[i].FreqErrFrequency = caculateFreq(bufDataApplication, CHANNELOFFSET + i * 40 + 24);
                byte[] byte28 = new byte[] { bufDataApplication[CHANNELOFFSET + i * 40 + 28], bufDataApplication[CHANNELOFFSET + i * 40 + 29] };
                byte[] byte30 = new byte[] { bufDataApplication[CHANNELOFFSET + i * 40 + 30], bufDataApplication[CHANNELOFFSET + i * 40 + 31] };
                if (getTypeOfSubaudio(byte28[1]) == SUBAUDIO_TYPE.CTCSS)
                {
                    bufForData.channelInfo[i].RxCtsDcs = caculateCTCSS(byte28);
                }
                else
                {
                    bufForData.channelInfo[i].RxCtsDcs = caculateCDCSS(byte28);
                }
                if (getTypeOfSubaudio(byte30[1]) == SUBAUDIO_TYPE.CTCSS)
                {
                    bufForData.channelInfo[i].TxCtsDcs = caculateCTCSS(byte30);
                }
                else
                {
                    bufForData.channelInfo[i].TxCtsDcs = caculateCDCSS(byte30);
                }
                bufForData.channelInfo[i].TxDoubleToneStart = bufDataApplication[CHANNELOFFSET + i * 40 + 32];
                bufForData.channelInfo[i].TxDoubleToneEnd = bufDataApplication[CHANNELOFFSET + i * 40 + 33];
                bufForData.channelInfo[i].PowerMode = bufDataApplication[CHANNELOFFSET + i * 40 + 34];
                bufForData.channelInfo[i].DirectionOfFreqErr = bufDataApplication[CHANNELOFFSET + i * 40 + 35];
                bufForData.channelInfo[i].FrequencyStep = bufDataApplication[CHANNELOFFSET + i * 40 + 36];
                bufForData.channelInfo[i].Sq = bufDataApplication[CHANNELOFFSET + i * 40 + 37];
                bufForData.channelInfo[i].BandWide = bufDataApplication[CHANNELOFFSET + i * 40 + 38];
            }
            #endregion

            #region 写入VFO日志
            // The log folder and file are relative to the process working directory. Each read
            // that reaches this point appends one VFO block to Log/data_log.txt, and an exception
            // here comes back from DoIt as ILLEGAL_DATA.
            if (!Directory.Exists("Log"))
            {
                Directory.CreateDirectory("Log");
            }
            path = "Log/data_log.txt";
            Directory.CreateDirectory("Log");
            StringBuilder logEntry = new StringBuilder();
            logEntry.AppendLine($"=== VFO频道数据 [{DateTime.Now:yyyy-MM-dd HH:mm:ss}] ===");
            logEntry.AppendLine("频道名称: " + bufForData.vfoChannelInfo.ChName);
            logEntry.AppendLine("接收频率: " + bufForData.vfoChannelInfo.RxFreq);
            logEntry.AppendLine("发射频率: " + bufForData.vfoChannelInfo.TxFreq);
            logEntry.AppendLine("频率偏移: " + bufForData.vfoChannelInfo.FreqErrFrequency);
            logEntry.AppendLine("接收亚音频: " + bufForData.vfoChannelInfo.RxCtsDcs);
            logEntry.AppendLine("发射亚音频: " + bufForData.vfoChannelInfo.TxCtsDcs);
            logEntry.AppendLine($"发射双音开始: {bufForData.vfoChannelInfo.TxDoubleToneStart}");
            logEntry.AppendLine($"发射双音结束: {bufForData.vfoChannelInfo.TxDoubleToneEnd}");
            logEntry.AppendLine($"功率模式: {bufForData.vfoChannelInfo.PowerMode}");
            logEntry.AppendLine($"频率偏移方向: {bufForData.vfoChannelInfo.DirectionOfFreqErr}");
            logEntry.AppendLine($"频率步进: {bufForData.vfoChannelInfo.FrequencyStep}");
            logEntry.AppendLine($"静噪: {bufForData.vfoChannelInfo.Sq}");
            logEntry.AppendLine($"带宽: {bufForData.vfoChannelInfo.BandWide}");
            logEntry.AppendLine();
            File.AppendAllText(path, logEntry.ToString());
            #endregion
        }

        /// <summary>
        /// Packs appData into bufDataApplication at the addresses RecdataForAppdata reads from.
        /// Addresses it does not assign, such as 76, 94 and 95, are sent with whatever the buffer
        /// already holds.
        /// </summary>
        private void AppdataToRecdataBuf()
        {
            #region 将对讲基础数据打包
            // Cleared first because the two flag bits are ORed in afterwards.
            bufDataApplication[INTERCOMBASICOFFSET] = 0;
            bufDataApplication[INTERCOMBASICOFFSET] |= appData.intercomBasicInfo.ToneQuality;
            bufDataApplication[INTERCOMBASICOFFSET] |= (byte)(appData.intercomBasicInfo.VolumnAuto << 1);
            bufDataApplication[INTERCOMBASICOFFSET + 1] = appData.intercomBasicInfo.SingleCallTimeOut;
            bufDataApplication[INTERCOMBASICOFFSET + 2] = appData.intercomBasicInfo.TxVolume;
            bufDataApplication[INTERCOMBASICOFFSET + 3] = appData.intercomBasicInfo.RxVolume;
            // NetworkSet is always written as 0x01, whatever appData holds.
            bufDataApplication[INTERCOMBASICOFFSET + 4] = 0x01;
            bufDataApplication[INTERCOMBASICOFFSET + 5] = appData.intercomBasicInfo.SwitchPlatform;
            #endregion

            #region 将模拟基础数据打包
            bufDataApplication[ANABASICOFFSET] = appData.anaBasicInfo.Scan;
            bufDataApplication[ANABASICOFFSET + 1] = appData.anaBasicInfo.ChannelMode;
            bufDataApplication[ANABASICOFFSET + 2] = appData.anaBasicInfo.SingleToneFrequency;
            bufDataApplication[ANABASICOFFSET + 3] = appData.anaBasicInfo.DoubleToneTime;
            bufDataApplication[ANABASICOFFSET + 5] = appData.anaBasicInfo.TxTimeOut;
            // Converted back to the device's 1-based channel number: 0 becomes 1.
            bufDataApplication[ANABASICOFFSET + 6] = (byte)(appData.anaBasicInfo.StartUpChNum + 1);
            #endregion

            #region 将电台基础数据打包
            bufDataApplication[RADIOBASICSETOFFSET] = appData.radioBasicSetInfo.BackLightTime;
            bufDataApplication[RADIOBASICSETOFFSET + 1] = appData.radioBasicSetInfo.KeyTone;
            bufDataApplication[RADIOBASICSETOFFSET + 2] = appData.radioBasicSetInfo.AutoKeyLock;
            bufDataApplication[RADIOBASICSETOFFSET + 3] = appData.radioBasicSetInfo.ResetData;
            bufDataApplication[RADIOBASICSETOFFSET + 4] = appData.radioBasicSetInfo.BackgroundTheme;
            bufDataApplication[RADIOBASICSETOFFSET + 5] = appData.radioBasicSetInfo.StartUpVoice;
            bufDataApplication[RADIOBASICSETOFFSET + 6] = appData.radioBasicSetInfo.MenuVoice;
            bufDataApplication[RADIOBASICSETOFFSET + 7] = appData.radioBasicSetInfo.LanguageMenu;
            #endregion

            #region 将电台功能打包
            bufDataApplication[RADIOFUNCOFFSET] = appData.radioFuncSetInfo.IntercomSwitch;
            bufDataApplication[RADIOFUNCOFFSET + 1] = appData.radioFuncSetInfo.AnaSwitch;
            bufDataApplication[RADIOFUNCOFFSET + 2] = appData.radioFuncSetInfo.RxPriority;
            bufDataApplication[RADIOFUNCOFFSET + 3] = appData.radioFuncSetInfo.Transfer;
            bufDataApplication[RADIOFUNCOFFSET + 4] = appData.radioFuncSetInfo.Polling;
            bufDataApplication[RADIOFUNCOFFSET + 5] = appData.radioFuncSetInfo.GpsSwitch;
            bufDataApplication[RADIOFUNCOFFSET + 8] = appData.radioFuncSetInfo.SaveBattery;
            bufDataApplication[RADIOFUNCOFFSET + 9] = appData.radioFuncSetInfo.BackLightLv;
            bufDataApplication[RADIOFUNCOFFSET + 10] = appData.radioFuncSetInfo.MainChSelect;
            bufDataApplication[RADIOFUNCOFFSET + 11] = appData.radioFuncSetInfo.SimSwitch;
            bufDataApplication[RADIOFUNCOFFSET + 12] = appData.radioFuncSetInfo.PowerOnDefaultPlatform;
            bufDataApplication[RADIOFUNCOFFSET + 13] = appData.radioFuncSetInfo.NowPlatform;
            bufDataApplication[RADIOFUNCOFFSET + 14] = appData.radioFuncSetInfo.TimeZone;
            bufDataApplication[RADIOFUNCOFFSET + 15] = appData.radioFuncSetInfo.PTTTone;
            #endregion

            #region 将VFO信息打包
            byte[] tempChannelNameArray = new byte[16];
            // Names are encoded as UTF-16 into a zeroed 16-byte slot. A name longer than 16 bytes
            // in UTF-16 makes Array.Copy throw, which DoIt reports as ILLEGAL_DATA.
            System.Array.Copy(System.Text.Encoding.Unicode.GetBytes(appData.vfoChannelInfo.ChName), tempChannelNameArray,
                System.Text.Encoding.Unicode.GetBytes(appData.vfoChannelInfo.ChName).Length);
            System.Array.Copy(tempChannelNameArray, 0, bufDataApplication, VFOCHANNELOFFSET, tempChannelNameArray.Length);

            byte[] freq = caculateFreqForTx(appData.vfoChannelInfo.RxFreq);
            bufDataApplication[240] = freq[0];
            bufDataApplication[241] = freq[1];
            bufDataApplication[242] = freq[2];
            bufDataApplication[243] = freq[3];

            freq = caculateFreqForTx(appData.vfoChannelInfo.TxFreq);
            bufDataApplication[244] = freq[0];
            bufDataApplication[245] = freq[1];
            bufDataApplication[246] = freq[2];
            bufDataApplication[247] = freq[3];

            // The VFO offset round-trips through caculateShiftFreq. "5.000000" / 10000 gives
            // 0.0005, caculateFreqForTx scales that by 1000000 to 500, and bytes 248–249 become
            // 0xF4, 0x01, with 250–251 set to 0.
            double shiftFreq = double.Parse(appData.vfoChannelInfo.FreqErrFrequency) / 10000;
            freq = caculateFreqForTx(shiftFreq.ToString());
            bufDataApplication[248] = freq[0];
            bufDataApplication[249] = freq[1];
            bufDataApplication[250] = freq[2];
            bufDataApplication[251] = freq[3];

            // Tone text is packed by caculateSubAudio. An empty string throws there, because its
            // first character is read.
            byte[] sub = caculateSubAudio(appData.vfoChannelInfo.RxCtsDcs);
            bufDataApplication[252] = sub[0];
            bufDataApplication[253] = sub[1];

            sub = caculateSubAudio(appData.vfoChannelInfo.TxCtsDcs);
            bufDataApplication[254] = sub[0];
            bufDataApplication[255] = sub[1];

            bufDataApplication[256] = appData.vfoChannelInfo.TxDoubleToneStart;
            bufDataApplication[257] = appData.vfoChannelInfo.TxDoubleToneEnd;
            bufDataApplication[258] = appData.vfoChannelInfo.PowerMode;
            bufDataApplication[259] = appData.vfoChannelInfo.DirectionOfFreqErr;
            bufDataApplication[260] = appData.vfoChannelInfo.FrequencyStep;
            bufDataApplication[261] = appData.vfoChannelInfo.Sq;
            bufDataApplication[262] = appData.vfoChannelInfo.BandWide;
            #endregion

            #region 写入列表0/1
            int list1 = 0, list0 = 0;
            for (int i = 0; i < appData.channelInfo.Length; i++)
            {
                // A channel counts as present when its RxFreq is not empty. Indexes 0–31 set bits
                // in list1, and higher indexes set bits in list0.
                if (appData.channelInfo[i].RxFreq != "")
                {
                    if (i < 32)
                        list1 |= (0x01 << i);
                    else
                        list0 |= (0x01 << (i - 32));
                }
            }
            bufDataApplication[CHANNELLISTOFFSET] = (byte)(list1);
            bufDataApplication[CHANNELLISTOFFSET + 1] = (byte)(list1 >> 8);
            bufDataApplication[CHANNELLISTOFFSET + 2] = (byte)(list1 >> 16);
            bufDataApplication[CHANNELLISTOFFSET + 3] = (byte)(list1 >> 24);
            bufDataApplication[CHANNELLISTOFFSET + 4] = (byte)(list0);
            bufDataApplication[CHANNELLISTOFFSET + 5] = (byte)(list0 >> 8);
            bufDataApplication[CHANNELLISTOFFSET + 6] = (byte)(list0 >> 16);
            bufDataApplication[CHANNELLISTOFFSET + 7] = (byte)(list0 >> 24);


            #region 将CH信道打包
            // Every slot is packed, present or not. An empty RxFreq becomes 0xFF × 4 through
            // caculateFreqForTx's catch.
            for (int i = 0; i < appData.channelInfo.Length; i++)
            {
                tempChannelNameArray = new byte[16];
                System.Array.Copy(System.Text.Encoding.Unicode.GetBytes(appData.channelInfo[i].ChName), tempChannelNameArray,
                    System.Text.Encoding.Unicode.GetBytes(appData.channelInfo[i].ChName).Length);
                System.Array.Copy(tempChannelNameArray, 0, bufDataApplication, CHANNELOFFSET + i * 40, tempChannelNameArray.Length);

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

                // Channel offsets are packed as 4-byte values scaled like frequencies, which
                // matches caculateFreq on the read side.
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

                bufDataApplication[CHANNELOFFSET + i * 40 + 32] = appData.channelInfo[i].TxDoubleToneStart;
                bufDataApplication[CHANNELOFFSET + i * 40 + 33] = appData.channelInfo[i].TxDoubleToneEnd;
                bufDataApplication[CHANNELOFFSET + i * 40 + 34] = appData.channelInfo[i].PowerMode;
                bufDataApplication[CHANNELOFFSET + i * 40 + 35] = appData.channelInfo[i].DirectionOfFreqErr;
                bufDataApplication[CHANNELOFFSET + i * 40 + 36] = appData.channelInfo[i].FrequencyStep;
                bufDataApplication[CHANNELOFFSET + i * 40 + 37] = appData.channelInfo[i].Sq;
                bufDataApplication[CHANNELOFFSET + i * 40 + 38] = appData.channelInfo[i].BandWide;

            }
            #endregion
            #endregion

        }
        #endregion
        #region 数据处理函数
        /// <summary>
        /// 将频率字符串转换为4字节数据（单位Hz，低字节在前）
        /// </summary>
        private byte[] caculateFreqForTx(string freq)
        {
            byte[] ret = new byte[4];
            uint temp = 0;
            try
            {
                // The text is MHz and is converted to little-endian Hz, rounded to the nearest Hz.
                // "438.5" becomes 438500000, stored as A0 D0 22 1A. Text that does not parse
                // (including empty) becomes 0xFF x4, which caculateFreq reads back as an empty
                // slot.
                double temp2 = double.Parse(freq);
                temp = (uint)Math.Round(temp2 * 1000000);
                ret[3] = (byte)(temp >> 24);
                ret[2] = (byte)(temp >> 16);
                ret[1] = (byte)(temp >> 8);
                ret[0] = (byte)(temp);
            }
            catch
            {
                ret[3] = 0xff;
                ret[2] = 0xff;
                ret[1] = 0xff;
                ret[0] = 0xff;
            }
            return ret;
        }
        /// <summary>
        /// 亚音频打包数据解析
        /// </summary>
        private byte[] caculateSubAudio(string strDat)
        {
            byte[] ret = new byte[2];

            // The DCS form is exactly five characters: D, three digits, then N or I. Each digit
            // fills one nibble, so "D023N" gives dat 0x023 and the bytes 0x23, 0x80. Any fifth
            // character other than N sets 0xC0 in the high byte instead.
            if ('D' == strDat[0] && 5 == strDat.Length)
            {
                int a = int.Parse(strDat[1].ToString());
                int b = int.Parse(strDat[2].ToString());
                int c = int.Parse(strDat[3].ToString());
                int dat = ((((a << 8) | (b << 4)) | (c)));
                if ('N' == strDat[4])
                {
                    ret[0] = (byte)dat;
                    ret[1] = (byte)(((byte)(dat >> 8)) | 0x80);
                }
                else
                {
                    ret[0] = (byte)dat;
                    ret[1] = (byte)(((byte)(dat >> 8)) | 0xC0);
                }
            }
            else
            {
                // Any other text apart from the three off spellings is taken as a CTCSS tone with
                // one decimal digit. The character before the last is removed, so "88.5" becomes
                // 885 and is stored as 0x85, 0x08; "123.0" becomes 0x30, 0x12.
                if (strDat != "OFF" && strDat != "Off" && strDat != "关闭")//CTCSS
                {
                    int a1 = strDat.Length - 2;
                    strDat = strDat.Remove(a1, 1);
                    ushort n = ushort.Parse(strDat);
                    byte lowTwo1 = (byte)(n % 10);
                    byte lowTwo2 = (byte)((n % 100) / 10);
                    byte highTwo1 = (byte)((n % 1000) / 100);
                    byte highTwo2 = (byte)((n) / 1000);
                    ret[0] = (byte)((lowTwo2 << 4) | lowTwo1);
                    ret[1] = (byte)((highTwo2 << 4) | highTwo1);
                }
                else
                {
                    // Off is 0xFF, 0xFF, which caculateCTCSS and caculateCDCSS both read back as
                    // 关闭.
                    ret[0] = 0xff;
                    ret[1] = 0xff;
                }
            }
            return ret;
        }
        /// <summary>
        /// 将字节数据转化为文本数据，按UNICODE16编码解析
        /// </summary>
        private string Bytes2String(byte[] dat, int idx, int len)
        {
            // Decodes len bytes as little-endian UTF-16 and cuts the text at the first NUL
            // character: 'A', 0, 'B', 0, 0, 0 and so on gives "AB".
            byte[] buffer = new byte[len];
            int i = 0;
            for (i = 0; i < len; i++)
            {
                buffer[i] = dat[idx + i];
            }
            string temp = System.Text.Encoding.Unicode.GetString(buffer);
            for (i = 0; i < temp.Length; i++)
            {
                if (temp[i] == 0x00)
                    break;
            }
            temp = temp.Substring(0, i);
            return temp;
        }

        /// <summary>
        /// 将文本数据转化为字节数据
        /// </summary>
        private byte[] String2Bytes(string str)
        {
            byte[] ret;
            ret = System.Text.Encoding.ASCII.GetBytes(str);
            return ret;
        }

        /// <summary>
        /// 频规计算
        /// </summary>
        private string caculateFreq(byte[] data, int idx)
        {
            uint freq = 0;
            byte[] bytef = new byte[4];
            string info;
            for (int i = 0; i < 4; i++)
            {
                bytef[i] = data[idx + i];
            }

            // Only the first byte is tested. 0xFF there marks an unset slot and gives an empty
            // string, the same bytes that caculateFreqForTx writes for text it cannot parse.
            if (bytef[0] != 0xff)
            {
                // The four bytes are little-endian Hz, shown as MHz with six decimals, so 438500000
                // becomes "438.500000" and 5000000 "5.000000".
                freq = bytef[3];
                freq = (freq << 8) | bytef[2];
                freq = (freq << 8) | bytef[1];
                freq = (freq << 8) | bytef[0];
                try
                {
                    info = (freq / 1000000) + "." + (freq % 1000000).ToString("D6");
                }
                catch
                {
                    info = "";
                }

                return info;
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// Two-byte little-endian count, multiplied by 10000 and divided by 1000000, with six
        /// decimals. Bytes 0xF4, 0x01 give 500, then 500 × 10000 / 1000000 = 5, shown as
        /// "5.000000". 0xFF in the first byte gives an empty string.
        /// </summary>
        private string caculateShiftFreq(byte[] data, int idx)
        {
            uint freq = 0;
            byte[] bytef = new byte[2];
            string info;
            for (int i = 0; i < 2; i++)
            {
                bytef[i] = data[idx + i];
            }

            if (bytef[0] != 0xff)
            {
                freq = (freq << 8) | bytef[1];
                freq = (freq << 8) | bytef[0];
                try
                {
                    info = ((double)(freq) * 10000 / 1000000).ToString("F6");
                }
                catch
                {
                    info = "";
                }

                return info;
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// Bit 7 of the second tone byte marks DCS. caculateSubAudio sets it (0x80 or 0xC0) for
        /// D-codes, while a CTCSS thousands digit from 0 to 7 leaves it clear.
        /// </summary>
        private SUBAUDIO_TYPE getTypeOfSubaudio(byte dat)
        {
            if ((dat & (0x80)) == 0x80)
            {
                return SUBAUDIO_TYPE.CDCSS;
            }
            else
            {
                return SUBAUDIO_TYPE.CTCSS;
            }
        }
        /// <summary>
        /// Reads four decimal digits, one per nibble, high byte first, and puts a decimal point
        /// before the last digit: 0x85, 0x08 gives 885 and then "88.5"; 1230 gives "123.0". Either
        /// byte equal to 0xFF gives 关闭, and a value below 10 makes Insert throw, which the catch
        /// also turns into 关闭.
        /// </summary>
        private string caculateCTCSS(byte[] dat)
        {
            uint info = 0;
            try
            {
                if (dat[0] != 0xff && dat[1] != 0xff)
                {
                    info = (uint)(((dat[1] >> 4) & 0x0F) * 1000);
                    info += (uint)((dat[1] & 0x0F) * 100);
                    info += (uint)(((dat[0] >> 4) & 0x0F) * 10);
                    info += (uint)(dat[0] & 0x0F);
                    string retInfo;
                    if (info >= 1000)
                        retInfo = (info).ToString().Insert(3, ".");
                    else
                        retInfo = (info).ToString().Insert(2, ".");
                    return retInfo;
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


        /// <summary>
        /// Either byte equal to 0xFF means off. Otherwise the top two bits of the second byte both
        /// set mark an inverted code (I), and anything else gives N. The three digits come from the
        /// low nibble of the second byte and both nibbles of the first.
        /// </summary>
        private string caculateCDCSS(byte[] dat)
        {
            string ret;
            ushort total = 0;
            bool inverted = false;
            if (dat[1] != 0xff && dat[0] != 0xff)
            {
                if ((dat[1] & 0xC0) == 0xC0)
                    inverted = true;
                else
                    inverted = false;
                total = (ushort)((dat[1] & 0x0F) * 100);
                total += (ushort)(((dat[0] >> 4) & 0x0F) * 10);
                total += (ushort)(dat[0] & 0x0F);
                ret = total.ToString();
                String tem = inverted ? "I" : "N";
                // The code is padded to three digits. 0x23, 0x80 gives 23 and then "D023N", which
                // matches the five-character form caculateSubAudio accepts.
                if (ret.Length == 2)
                {
                    ret = "D0" + ret + tem;
                }
                else if (ret.Length == 1)
                {
                    ret = "D00" + ret + tem;
                }
                else
                {
                    ret = "D" + ret + tem;
                }
                return ret;
            }
            else
            {
                return "关闭";
            }
        }

        #endregion

    }
}
