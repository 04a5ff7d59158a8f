/*
 * Builds and checks command frames. loadData lays out a frame as: start byte 0xAA, a total-length
 * byte, the command, the direction, the payload, an additive checksum and end byte 0xBB. check
 * recomputes that checksum over a received frame and compares it with the stored one. The CMD_ and
 * DIR_ fields are the values passed to loadData as cmd and dir.
 */
using System;

namespace CPS_NoneDisplay.Data
{
    class ComProtocol
    {
        public static byte CMD_VERSION = 0x01;
        public static byte CMD_GO_WRITEMODE = 0x02;
        public static byte CMD_CH_INFO = 0x03;
        public static byte CMD_SYS_INFO = 0x04;
        public static byte CMD_DTMF_INFO = 0x05;
        public static byte CMD_INSERT_INFO= 0x06;

        public static byte DIR_READ = 0x01;
        public static byte DIR_WRITE = 0x00;
        public static byte[] loadData(byte cmd, byte dir, byte[] dataPayload, byte length)
        {
            // The buffer is 206 bytes whatever the length, so length must be at most 200 for the
            // checksum and end byte to fall inside it. Bytes past the end of the frame stay zero.
            byte[] data = new byte[206];
            Byte lrc = 0;

            data[0] = 0xAA;
            data[1] = (byte)(length + 6);
            data[2] = cmd;
            data[3] = dir;

            // The checksum starts from the total-length byte, not from the raw payload length, and
            // wraps modulo 256 as bytes are added.
            lrc = (byte)(length + 6 + cmd + dir);

            if (dataPayload != null)
            {
                for (int i = 0; i < (length); i++)
                {
                    data[i + 4] = dataPayload[i];
                    lrc += dataPayload[i];
                }
            }

            // The frame is length+6 bytes long, so the checksum sits at index length+4 and the end
            // byte at length+5. E.g. cmd 0x01, dir 0x01 and no payload give data[1]=6, checksum
            // 6+1+1=8 at data[4], and 0xBB at data[5].
            data[data[1] - 2] = lrc;
            data[data[1] - 1] = 0xBB;
            return data;
        }

        public static bool check(byte[] data)
        {
            Byte lrc = 0;
            // Only the checksum byte decides the result; the 0xAA and 0xBB marker bytes are not
            // examined. The sum wraps modulo 256 exactly as in loadData.
            lrc = (byte)(data[1] + data[2] + data[3]);
            if (data[1] > 6)
            {
                for (int i = 0; i < (data[1] - 6); i++)
                {
                    lrc += data[i + 4];
                }
            }
            if (lrc == data[data[1] - 2])
                return true;
            else
                return false;

        }

    }
}
