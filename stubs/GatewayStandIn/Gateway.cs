// Stand-in for the gateway, a USB stick that speaks ESP3 on a serial port. It presents a
// pseudo-terminal (Linux) that the program opens by its path like any serial port, answers the
// commands it is sent from its own settable state and can send packets towards the program.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace GatewayStandIn
{
    /// <summary>
    /// One ESP3 packet as the gateway stand-in sees it.
    /// </summary>
    public class Packet
    {
        public byte Type;
        public byte[] Data;
        public byte[] OptionalData;
    }

    /// <summary>
    /// A gateway on a pseudo-terminal: PortName is the path to open.
    /// </summary>
    public class Gateway : IDisposable
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1;

        private readonly int master;
        private readonly int slave;
        private readonly Thread reader;
        private volatile bool running = true;

        /// <summary>Bytes 1..4 of the CO_RD_VERSION answer.</summary>
        public byte[] AppVersion = { 1, 0, 0, 0 };
        public byte[] ApiVersion = { 1, 0, 0, 0 };
        public uint ChipID;
        public byte[] ChipVersion = { 0, 0, 0, 0 };
        /// <summary>Up to 16 ASCII characters, bytes 17..32 of the CO_RD_VERSION answer.</summary>
        public string AppDescription = "";
        /// <summary>The answer to CO_RD_IDBASE.</summary>
        public uint BaseID;
        /// <summary>When false, the gateway answers nothing.</summary>
        public bool Answering = true;
        /// <summary>Every packet the program sent, in order.</summary>
        public readonly List<Packet> Received = new List<Packet>();

        public Gateway()
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            byte[] name = new byte[128];
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0 || ptsname_r(master, name, name.Length) != 0)
                throw new InvalidOperationException("no pseudo-terminal: " + Marshal.GetLastPInvokeError());
            PortName = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
            // the gateway keeps the terminal side open in raw mode, so it lives while programs open and close it
            slave = open(PortName, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            reader = new Thread(Read) { IsBackground = true, Name = "gateway stand-in" };
            reader.Start();
        }

        public string PortName { get; private set; }

        /// <summary>
        /// Sends a packet towards the program.
        /// </summary>
        public void Send(byte type, byte[] data, byte[] optionalData = null)
        {
            SendRaw(Frame(type, data, optionalData ?? new byte[0]));
        }

        public void SendRaw(byte[] bytes)
        {
            write(master, bytes, bytes.Length);
        }

        /// <summary>
        /// The ESP3 frame of a packet: 0x55, data length (2 bytes), optional length, type, CRC8
        /// of these four, data, optional data, CRC8 of both.
        /// </summary>
        public static byte[] Frame(byte type, byte[] data, byte[] optionalData)
        {
            List<byte> frame = new List<byte> { 0x55, (byte)(data.Length >> 8), (byte)data.Length, (byte)optionalData.Length, type };
            frame.Add(Crc8(frame.GetRange(1, 4)));
            frame.AddRange(data);
            frame.AddRange(optionalData);
            frame.Add(Crc8(frame.GetRange(6, data.Length + optionalData.Length)));
            return frame.ToArray();
        }

        private static byte Crc8(List<byte> bytes)
        {
            int crc = 0;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = ((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1) & 0xFF;
            }
            return (byte)crc;
        }

        private void Read()
        {
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[256];
            PollFd poll = new PollFd { fd = master, events = POLLIN };
            while (running)
            {
                if (Poll(ref poll, 1, 100) <= 0)
                    continue;
                int count = read(master, chunk, chunk.Length);
                if (count <= 0)
                    continue;
                buffer.AddRange(new ArraySegment<byte>(chunk, 0, count));
                Packet packet;
                while ((packet = TakePacket(buffer)) != null)
                {
                    lock (Received)
                        Received.Add(packet);
                    if (Answering)
                        Answer(packet);
                }
            }
        }

        /// <summary>
        /// The next whole frame with good CRCs; bytes before it are dropped.
        /// </summary>
        private static Packet TakePacket(List<byte> buffer)
        {
            int start = buffer.IndexOf(0x55);
            if (start < 0)
                buffer.Clear();
            else
                buffer.RemoveRange(0, start);
            if (buffer.Count < 6)
                return null;
            int dataLength = buffer[1] << 8 | buffer[2], optionalLength = buffer[3];
            bool headerOk = Crc8(buffer.GetRange(1, 4)) == buffer[5];
            if (headerOk && buffer.Count < 7 + dataLength + optionalLength)
                return null;
            if (!headerOk || Crc8(buffer.GetRange(6, dataLength + optionalLength)) != buffer[6 + dataLength + optionalLength])
            {
                buffer.RemoveAt(0);
                return TakePacket(buffer);
            }
            Packet packet = new Packet { Type = buffer[4], Data = buffer.GetRange(6, dataLength).ToArray(), OptionalData = buffer.GetRange(6 + dataLength, optionalLength).ToArray() };
            buffer.RemoveRange(0, 7 + dataLength + optionalLength);
            return packet;
        }

        /// <summary>
        /// CO_RD_VERSION (common command 3) and CO_RD_IDBASE (8) are answered from the state;
        /// everything else gets RET_OK.
        /// </summary>
        private void Answer(Packet packet)
        {
            List<byte> answer = new List<byte> { 0 };
            if (packet.Type == 5 && packet.Data.Length > 0 && packet.Data[0] == 3)
            {
                answer.AddRange(AppVersion);
                answer.AddRange(ApiVersion);
                answer.AddRange(BigEndian(ChipID));
                answer.AddRange(ChipVersion);
                byte[] description = new byte[16];
                Encoding.ASCII.GetBytes(AppDescription, 0, Math.Min(16, AppDescription.Length), description, 0);
                answer.AddRange(description);
            }
            else if (packet.Type == 5 && packet.Data.Length > 0 && packet.Data[0] == 8)
            {
                answer.AddRange(BigEndian(BaseID));
            }
            Send(2, answer.ToArray());
        }

        private static byte[] BigEndian(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        public void Dispose()
        {
            running = false;
            reader.Join();
            close(slave);
            close(master);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern int ptsname_r(int fd, byte[] buffer, nint length);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int read(int fd, byte[] buffer, nint count);
        [DllImport("libc")] private static extern int write(int fd, byte[] buffer, nint count);
        [DllImport("libc", EntryPoint = "poll")] private static extern int Poll(ref PollFd fds, nuint count, int timeout);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
    }
}
