using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// A gateway on a serial port, spoken to in ESP3 frames.
    /// </summary>
    public class SerialConnection : Connection
    {
        private const int BaudRate = 57600;

        /// <summary>
        /// How long SendPacket waits for the gateway's response, in milliseconds.
        /// </summary>
        private const int ResponseTimeout = 500;

        private readonly object writeLock = new object();
        private readonly ManualResetEventSlim responseReceived = new ManualResetEventSlim();
        private SerialPort serialPort;
        private Thread reader;
        private PacketESP3 response;
        private bool active;

        /// <summary>
        /// The service this connection becomes the link of when it is opened active.
        /// </summary>
        internal CommunicationService Service { get; set; }

        public override void Open(bool active)
        {
            SerialPort port = new SerialPort(Port, BaudRate, Parity.None, 8, StopBits.One);
            port.ReadTimeout = 100;
            port.Open();
            serialPort = port;
            this.active = active;
            reader = new Thread(Read) { IsBackground = true, Name = "ESP3 " + Port };
            reader.Start(port);
            IsConnected = true;
            if (active && Service != null)
                Service.ActiveConnection = this;
        }

        public override void Close()
        {
            SerialPort port = serialPort;
            serialPort = null;
            if (port != null)
            {
                reader.Join();
                port.Close();
            }
            IsConnected = false;
            if (Service != null && Service.ActiveConnection == this)
                Service.ActiveConnection = null;
        }

        /// <summary>
        /// Sends the packet and returns the gateway's response, or null when none comes in time.
        /// </summary>
        public PacketESP3 SendPacket(PacketESP3 packet)
        {
            lock (writeLock)
            {
                response = null;
                responseReceived.Reset();
                byte[] frame = packet.ToFrame();
                serialPort.Write(frame, 0, frame.Length);
                return responseReceived.Wait(ResponseTimeout) ? response : null;
            }
        }

        /// <summary>
        /// Reads frames until the port is closed: a response goes to the waiting SendPacket, and
        /// an active connection has every packet published.
        /// </summary>
        private void Read(object state)
        {
            SerialPort port = (SerialPort)state;
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[256];
            while (serialPort == port)
            {
                int count;
                try
                {
                    count = port.Read(chunk, 0, chunk.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException)
                {
                    return;
                }
                buffer.AddRange(new ArraySegment<byte>(chunk, 0, count));
                PacketESP3 packet;
                while ((packet = PacketESP3.ReadFrame(buffer)) != null)
                {
                    if (packet.Type == (byte)PacketType.ResponseResponse)
                    {
                        response = packet;
                        responseReceived.Set();
                    }
                    if (active && Service != null)
                        Service.Receive(packet);
                }
            }
        }
    }
}
