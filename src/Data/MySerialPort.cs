/*
 * Serial port that can send one byte, wrapped in a one-element buffer.
 */
using System.IO.Ports;

namespace CPS_NoneDisplay.Data
{
    class MySerialPort : SerialPort
    {
        public void WriteByte(byte dat)
        {
            byte[] bWr = new byte[1];
            bWr[0] = dat;
            this.Write(bWr, 0, 1);
        }

    }
}
