using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using DRAVAVAN.ServerSettings;

namespace ModBusCommunication
{
    /// <summary>
    /// Modbus RTU framing over an IOpcTransport: address (1), function (1), data, CRC16 (low byte
    /// first). ModBusTcpProtocol overrides the framing and keeps the decoding done here.
    /// </summary>
    public class ModBusProtocol
    {
        protected IOpcTransport m_port;
        protected byte m_monitoraddress;
        protected int m_MessageTimeout;
        private bool m_trueBigEndian;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="comdevice">Transport to be used</param>
        /// <param name="monitoraddress">Address of monitor</param>
        /// <param name="response_timeout">time in ms to wait for a response</param>
        /// <param name="true_big_endian">true if 32 bit values carry their high word first</param>
        public ModBusProtocol(IOpcTransport comdevice, byte monitoraddress, int response_timeout, bool true_big_endian)
        {
            m_port = comdevice;
            m_monitoraddress = monitoraddress;
            m_MessageTimeout = response_timeout;
            m_trueBigEndian = true_big_endian;
        }

        public byte MonitorAddress
        {
            get { return m_monitoraddress; }
        }

        public IOpcTransport CommunicationDevice
        {
            get { return m_port; }
            set { m_port = value; }
        }

        public bool TrueBigEndian
        {
            get { return m_trueBigEndian; }
            set { m_trueBigEndian = value; }
        }

        #region RTU framing

        /// <summary>
        /// Modbus CRC16 (polynomial 0xA001, start 0xFFFF) over length bytes from offset.
        /// </summary>
        public static ushort CRC16(byte[] data, int offset, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + length; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        /// <summary>
        /// Sends address, function and data with the CRC appended; returns the reply frame without
        /// its CRC. Address 0 is a broadcast and gets no reply.
        /// </summary>
        private byte[] Transact(byte function, byte[] data, out DateTime source)
        {
            byte[] msg = new byte[data.Length + 4];
            msg[0] = m_monitoraddress;
            msg[1] = function;
            Array.Copy(data, 0, msg, 2, data.Length);
            ushort crc = CRC16(msg, 0, msg.Length - 2);
            msg[msg.Length - 2] = (byte)(crc & 0xFF);
            msg[msg.Length - 1] = (byte)(crc >> 8);
            return TransmitModBusMessage(msg, out source);
        }

        /// <summary>
        /// Writes one frame and reads its reply inside the transport's DoSequence, so a request and
        /// its reply stay together.
        /// </summary>
        protected virtual byte[] TransmitModBusMessage(byte[] message, out DateTime source)
        {
            byte[] ret = null;
            DateTime _source = new DateTime(1, 1, 1);
            m_port.DoSequence(dummy =>
            {
                if (m_port == null)
                    throw new IOException("Connection closed");

                m_port.FlushRead();
                if (m_port.Write(message, 0, message.Length) < message.Length)
                    throw new IOException("Couldn't write message");

                if (message[0] == 0)
                { // broadcast, no answer expected
                    Thread.Sleep(m_MessageTimeout);
                    m_port.FlushRead();
                    ret = new byte[] { message[0], message[1], 0x00 };
                    return;
                }

                byte[] buffer = new byte[2048];
                int l = ReceiveModBusResponseMessage(ref buffer, 0, out _source);
                if (l <= 0) throw new IOException("Couldn't fetch modbus message: " + l);

                if (buffer[0] != message[0])
                    throw new IOException("Wrong addressed message");
                if (buffer[1] != message[1])
                    throw new IOException("Wrong function in message");

                ret = new byte[l - 2];
                Array.Copy(buffer, ret, ret.Length);
            }, null);
            source = _source;
            return ret;
        }

        /// <summary>
        /// Reads count bytes into buffer at offset; returns false if the transport gives nothing.
        /// </summary>
        private bool ReadExactly(ref byte[] buffer, int offset, int count, out DateTime source)
        {
            source = DateTime.Now;
            int c = 0;
            while (c < count)
            {
                int l = m_port.Read(ref buffer, offset + c, count - c, m_MessageTimeout, out source);
                if (l <= 0)
                    return false;
                c += l;
            }
            return true;
        }

        /// <summary>
        /// Reads one RTU reply into buffer at offset and returns its length including the CRC, or 0
        /// when the device stays silent. The length follows from the function: 0x10, 0x20 and 0x23
        /// echo 4 bytes, 0x21 carries target and byte count, 0x22 storage, part (2), response
        /// info and a 2-byte count, the others a byte count. Throws on a bad CRC or an exception
        /// reply (function | 0x80).
        /// </summary>
        protected virtual int ReceiveModBusResponseMessage(ref byte[] buffer, int offset, out DateTime source)
        {
            if (!ReadExactly(ref buffer, offset, 3, out source))
            {
                Trace.TraceWarning("Modbus didn't fetch any data");
                return 0;
            }
            int body;
            byte function = buffer[offset + 1];
            int head = function == (byte)ModbusCommands.MODBUS_CMD_MASSSTORAGE ? 8 : (function == (byte)ModbusCommands.MODBUS_CMD_DEVICEFWINFO ? 4 : 3);
            if (head > 3 && !ReadExactly(ref buffer, offset + 3, head - 3, out source))
                return 0;
            if ((function & 0x80) != 0)
                body = 0;
            else if (function == (byte)ModbusCommands.MODBUS_CMD_PRESETMULTIPLEREGS || function == (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION1 || function == (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION2)
                body = 3;
            else if (function == (byte)ModbusCommands.MODBUS_CMD_MASSSTORAGE)
                body = (buffer[offset + 6] << 8) | buffer[offset + 7];
            else
                body = buffer[offset + head - 1];

            if (offset + head + body + 2 > buffer.Length)
                throw new IOException("Message length exceeds receive buffer");
            if (!ReadExactly(ref buffer, offset + head, body + 2, out source))
            {
                Trace.TraceWarning("Couldn't fetch whole mb message");
                return 0;
            }
            int length = head + body + 2;
            ushort crc = CRC16(buffer, offset, length - 2);
            if (buffer[offset + length - 2] != (byte)(crc & 0xFF) || buffer[offset + length - 1] != (byte)(crc >> 8))
                throw new IOException("CRC error in modbus message");

            if ((function & 0x80) != 0)
                throw new IOException("An error was reported by the monitor on address " + m_monitoraddress + ":\r\n "
                    + "ModBus report: \"" + GetErrorMessage(buffer[offset + 2]) + "\" ( Code: " + buffer[offset + 2].ToString() + " )\r\n");
            return length;
        }

        #endregion

        #region Requests

        /// <summary>
        /// Reads the device id block (function 0x11); the bytes after the byte count are returned.
        /// </summary>
        public virtual byte[] GetDeviceId()
        {
            DateTime source;
            byte[] response = Transact((byte)ModbusCommands.MODBUS_CMD_ID, new byte[0], out source);
            byte[] retval = new byte[Math.Max(response.Length - 3, 0)];
            Array.Copy(response, 3, retval, 0, retval.Length);
            return retval;
        }

        /// <summary>
        /// Reads numregisters input registers (function 0x04) from registeraddr; returns their bytes.
        /// </summary>
        public virtual byte[] GetRegister(int registeraddr, int numregisters, out DateTime source)
        {
            if (numregisters > 125)
                return GetManyRegisters(registeraddr, numregisters, out source);
            byte[] response = Transact((byte)ModbusCommands.MODBUS_CMD_READINPUTREGISTERS, new byte[] {
                (byte)((registeraddr >> 8) & 0xFF), (byte)(registeraddr & 0xFF),
                (byte)((numregisters >> 8) & 0xFF), (byte)(numregisters & 0xFF) }, out source);
            byte[] retval = new byte[Math.Max(response.Length - 3, 0)];
            Array.Copy(response, 3, retval, 0, retval.Length);
            return retval;
        }

        /// <summary>
        /// Reads more registers than fit in one message, in blocks of at most 125.
        /// </summary>
        public virtual byte[] GetManyRegisters(int registeraddr, int numregisters, out DateTime source)
        {
            byte[] ret = new byte[numregisters * 2];
            source = DateTime.Now;
            for (int done = 0; done < numregisters; )
            {
                int n = Math.Min(125, numregisters - done);
                byte[] part = GetRegister(registeraddr + done, n, out source);
                if (part.Length < n * 2)
                    throw new IOException("Too few register bytes received");
                Array.Copy(part, 0, ret, done * 2, n * 2);
                done += n;
            }
            return ret;
        }

        /// <summary>
        /// Writes numregisters registers (function 0x10) from data.
        /// </summary>
        public virtual void SetRegister(int registeraddr, int numregisters, byte[] data)
        {
            byte[] body = new byte[5 + numregisters * 2];
            body[0] = (byte)((registeraddr >> 8) & 0xFF);
            body[1] = (byte)(registeraddr & 0xFF);
            body[2] = (byte)((numregisters >> 8) & 0xFF);
            body[3] = (byte)(numregisters & 0xFF);
            body[4] = (byte)(numregisters * 2);
            Array.Copy(data, 0, body, 5, numregisters * 2);
            DateTime source;
            Transact((byte)ModbusCommands.MODBUS_CMD_PRESETMULTIPLEREGS, body, out source);
        }

        public ushort GetRegisterWord(int registeraddr)
        {
            DateTime source;
            byte[] data = GetRegister(registeraddr, 1, out source);
            if (data == null || data.Length < 2)
                throw new IOException("No register data received");
            return (ushort)((data[0] << 8) | data[1]);
        }

        /// <summary>
        /// The device id block: ID text (16 bytes), dravavan type (2), hardware revision (2),
        /// serial number (4), update information (1: bit0 in update, bit1 DRAVAVAN information,
        /// bit2 test version, bit3 simulation), update version (1), CCW (2), baby board config
        /// address (2); numbers big-endian.
        /// </summary>
        public PCHID GetDeviceIdDecoded()
        {
            byte[] id = GetDeviceId();
            if (id == null || id.Length < 30)
                throw new IOException("Device id too short");
            PCHID ret = new PCHID();
            ret.ID = Encoding.ASCII.GetString(id, 0, 16).ToCharArray();
            ret.dravavanType = (ushort)((id[16] << 8) | id[17]);
            ret.HwRev = (ushort)((id[18] << 8) | id[19]);
            ret.SerialNumber = (uint)((id[20] << 24) | (id[21] << 16) | (id[22] << 8) | id[23]);
            ret.UpdateInformation = id[24];
            ret.IsInUpdate = (id[24] & 0x01) != 0;
            ret.DRAVAVANInformation = (id[24] & 0x02) != 0;
            ret.IsTestVersion = (id[24] & 0x04) != 0;
            ret.IsSimulation = (id[24] & 0x08) != 0;
            ret.UpdateVersion = id[25];
            ret.CCW = (ushort)((id[26] << 8) | id[27]);
            ret.BabyBoardConfigAddress = (ushort)((id[28] << 8) | id[29]);
            return ret;
        }

        /// <summary>
        /// The CCW from the device id as four hex digits.
        /// </summary>
        public string GetCCW()
        {
            return GetDeviceIdDecoded().CCW.ToString("X4");
        }

        public virtual void FlashFWBlock(Boolean oldVersion, byte descr, byte subIndex, ushort segment, ushort chtNo, ushort chtVersion, byte[] data)
        {
            if (data == null)
                data = new byte[0];
            if (data.Length > 255)
                throw new ArgumentException("Too much data");
            byte[] body = oldVersion
                ? new byte[] { descr, subIndex, (byte)(segment >> 8), (byte)segment, (byte)data.Length }
                : new byte[] { descr, subIndex, (byte)(segment >> 8), (byte)segment, (byte)(chtNo >> 8), (byte)chtNo, (byte)(chtVersion >> 8), (byte)chtVersion, (byte)data.Length };
            byte[] all = new byte[body.Length + data.Length];
            body.CopyTo(all, 0);
            data.CopyTo(all, body.Length);
            DateTime source;
            Transact(oldVersion ? (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION1 : (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION2, all, out source);
        }

        public virtual byte[] GetDeviceFWInfo(byte target)
        {
            DateTime source;
            // reply: address, function, target, byte count, data
            byte[] response = Transact((byte)ModbusCommands.MODBUS_CMD_DEVICEFWINFO, new byte[] { target }, out source);
            byte[] retval = new byte[Math.Max(response.Length - 4, 0)];
            Array.Copy(response, 4, retval, 0, retval.Length);
            return retval;
        }

        public virtual void SetMonitorFWState(bool oldVersion, byte command, byte dspBlock, ushort type)
        {
            DateTime source;
            Transact(oldVersion ? (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION1 : (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION2, new byte[] { command, dspBlock, (byte)(type >> 8), (byte)type, 0 }, out source);
        }

        /// <summary>
        /// Function 0x22; returns the reply from the address on, like ModBusTcpProtocol.
        /// </summary>
        public virtual byte[] GetMassStorage(MassStorageStorage storage, MassStorageCommand command, short partNo, out DateTime source)
        {
            return Transact((byte)ModbusCommands.MODBUS_CMD_MASSSTORAGE, new byte[] { (byte)storage, (byte)((partNo >> 8) & 0xFF), (byte)(partNo & 0xFF), (byte)command }, out source);
        }

        #endregion

        public string GetErrorMessage(byte code)
        {
            switch ((ModbusExceptions)code)
            {
                case ModbusExceptions.MODBUS_ERR_ILLIGAL_FUNCTION: return "Illegal function";
                case ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_ADDRESS: return "Illegal data address";
                case ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_VALUE: return "Illegal data value";
                case ModbusExceptions.MODBUS_ERR_SLAVE_DEVICE_FAILURE: return "Slave device failure";
                case ModbusExceptions.MODBUS_ERR_ACKNOWLEDGE: return "Acknowledge";
                case ModbusExceptions.MODBUS_ERR_SLAVE_DEVICE_BUSY: return "Slave device busy";
                case ModbusExceptions.MODBUS_ERR_NEGATIVE_ACKNOWLEDGE: return "Negative acknowledge";
                case ModbusExceptions.MODBUS_ERR_MEMORY_PARITY_ERROR: return "Memory parity error";
            }
            return "Unknown error";
        }

        #region Decoding

        /// <summary>
        /// Decodes a value of type from length bytes of Modbus data at offset. Words are
        /// big-endian; 32 bit values have their high word first when true_big_endian, else their
        /// low word first. A non-zero bitmask picks bits out of a word and shifts them down. Chars
        /// are single bytes; structures are decoded field by field in declaration order.
        /// </summary>
        public static object ConvertBinary(byte[] data, Type type, int offset, int length, int bitmask, bool true_big_endian)
        {
            int pos = offset;
            return Decode(data, type, ref pos, offset + length, (ushort)bitmask, true_big_endian, 0);
        }

        private static ushort Word(byte[] data, int pos)
        {
            return (ushort)((data[pos] << 8) | data[pos + 1]);
        }

        private static uint DWord(byte[] data, int pos, bool true_big_endian)
        {
            return true_big_endian ? ((uint)Word(data, pos) << 16) | Word(data, pos + 2) : ((uint)Word(data, pos + 2) << 16) | Word(data, pos);
        }

        private static object Decode(byte[] data, Type type, ref int pos, int end, ushort bitmask, bool true_big_endian, int count)
        {
            if (type == typeof(bool) || (bitmask != 0 && (type == typeof(ushort) || type == typeof(short) || type == typeof(HexValue))))
            {
                ushort w = Word(data, pos);
                pos += 2;
                if (bitmask != 0)
                {
                    w &= bitmask;
                    while ((bitmask & 1) == 0) { bitmask >>= 1; w >>= 1; }
                }
                if (type == typeof(bool)) return w != 0;
                if (type == typeof(short)) return (short)w;
                if (type == typeof(HexValue)) return (HexValue)w;
                return w;
            }
            if (type == typeof(ushort)) { pos += 2; return Word(data, pos - 2); }
            if (type == typeof(short)) { pos += 2; return (short)Word(data, pos - 2); }
            if (type == typeof(HexValue)) { pos += 2; return (HexValue)Word(data, pos - 2); }
            if (type == typeof(uint)) { pos += 4; return DWord(data, pos - 4, true_big_endian); }
            if (type == typeof(int)) { pos += 4; return (int)DWord(data, pos - 4, true_big_endian); }
            if (type == typeof(float)) { pos += 4; return BitConverter.ToSingle(BitConverter.GetBytes(DWord(data, pos - 4, true_big_endian)), 0); }
            if (type == typeof(byte)) { pos += 1; return data[pos - 1]; }
            if (type == typeof(char)) { pos += 1; return (char)data[pos - 1]; }
            if (type == typeof(string))
            {
                string s = Encoding.ASCII.GetString(data, pos, end - pos);
                pos = end;
                int zero = s.IndexOf('\0');
                return zero >= 0 ? s.Substring(0, zero) : s;
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                int size = element == typeof(char) || element == typeof(byte) ? 1 : (element == typeof(ushort) || element == typeof(short) ? 2 : 4);
                int n = count > 0 ? count : (end - pos) / size;
                Array arr = Array.CreateInstance(element, n);
                for (int i = 0; i < n && pos + size <= end; i++)
                    arr.SetValue(Decode(data, element, ref pos, end, 0, true_big_endian, 0), i);
                return arr;
            }
            if (type.IsValueType)
            {
                object obj = Activator.CreateInstance(type);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (pos >= end) break;
                    MarshalAsAttribute ma = (MarshalAsAttribute)Attribute.GetCustomAttribute(field, typeof(MarshalAsAttribute));
                    field.SetValue(obj, Decode(data, field.FieldType, ref pos, end, 0, true_big_endian, ma != null ? ma.SizeConst : 0));
                }
                return obj;
            }
            throw new NotSupportedException("Can't decode " + type.Name);
        }

        #endregion
    }
}
