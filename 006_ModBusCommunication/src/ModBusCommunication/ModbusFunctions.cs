using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace ModBusCommunication
{
    /// <summary>
    /// Reads and writes the registers of a register definition over a ModBusProtocol, decoding
    /// and encoding each by its type. Results land in each register's LastRead/LastWrite.
    /// </summary>
    public class ModbusFunctions
    {
        /// <summary>
        /// General status register and its bit that is set while the setup is locked.
        /// </summary>
        private const int GENERAL_STATUS_REGISTER = 3;
        private const ushort GENERAL_STATUS_SETUP_LOCKED = 0x0080;

        private ModBusProtocol m_protocol;
        private bool m_trueBigEndian;

        public ModbusFunctions(ModBusProtocol protocol, bool true_big_endian)
        {
            m_protocol = protocol;
            m_trueBigEndian = true_big_endian;
        }

        public bool TrueBigEndian
        {
            get { return m_trueBigEndian; }
            set { m_trueBigEndian = value; }
        }

        public bool MonitorIsLocked
        {
            get { return (m_protocol.GetRegisterWord(GENERAL_STATUS_REGISTER) & GENERAL_STATUS_SETUP_LOCKED) != 0; }
        }

        /// <summary>
        /// Runs action, repeating it on IOException until retries attempts (at least one) failed.
        /// </summary>
        private T Retry<T>(int retries, Func<T> action)
        {
            while (true)
            {
                try
                {
                    return action();
                }
                catch (IOException)
                {
                    if (retries-- <= 1)
                        throw;
                }
            }
        }

        public byte[] GetDeviceId(int retries)
        {
            return Retry(retries, () => m_protocol.GetDeviceId());
        }

        #region Read

        /// <summary>
        /// Reads each register (a sub-register reads its parent's word and applies its bitmask; a
        /// register with a storage reads that mass storage buffer). A register that fails after
        /// all retries gets the error in LastRead, and so do the ones after it: the device does
        /// not answer.
        /// </summary>
        public void ReadRegisters(ModBusRegister[] registers, int retries, ProgressChangedEventHandler status_change)
        {
            for (int i = 0; i < registers.Length; i++)
            {
                ModBusRegister reg = registers[i];
                try
                {
                    DateTime source = DateTime.Now;
                    object value = Retry(retries, () => ReadRegister(reg, out source));
                    reg.SetRead(value, null, source);
                }
                catch (IOException ex)
                {
                    for (int j = i; j < registers.Length; j++)
                        registers[j].SetRead(null, ex, DateTime.Now);
                    return;
                }
                catch (Exception ex)
                {
                    reg.SetRead(null, ex, DateTime.Now);
                }
                if (status_change != null)
                    status_change(this, new ProgressChangedEventArgs((i + 1) * 100 / registers.Length, reg));
            }
        }

        private object ReadRegister(ModBusRegister reg, out DateTime source)
        {
            if (!string.IsNullOrEmpty(reg.Storage))
            {
                // reply: address, function, storage, part (2), response info, byte count (2), data
                byte[] ms = m_protocol.GetMassStorage((MassStorageStorage)Enum.Parse(typeof(MassStorageStorage), reg.Storage), MassStorageCommand.Exact, 0, out source);
                if (ms.Length < 8)
                    throw new IOException("Mass storage reply too short");
                int count = (ms[6] << 8) | ms[7];
                return ModBusProtocol.ConvertBinary(ms, reg.DotNetType, 8, Math.Min(count, ms.Length - 8), 0, m_trueBigEndian);
            }
            int registers = Math.Max(reg.NumberOfRegisters, 1);
            byte[] data = m_protocol.GetRegister(reg.Address, registers, out source);
            if (data == null || data.Length < registers * 2)
                throw new IOException("Too few register bytes received");
            int offset = reg.HalfAddress ? 1 : 0;
            return ModBusProtocol.ConvertBinary(data, reg.DotNetType, offset, registers * 2 - offset, reg.Bitmask, m_trueBigEndian);
        }

        #endregion

        #region Write

        /// <summary>
        /// Writes each register's WaitingWrite. A masked (sub-)register is read first and only its
        /// bits change. The outcome lands in LastWrite; a failed register does not stop the others.
        /// </summary>
        public void WriteRegisters(ModBusRegister[] registers, int retries, ProgressChangedEventHandler status_change)
        {
            for (int i = 0; i < registers.Length; i++)
            {
                ModBusRegister reg = registers[i];
                object value = reg.WaitingWrite;
                try
                {
                    Retry(retries, () => { WriteRegister(reg, value); return true; });
                    reg.SetWrite(value, null);
                }
                catch (Exception ex)
                {
                    reg.SetWrite(value, ex);
                }
                reg.WaitingWrite = null;
                if (status_change != null)
                    status_change(this, new ProgressChangedEventArgs((i + 1) * 100 / registers.Length, reg));
            }
        }

        private void WriteRegister(ModBusRegister reg, object value)
        {
            int registers = Math.Max(reg.NumberOfRegisters, 1);
            byte[] data = new byte[registers * 2];
            if (reg.Bitmask != 0 || reg.HalfAddress)
            {
                DateTime source;
                byte[] current = m_protocol.GetRegister(reg.Address, registers, out source);
                Array.Copy(current, data, Math.Min(current.Length, data.Length));
            }
            if (reg.Bitmask != 0)
            {
                uint bits = Convert.ToUInt32(value is bool ? ((bool)value ? 1 : 0) : value) << reg.BitmaskShift;
                ushort word = (ushort)((((data[0] << 8) | data[1]) & ~reg.Bitmask) | (bits & reg.Bitmask));
                data[0] = (byte)(word >> 8);
                data[1] = (byte)word;
            }
            else
            {
                byte[] encoded = Encode(value, reg.DotNetType, registers * 2);
                Array.Copy(encoded, 0, data, reg.HalfAddress ? 1 : 0, Math.Min(encoded.Length, data.Length - (reg.HalfAddress ? 1 : 0)));
            }
            m_protocol.SetRegister(reg.Address, registers, data);
        }

        private void PutWord(List<byte> buf, ushort w)
        {
            buf.Add((byte)(w >> 8));
            buf.Add((byte)w);
        }

        private void PutDWord(List<byte> buf, uint d)
        {
            if (m_trueBigEndian)
            {
                PutWord(buf, (ushort)(d >> 16));
                PutWord(buf, (ushort)d);
            }
            else
            {
                PutWord(buf, (ushort)d);
                PutWord(buf, (ushort)(d >> 16));
            }
        }

        /// <summary>
        /// The reverse of ModBusProtocol.ConvertBinary for the register value types.
        /// </summary>
        private byte[] Encode(object value, Type type, int length)
        {
            List<byte> buf = new List<byte>();
            if (type == typeof(string))
            {
                byte[] text = Encoding.ASCII.GetBytes((string)value ?? "");
                buf.AddRange(text);
            }
            else if (type.IsArray)
            {
                foreach (object v in (Array)value)
                    buf.AddRange(Encode(v, type.GetElementType(), 0));
            }
            else if (type == typeof(bool))
                PutWord(buf, (ushort)((bool)value ? 1 : 0));
            else if (type == typeof(float))
                PutDWord(buf, BitConverter.ToUInt32(BitConverter.GetBytes(Convert.ToSingle(value)), 0));
            else if (type == typeof(uint) || type == typeof(int))
                PutDWord(buf, unchecked((uint)Convert.ToInt64(value)));
            else if (type == typeof(HexValue))
                PutWord(buf, ((HexValue)value).Decimal);
            else if (type == typeof(short) || type == typeof(ushort))
                PutWord(buf, unchecked((ushort)Convert.ToInt32(value)));
            else
                throw new NotSupportedException("Can't encode " + type);
            while (buf.Count < length)
                buf.Add(0);
            return buf.ToArray();
        }

        public void WriteRegistersBLOB(int startAddress, int length, byte[] data, int retries)
        {
            Retry(retries, () => { m_protocol.SetRegister(startAddress, length / 2, data); return true; });
        }

        #endregion

        #region MSE and setup authorization (next Modbus issue)

        public delegate void MseDifferenceHandler(ModBusRegister register, object monitor_value, object mse_value);

        public void ImportMSE(DRAVAVANModbusCCW ccw, string msecontent, int retries, ProgressChangedEventHandler status_change, ICollection<KeyValuePair<string, string>> statuslist, out bool authorized)
        {
            throw new NotSupportedException("MSE import comes with the next Modbus issue");
        }

        public void CompareMSE(DRAVAVANModbusCCW ccw, string msecontent, int retries, ProgressChangedEventHandler status_change, MseDifferenceHandler handler)
        {
            throw new NotSupportedException("MSE compare comes with the next Modbus issue");
        }

        public void ExportMSE(DRAVAVANModbusCCW ccw, bool factory, out string msecontent)
        {
            throw new NotSupportedException("MSE export comes with the next Modbus issue");
        }

        public static string SerializeToXmlValue(object value)
        {
            throw new NotSupportedException("MSE values come with the next Modbus issue");
        }

        public bool AuthorizeSetup(DRAVAVANModbusCCW ccw, string chf_no, string chf_version, string cht_no, string cht_version, int retries)
        {
            throw new NotSupportedException("Setup authorization comes with the next Modbus issue");
        }

        #endregion
    }
}
