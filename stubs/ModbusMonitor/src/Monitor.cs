// Stand-in for a DRAVAVAN 1026 (or, given its register definition, 1046) monitor speaking Modbus
// TCP (the device can't be had here): a register image made from the server's register-definition
// file, read with function 0x04, written with 0x10, the device id with 0x11; firmware flashing with
// 0x23 (update mode, blocks stored per section), firmware info with 0x21, mass storage with 0x22
// (storage 2 a spectrum, storage 20 an orbit, both computed from a simulated vibration signal);
// anything else answers 0x80|function.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ModBusCommunication;

namespace ModbusMonitor
{
    public class Monitor : IDisposable
    {
        private ushort[] m_image = new ushort[0x10000];
        private TcpListener m_listener;
        private List<TcpClient> m_clients = new List<TcpClient>();
        private ushort m_ccw;
        private ushort m_type;
        private bool m_trueBigEndian;
        private bool m_inUpdate;
        private Dictionary<int, MemoryStream> m_flashed = new Dictionary<int, MemoryStream>();
        private ushort m_fwType;
        private ushort m_fwVersion;
        private ushort m_spectrumNo;
        private ushort m_orbitNo;

        /// <summary>
        /// Lines of the spectrum buffer (storage 2): spectrum 1 in the first 200, spectrum 2 in
        /// the rest; the register ValidLines under its register tells the total.
        /// </summary>
        public const int SpectrumLines = 400;

        public int Port { get; private set; }

        /// <summary>
        /// Fills the image from the registers of regdef: a float holds its address + 0.5, a text
        /// its address in decimal digits, a word (or hex) the low byte of its address in both bytes
        /// (as a device holds a year, a month and a day), bit patterns 0.
        /// </summary>
        public Monitor(string regdef, int port)
        {
            DRAVAVANModbusCCW ccw = new DRAVAVANModbusCCW(regdef, null);
            m_ccw = Convert.ToUInt16(ccw.CCWInfo.CCW, 16);
            m_type = Convert.ToUInt16(ccw.CCWInfo.Type, 16);
            m_trueBigEndian = ccw.CCWInfo.TrueBigEndian;
            foreach (ModBusRegister reg in ccw.Registers)
            {
                if (reg.Parent != null)
                    continue;
                switch (reg.Type)
                {
                    case "tfloat":
                        uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(reg.Address + 0.5f), 0);
                        m_image[reg.Address] = (ushort)(ccw.CCWInfo.TrueBigEndian ? bits >> 16 : bits);
                        m_image[reg.Address + 1] = (ushort)(ccw.CCWInfo.TrueBigEndian ? bits : bits >> 16);
                        break;
                    case "tchar":
                        byte[] text = Encoding.ASCII.GetBytes(reg.Address.ToString());
                        for (int i = 0; i < reg.NumberOfRegisters * 2 && i < text.Length; i++)
                            m_image[reg.Address + i / 2] |= (ushort)(text[i] << (i % 2 == 0 ? 8 : 0));
                        break;
                    case "tword":
                    case "thex":
                        m_image[reg.Address] = (ushort)((reg.Address & 0xFF) * 0x0101);
                        break;
                }
            }
            DateTime now = DateTime.Now;
            foreach (ModBusRegister reg in ccw.Registers)
            {
                if (reg.Name == "ValidLines" && reg.Parent != null && reg.Parent.Storage == "PrimaryInstantBuffer")
                    m_image[reg.Address] = SpectrumLines;
                // the setup was authorized when the device started: year as text, MMDD and HHMM as hex digits
                else if (reg.Name == "AuthYYYY")
                    m_image[reg.Address + 1] = m_image[reg.Address] = 0;
                else if (reg.Name == "AuthMMDD" || reg.Name == "AuthHHMM")
                    m_image[reg.Address] = Convert.ToUInt16(now.ToString(reg.Name == "AuthMMDD" ? "MMdd" : "HHmm"), 16);
                if (reg.Name == "AuthYYYY")
                    for (int i = 0; i < 4; i++)
                        m_image[reg.Address + i / 2] |= (ushort)(now.ToString("yyyy")[i] << (i % 2 == 0 ? 8 : 0));
            }
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        public ushort this[int address]
        {
            get { lock (m_image) return m_image[address]; }
        }

        /// <summary>
        /// What was flashed into section descr/subIndex (null if nothing).
        /// </summary>
        public byte[] Flashed(byte descr, byte subIndex)
        {
            lock (m_image)
            {
                MemoryStream section;
                return m_flashed.TryGetValue((descr << 8) | subIndex, out section) ? section.ToArray() : null;
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    lock (m_clients) m_clients.Add(client);
                    Thread serve = new Thread(() => Serve(client));
                    serve.IsBackground = true;
                    serve.Start();
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int l = stream.Read(buffer, offset, count);
                if (l <= 0)
                    return false;
                offset += l;
                count -= l;
            }
            return true;
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte[] request = new byte[6 + 260];
                    while (ReadFully(stream, request, 0, 6))
                    {
                        int length = (request[4] << 8) | request[5];
                        if (length < 2 || length > request.Length - 6 || !ReadFully(stream, request, 6, length))
                            return;
                        byte[] pdu = Answer(request[7], request, 8, length - 2);
                        byte[] reply = new byte[7 + pdu.Length];
                        Array.Copy(request, 0, reply, 0, 4);
                        reply[4] = (byte)((pdu.Length + 1) >> 8);
                        reply[5] = (byte)(pdu.Length + 1);
                        reply[6] = request[6];
                        pdu.CopyTo(reply, 7);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception)
            {
                // connection closed
            }
        }

        /// <summary>
        /// The reply from the function code on, for the request data at offset.
        /// </summary>
        private byte[] Answer(byte function, byte[] data, int offset, int length)
        {
            int address = length >= 4 ? (data[offset] << 8) | data[offset + 1] : 0;
            int count = length >= 4 ? (data[offset + 2] << 8) | data[offset + 3] : 0;
            switch (function)
            {
                case 0x04:
                    if (length != 4 || count < 1 || count > 125 || address + count > m_image.Length)
                        return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_ADDRESS };
                    byte[] read = new byte[2 + count * 2];
                    read[0] = function;
                    read[1] = (byte)(count * 2);
                    lock (m_image)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            read[2 + i * 2] = (byte)(m_image[address + i] >> 8);
                            read[3 + i * 2] = (byte)m_image[address + i];
                        }
                    }
                    return read;
                case 0x10:
                    if (length < 5 || count < 1 || data[offset + 4] != count * 2 || length != 5 + count * 2 || address + count > m_image.Length)
                        return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_VALUE };
                    lock (m_image)
                    {
                        for (int i = 0; i < count; i++)
                            m_image[address + i] = (ushort)((data[offset + 5 + i * 2] << 8) | data[offset + 6 + i * 2]);
                    }
                    return new byte[] { function, data[offset], data[offset + 1], data[offset + 2], data[offset + 3] };
                case 0x11:
                    // ID text (16), type, hardware revision, serial number (4), update
                    // information (bit0 in update, bit1 DRAVAVAN information), update version, CCW, baby board address
                    byte[] id = new byte[2 + 30];
                    id[0] = function;
                    id[1] = 30;
                    Encoding.ASCII.GetBytes("ModbusMonitor").CopyTo(id, 2);
                    byte[] fields = { (byte)(m_type >> 8), (byte)m_type, 0, 1, 0, 0, (byte)(Port >> 8), (byte)Port, (byte)(m_inUpdate ? 0x03 : 0x02), 2, (byte)(m_ccw >> 8), (byte)m_ccw, 0, 0 };
                    fields.CopyTo(id, 18);
                    return id;
                case 0x21:
                    return Reply(function, new byte[] { length >= 1 ? data[offset] : (byte)0, 72 }, FirmwareInfo());
                case 0x22:
                    if (length != 4)
                        return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_VALUE };
                    return MassStorage(data[offset], data[offset + 1], data[offset + 2], data[offset + 3]);
                case 0x23:
                    lock (m_image)
                        return Flash(data, offset, length);
            }
            return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLIGAL_FUNCTION };
        }

        private static byte[] Reply(byte function, byte[] head, byte[] body)
        {
            byte[] reply = new byte[1 + head.Length + body.Length];
            reply[0] = function;
            head.CopyTo(reply, 1);
            body.CopyTo(reply, 1 + head.Length);
            return reply;
        }

        /// <summary>
        /// Function 0x23: 5 bytes (command, DSP block, type, 0) change the update mode (the type's
        /// complement enters it, the type leaves it); else a block: descriptor, sub-index, segment,
        /// CHT number, CHT version, length, data. Blocks of 128 bytes are stored at their segment
        /// in the section of descriptor and sub-index, in update mode only; an empty block ends the
        /// section at its segment. Segment 0x2468 of descriptor 0 starts a bundle (the sections are
        /// cleared), 0x3579 ends it: its CHT number and version become the firmware info's type
        /// and version. The reply echoes the first 4 bytes.
        /// </summary>
        private byte[] Flash(byte[] data, int offset, int length)
        {
            byte[] echo = Reply(0x23, new byte[0], new byte[] { data[offset], data[offset + 1], data[offset + 2], data[offset + 3] });
            if (length == 5)
            {
                ushort type = (ushort)((data[offset + 2] << 8) | data[offset + 3]);
                if (type != m_type && type != (ushort)(m_type ^ 0xFFFF))
                    return new byte[] { 0x23 | 0x80, (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_VALUE };
                m_inUpdate = type != m_type;
                return echo;
            }
            int segment = (data[offset + 2] << 8) | data[offset + 3];
            int n = length >= 9 ? data[offset + 8] : -1;
            if (!m_inUpdate || n < 0 || length != 9 + n)
                return new byte[] { 0x23 | 0x80, (byte)ModbusExceptions.MODBUS_ERR_NEGATIVE_ACKNOWLEDGE };
            if (data[offset] == 0 && n == 0 && segment == 0x2468)
                m_flashed.Clear();
            else if (data[offset] == 0 && n == 0 && segment == 0x3579)
            {
                m_fwType = (ushort)((data[offset + 4] << 8) | data[offset + 5]);
                m_fwVersion = (ushort)((data[offset + 6] << 8) | data[offset + 7]);
            }
            else
            {
                MemoryStream section;
                int key = (data[offset] << 8) | data[offset + 1];
                if (!m_flashed.TryGetValue(key, out section))
                    m_flashed[key] = section = new MemoryStream();
                section.Position = segment * 128;
                section.Write(data, offset + 9, n);
                if (n == 0)
                    section.SetLength(segment * 128);
            }
            return echo;
        }

        /// <summary>
        /// Firmware info: RAM control word, type, CHT type and version of the last bundle, four
        /// keys (words), method (16 chars) and description (40 chars, each pair of characters
        /// swapped as the device keeps them).
        /// </summary>
        private byte[] FirmwareInfo()
        {
            byte[] info = new byte[72];
            ushort[] words = { 0, m_type, m_fwType, m_fwVersion };
            for (int i = 0; i < words.Length; i++)
            {
                info[i * 2] = (byte)(words[i] >> 8);
                info[i * 2 + 1] = (byte)words[i];
            }
            Encoding.ASCII.GetBytes("Modbus").CopyTo(info, 16);
            byte[] text = Encoding.ASCII.GetBytes("ModbusMonitor stand-in");
            for (int i = 0; i < text.Length; i++)
                info[32 + (i ^ 1)] = text[i];
            return info;
        }

        /// <summary>
        /// Function 0x22: storage 2 (primary instant buffer) gives a new spectrum, storage 20
        /// (orbit 1234) a new orbit, with Exact; ReleaseLast is accepted. The reply: storage,
        /// part, response info, byte count (2), record (words big-endian, floats as the register
        /// definition orders them).
        /// </summary>
        private byte[] MassStorage(byte storage, byte part_hi, byte part_lo, byte command)
        {
            List<byte> record = new List<byte>();
            MassStorageResponseInfo info = MassStorageResponseInfo.LastInStorage;
            if (command == (byte)MassStorageCommand.ReleaseLast)
                info = MassStorageResponseInfo.Accept;
            else if (command != (byte)MassStorageCommand.Exact)
                info = MassStorageResponseInfo.IllegalCommand;
            else if (storage == (byte)MassStorageStorage.PrimaryInstantBuffer)
                Spectrum(record);
            else if (storage == (byte)MassStorageStorage.Orbit1234)
                Orbit(record);
            else
                return new byte[] { 0x22 | 0x80, (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_ADDRESS };
            return Reply(0x22, new byte[] { storage, part_hi, part_lo, (byte)info, (byte)(record.Count >> 8), (byte)record.Count }, record.ToArray());
        }

        private void Put(List<byte> record, params int[] words)
        {
            foreach (int w in words)
            {
                record.Add((byte)(w >> 8));
                record.Add((byte)w);
            }
        }

        private void Put(List<byte> record, params float[] values)
        {
            foreach (float v in values)
            {
                uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(v), 0);
                Put(record, (int)(m_trueBigEndian ? bits >> 16 : bits & 0xFFFF), (int)(m_trueBigEndian ? bits & 0xFFFF : bits >> 16));
            }
        }

        /// <summary>
        /// The simulated vibration of channel ch at sample n of count samples: a 1x component
        /// and a harmonic whose line moves with the record number, amplitudes in mm/s.
        /// </summary>
        private static double Vibration(int ch, int n, int count, int record)
        {
            double t = 2 * Math.PI * n / count;
            return (2.0 + ch) * Math.Sin(20 * t + ch * Math.PI / 4) + 0.5 * Math.Sin((60 + record % 40 + 20 * ch) * t);
        }

        /// <summary>
        /// A spectrum record: header, k factors 0.001 (spectrum 1 from lines 0-199, spectrum 2
        /// from lines 200-399), the line amplitudes of a DFT of 400 samples of channel 1 and 2.
        /// No FFT setup table (FFTSetupTableCHTn 0).
        /// </summary>
        private void Spectrum(List<byte> record)
        {
            int no = ++m_spectrumNo, lines = SpectrumLines / 2, samples = SpectrumLines;
            Put(record, 1, no, 1, 2, 0, 0, 1, lines, 0, 1, 0, 0, 0, 0);
            Put(record, 0.001f, 0.001f);
            Put(record, 0, 0, 0, 0);
            Put(record, 2.5f);
            Put(record, 0, 0, lines - 1, 1, 0, 0);
            for (int ch = 0; ch < 2; ch++)
            {
                for (int k = 0; k < lines; k++)
                {
                    double re = 0, im = 0;
                    for (int n = 0; n < samples; n++)
                    {
                        double x = Vibration(ch, n, samples, no);
                        re += x * Math.Cos(2 * Math.PI * k * n / samples);
                        im -= x * Math.Sin(2 * Math.PI * k * n / samples);
                    }
                    Put(record, (int)(2 * Math.Sqrt(re * re + im * im) / samples / 0.001));
                }
            }
        }

        /// <summary>
        /// An orbit record: 180 samples of each of 4 channels at 5000 Hz, 1200 rpm (one round
        /// per 50 ms tick), probes at 45, 135 and 225 degrees, sampling factors 0.001.
        /// </summary>
        private void Orbit(List<byte> record)
        {
            int no = ++m_orbitNo, samples = 180;
            Put(record, 1, no, 0, samples, 5000, 0, 100, 0, 1, 0);
            Put(record, 450, 1350, 2250);
            for (int ch = 0; ch < 4; ch++)
                Put(record, (int)(Vibration(ch, -1, 250, no) / 0.001));
            Put(record, 0);
            Put(record, 0.001f, 0.001f, 0.001f, 0.001f);
            Put(record, 1f, 2f, 3f, 4f, 5f, 6f);
            Put(record, 0.5f, 1f, 1.5f, 2f, 2.5f, 3f);
            for (int ch = 0; ch < 4; ch++)
                for (int n = 0; n < samples; n++)
                    Put(record, (int)(Vibration(ch, n, 250, no) / 0.001));
        }

        public void Dispose()
        {
            m_listener.Stop();
            lock (m_clients)
            {
                foreach (TcpClient client in m_clients)
                    client.Close();
            }
        }
    }
}
