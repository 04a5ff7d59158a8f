// A stand-in for the radio, not the radio: it plays the radio on the far end of the serial line,
// on its standard input and output (socat joins them to a pseudo-terminal). It answers the
// commands the program sends from its own state: the memory at the radio's addresses and the
// account code, login flag and account password, kept in an image file (a new one is all 0xFF
// with no account), and the programming password, platform name and version given as options.
//   RadioStandIn.exe [--image FILE] [--password P] [--platform BND|ZZD|SL] [--version V]
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

class RadioStandIn
{
    const int MemorySize = 1024;

    static string imagePath = "radio.img";
    static string password = "";
    static string platform = "BND";
    static string version = "V1.00";
    static byte[] memory = new byte[MemorySize];
    static string loginFlag = "0";
    static string code = "";
    static string accountPassword = "";
    static Stream output;

    static void Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--image": imagePath = args[i + 1]; break;
                case "--password": password = args[i + 1]; break;
                case "--platform": platform = args[i + 1]; break;
                case "--version": version = args[i + 1]; break;
            }
        }
        Load();
        Stream input = Console.OpenStandardInput();
        output = Console.OpenStandardOutput();
        List<byte> received = new List<byte>();
        byte[] chunk = new byte[256];
        int count;
        while ((count = input.Read(chunk, 0, chunk.Length)) > 0)
        {
            for (int i = 0; i < count; i++) received.Add(chunk[i]);
            while (TakeCommand(received)) { }
        }
    }

    /// <summary>
    /// Answers the whole command at the front of received and removes it; false while the command
    /// is not complete yet. A frame starts 53 59 and its byte 5 counts what follows it; any other
    /// command is text ending in CR LF.
    /// </summary>
    static bool TakeCommand(List<byte> received)
    {
        if (received.Count >= 2 && received[0] == 0x53 && received[1] == 0x59)
        {
            if (received.Count < 6 || received.Count < 6 + received[5]) return false;
            byte[] frame = received.GetRange(0, 6 + received[5]).ToArray();
            received.RemoveRange(0, frame.Length);
            AnswerFrame(frame);
            return true;
        }
        for (int i = 0; i + 1 < received.Count; i++)
        {
            if (received[i] == '\r' && received[i + 1] == '\n')
            {
                string line = Encoding.ASCII.GetString(received.GetRange(0, i).ToArray());
                received.RemoveRange(0, i + 2);
                AnswerText(line);
                return true;
            }
        }
        return false;
    }

    static void AnswerFrame(byte[] frame)
    {
        byte command = frame[4];
        int address = frame[2] | (frame[3] << 8);
        // END and RST close the session; the radio answers neither.
        if (command == 0x65) return;
        // A damaged frame gets no answer, as the program checks the same XOR on the answers.
        if (Xor(frame, 2, frame.Length - 1) != frame[frame.Length - 1]) return;
        byte[] payload = new byte[frame.Length - 7];
        Array.Copy(frame, 6, payload, 0, payload.Length);
        string text = payload.Length > 0 ? Encoding.ASCII.GetString(payload, 1, payload.Length - 1) : "";
        switch (command)
        {
            case 0x69:
                if (payload[0] == 0x02)
                {
                    Reply(frame, Encoding.ASCII.GetBytes(platform + "\0"));
                }
                else if (payload[0] == 0x01)
                {
                    Reply(frame, Encoding.ASCII.GetBytes(version));
                }
                else if (payload[0] == 0x09)
                {
                    Reply(frame, new byte[] { 0x09, (byte)(text == password ? 0x41 : 0x4E) });
                }
                else if (payload[0] == 0x88)
                {
                    password = text;
                    Reply(frame, new byte[] { 0x88, 0x41 });
                }
                break;
            case 0x72:
                byte[] block = new byte[payload[0]];
                for (int i = 0; i < block.Length; i++)
                {
                    block[i] = address + i < MemorySize ? memory[address + i] : (byte)0xFF;
                }
                Reply(frame, block);
                break;
            case 0x77:
                for (int i = 0; i < payload.Length && address + i < MemorySize; i++)
                {
                    memory[address + i] = payload[i];
                }
                Save();
                Reply(frame, new byte[] { 0x41 });
                break;
        }
    }

    static void AnswerText(string line)
    {
        const string account = "AT+XYACCOUNT=";
        if (line == "PROGRAM")
        {
            Send(new byte[] { 0x41 });
        }
        else if (line == "AT+XY=?")
        {
            Send(Encoding.ASCII.GetBytes("XYOK\r\n"));
        }
        else if (line == account + "?")
        {
            Send(Encoding.ASCII.GetBytes(loginFlag + code.PadRight(19, '\0') + "\r\n"));
        }
        else if (line == account + "4")
        {
            Send(Encoding.ASCII.GetBytes(accountPassword + "\r\n"));
        }
        else if (line.StartsWith(account) && line.Length > account.Length + 1 && line[account.Length + 1] == ',')
        {
            string value = line.Substring(account.Length + 2).TrimEnd('\0');
            switch (line[account.Length])
            {
                case '1': code = value; loginFlag = "1"; break;
                case '0': loginFlag = "0"; break;
                case '4': accountPassword = value; break;
                default: return;
            }
            Save();
            Send(Encoding.ASCII.GetBytes("XYOK\r\n"));
        }
    }

    /// <summary>
    /// Answers in the same framing: the address and command of the request, the payload and its
    /// XOR.
    /// </summary>
    static void Reply(byte[] request, byte[] payload)
    {
        byte[] frame = new byte[7 + payload.Length];
        Array.Copy(request, frame, 5);
        frame[5] = (byte)(payload.Length + 1);
        Array.Copy(payload, 0, frame, 6, payload.Length);
        frame[frame.Length - 1] = Xor(frame, 2, frame.Length - 1);
        Send(frame);
    }

    static byte Xor(byte[] data, int from, int end)
    {
        byte result = 0;
        for (int i = from; i < end; i++) result ^= data[i];
        return result;
    }

    /// <summary>
    /// A byte at a time, about 1 ms apart, as a 9600-baud line delivers them; a pseudo-terminal
    /// would otherwise hand the program a whole answer at once.
    /// </summary>
    static void Send(byte[] data)
    {
        foreach (byte b in data)
        {
            output.WriteByte(b);
            output.Flush();
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// The image file is the memory followed by the login flag, account code and account password,
    /// one a line.
    /// </summary>
    static void Load()
    {
        byte[] image = File.Exists(imagePath) ? File.ReadAllBytes(imagePath) : new byte[0];
        if (image.Length < MemorySize)
        {
            for (int i = 0; i < MemorySize; i++) memory[i] = 0xFF;
            return;
        }
        Array.Copy(image, memory, MemorySize);
        string[] account = Encoding.ASCII.GetString(image, MemorySize, image.Length - MemorySize).Split('\n');
        loginFlag = account[0];
        code = account[1];
        accountPassword = account[2];
    }

    static void Save()
    {
        byte[] account = Encoding.ASCII.GetBytes(loginFlag + "\n" + code + "\n" + accountPassword + "\n");
        byte[] image = new byte[MemorySize + account.Length];
        Array.Copy(memory, image, MemorySize);
        Array.Copy(account, 0, image, MemorySize, account.Length);
        File.WriteAllBytes(imagePath, image);
    }
}
