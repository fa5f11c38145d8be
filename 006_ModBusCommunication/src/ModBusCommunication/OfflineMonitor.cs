using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DRAVAVAN.ServerSettings;

namespace ModBusCommunication
{
    /// <summary>
    /// The simulated (offline) monitor: a register image inside the process that answers the
    /// Modbus requests written to it, in the framing each request comes in (RTU when its CRC is
    /// right, else TCP). Function 0x04 reads the image, 0x10 writes it, 0x11 gives the device id
    /// (text "OfflineMonitor", the type of the CCW's register file, the simulation bit); any
    /// other function gives the exception reply 0x80|function. AssimilateResponse takes the
    /// registers of a logged read (command and response) into the image.
    /// </summary>
    public class OfflineMonitor : IOfflineTransport
    {
        private ushort[] m_image = new ushort[0x10000];
        private ushort m_ccw;
        private ushort m_type;
        private bool m_rtu;
        private bool m_simulation;
        private bool m_isOpen;
        private List<byte> m_reply = new List<byte>();
        private object m_lockObject = new object();

        /// <summary>
        /// A monitor of the given CCW with an empty register image; rtu names the protocol it
        /// reports, simulation sets the simulation bit of its device id. The type comes from the
        /// register file of the CCW in ccwFolder (RegDef_DRAVAVAN&lt;type&gt;c&lt;ccw 3 digits&gt;x.xml).
        /// </summary>
        public OfflineMonitor(ushort ccw, bool rtu, bool simulation, int monitorAddress, string ccwFolder)
        {
            m_ccw = ccw;
            m_rtu = rtu;
            m_simulation = simulation;
            MonitorAddress = monitorAddress;
            string[] files = Directory.GetFiles(ccwFolder, "RegDef_DRAVAVAN????c" + ccw.ToString("X4").Substring(0, 3) + "x.xml");
            if (files.Length == 0)
                throw new IOException("No register file for CCW " + ccw.ToString("X4") + " in " + ccwFolder);
            m_type = Convert.ToUInt16(new DRAVAVANModbusCCW(files[0], null).CCWInfo.Type, 16);
        }

        /// <summary>
        /// A monitor whose CCW is the hex number in the image's file name (Mem0680.bin gives
        /// 0680); the file, when there, holds the register image from address 0 as big-endian
        /// words. Without it the image starts empty, as in the CCW form. Address 1.
        /// </summary>
        public OfflineMonitor(string memoryImage, bool rtu, bool simulation, string ccwFolder)
            : this(Convert.ToUInt16(Path.GetFileNameWithoutExtension(memoryImage).Substring(3), 16), rtu, simulation, 1, ccwFolder)
        {
            if (File.Exists(memoryImage))
            {
                byte[] image = File.ReadAllBytes(memoryImage);
                for (int i = 0; i + 1 < image.Length && i / 2 < m_image.Length; i += 2)
                    m_image[i / 2] = (ushort)((image[i] << 8) | image[i + 1]);
            }
        }

        public int MonitorAddress { get; set; }

        public string ProtocolType { get { return m_rtu ? "Modbus_RTU" : "Modbus_TCP"; } }

        /// <summary>
        /// Takes a logged read (function 0x04, RTU or TCP framing) and its response into the
        /// image; false when the response is not the answer to such a read. A logged error
        /// (error_code nonzero) is taken as it is, leaving the image: its caller gives the nodes
        /// the error's status (a timeout or a device failure) rather than the rejection's.
        /// </summary>
        public bool AssimilateResponse(DateTime time, byte[] command, byte[] response, int error_code)
        {
            int pdu, length;
            if (error_code != 0)
                return true;
            if (response == null || !Unframe(command, out pdu, out length) || command[pdu] != (byte)ModbusCommands.MODBUS_CMD_READINPUTREGISTERS || length != 5)
                return false;
            int address = (command[pdu + 1] << 8) | command[pdu + 2];
            int count = (command[pdu + 3] << 8) | command[pdu + 4];
            int rpdu, rlength;
            if (!Unframe(response, out rpdu, out rlength) || response[rpdu] != (byte)ModbusCommands.MODBUS_CMD_READINPUTREGISTERS || rlength != 2 + count * 2 || response[rpdu + 1] != count * 2 || address + count > m_image.Length)
                return false;
            lock (m_lockObject)
            {
                for (int i = 0; i < count; i++)
                    m_image[address + i] = (ushort)((response[rpdu + 2 + i * 2] << 8) | response[rpdu + 3 + i * 2]);
            }
            return true;
        }

        /// <summary>
        /// Finds the function code (pdu) and the length from it on of an RTU frame (right CRC) or
        /// a TCP frame (protocol id 0, the length of the rest).
        /// </summary>
        private static bool Unframe(byte[] frame, out int pdu, out int length)
        {
            pdu = length = 0;
            if (frame == null)
                return false;
            ushort crc = frame.Length >= 4 ? ModBusProtocol.CRC16(frame, 0, frame.Length - 2) : (ushort)0;
            if (frame.Length >= 4 && frame[frame.Length - 2] == (byte)crc && frame[frame.Length - 1] == (byte)(crc >> 8))
            {
                pdu = 1;
                length = frame.Length - 3;
                return true;
            }
            if (frame.Length >= 8 && frame[2] == 0 && frame[3] == 0 && ((frame[4] << 8) | frame[5]) == frame.Length - 6)
            {
                pdu = 7;
                length = frame.Length - 7;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The reply from the function code on to the request pdu of length bytes.
        /// </summary>
        private byte[] Answer(byte[] request, int pdu, int length)
        {
            byte function = request[pdu];
            int address = length >= 5 ? (request[pdu + 1] << 8) | request[pdu + 2] : 0;
            int count = length >= 5 ? (request[pdu + 3] << 8) | request[pdu + 4] : 0;
            switch (function)
            {
                case (byte)ModbusCommands.MODBUS_CMD_READINPUTREGISTERS:
                    if (length != 5 || count < 1 || count > 125 || address + count > m_image.Length)
                        return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_ADDRESS };
                    byte[] read = new byte[2 + count * 2];
                    read[0] = function;
                    read[1] = (byte)(count * 2);
                    for (int i = 0; i < count; i++)
                    {
                        read[2 + i * 2] = (byte)(m_image[address + i] >> 8);
                        read[3 + i * 2] = (byte)m_image[address + i];
                    }
                    return read;
                case (byte)ModbusCommands.MODBUS_CMD_PRESETMULTIPLEREGS:
                    if (length < 6 || count < 1 || request[pdu + 5] != count * 2 || length != 6 + count * 2 || address + count > m_image.Length)
                        return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_VALUE };
                    for (int i = 0; i < count; i++)
                        m_image[address + i] = (ushort)((request[pdu + 6 + i * 2] << 8) | request[pdu + 7 + i * 2]);
                    return new byte[] { function, request[pdu + 1], request[pdu + 2], request[pdu + 3], request[pdu + 4] };
                case (byte)ModbusCommands.MODBUS_CMD_ID:
                    // ID text (16), type, hardware revision, serial number (4), update information
                    // (bit3 simulation), update version, CCW, baby board config address
                    byte[] id = new byte[2 + 30];
                    id[0] = function;
                    id[1] = 30;
                    Encoding.ASCII.GetBytes("OfflineMonitor").CopyTo(id, 2);
                    byte[] fields = { (byte)(m_type >> 8), (byte)m_type, 0, 0, 0, 0, 0, 0, (byte)(m_simulation ? 0x08 : 0), 2, (byte)(m_ccw >> 8), (byte)m_ccw, 0, 0 };
                    fields.CopyTo(id, 18);
                    return id;
            }
            return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLIGAL_FUNCTION };
        }

        public bool IsOpen { get { return m_isOpen; } }

        public string ConnectionStatus { get { return m_isOpen ? "Offline monitor (simulation)" : "Closed"; } }

        public void Open() { m_isOpen = true; }

        public void Close() { m_isOpen = false; }

        public void FlushRead()
        {
            lock (m_lockObject)
                m_reply.Clear();
        }

        /// <summary>
        /// Takes one request frame and queues its reply, framed the same way.
        /// </summary>
        public int Write(byte[] buffer, int offset, int max_length)
        {
            if (!m_isOpen)
                throw new IOException("Offline monitor is closed");
            byte[] frame = new byte[max_length];
            Array.Copy(buffer, offset, frame, 0, max_length);
            if (BeforeWrite != null)
                BeforeWrite(this, buffer, offset, max_length);
            int pdu, length;
            if (!Unframe(frame, out pdu, out length) || length < 1)
                return max_length;
            lock (m_lockObject)
            {
                byte[] answer = Answer(frame, pdu, length);
                if (pdu == 1)
                {
                    m_reply.Add(frame[0]);
                    m_reply.AddRange(answer);
                    ushort crc = ModBusProtocol.CRC16(m_reply.ToArray(), m_reply.Count - answer.Length - 1, answer.Length + 1);
                    m_reply.Add((byte)crc);
                    m_reply.Add((byte)(crc >> 8));
                }
                else
                {
                    m_reply.AddRange(new byte[] { frame[0], frame[1], 0, 0, (byte)((answer.Length + 1) >> 8), (byte)(answer.Length + 1), frame[6] });
                    m_reply.AddRange(answer);
                }
            }
            return max_length;
        }

        /// <summary>
        /// Gives up to max_length bytes of the queued replies; 0 when none is queued (the reply to
        /// a request is queued when it is written, so waiting brings nothing).
        /// </summary>
        public int Read(ref byte[] buffer, int offset, int max_length, int millisecondsTimeout, out DateTime source)
        {
            source = DateTime.Now;
            int l;
            lock (m_lockObject)
            {
                l = Math.Min(max_length, m_reply.Count);
                m_reply.CopyTo(0, buffer, offset, l);
                m_reply.RemoveRange(0, l);
            }
            if (l > 0 && AfterRead != null)
                AfterRead(this, buffer, offset, l);
            return l;
        }

        public IAsyncResult BeginRead(ref byte[] buffer, int offset, int max_length)
        {
            DateTime source;
            int l = Read(ref buffer, offset, max_length, 0, out source);
            return new ReadResult() { Length = l, Source = source };
        }

        public int EndRead(IAsyncResult result, out DateTime source)
        {
            ReadResult read = (ReadResult)result;
            source = read.Source;
            return read.Length;
        }

        /// <summary>
        /// A read that is done when it begins.
        /// </summary>
        private class ReadResult : IAsyncResult
        {
            public int Length;
            public DateTime Source;
            private ManualResetEvent m_done = new ManualResetEvent(true);
            public object AsyncState { get { return null; } }
            public WaitHandle AsyncWaitHandle { get { return m_done; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        public event DataEventHandler BeforeWrite;
        public event DataEventHandler AfterRead;

        public void DoSequence(Action<Object> sequence, Object args)
        {
            lock (m_lockObject)
                sequence(args);
        }

        public int WaitingBytes
        {
            get { lock (m_lockObject) return m_reply.Count; }
        }

        public void Dispose()
        {
            Close();
        }

        public bool Equals(IOpcTransport other) { return ReferenceEquals(this, other); }
    }
}
