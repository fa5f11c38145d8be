using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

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

        #region MSE and setup authorization

        public delegate void MseDifferenceHandler(ModBusRegister register, object monitor_value, object mse_value);

        /// <summary>
        /// The registers of GeneralSetupAndStatus that AuthorizeSetup writes: the four numbers of
        /// the authorization, then the time stamp (year as text, MMDD and HHMM as hex digits).
        /// </summary>
        private static readonly string[] AUTH_REGISTERS = { "AuthCHFNo", "AuthCHFVersion", "AuthCHTNo", "AuthCHTVersion", "AuthYYYY", "AuthMMDD", "AuthHHMM" };

        /// <summary>
        /// An MSE file is the monitor's settings as XML: file/data with the type, ccw and version
        /// of its register definition, and file/data/response (handle "MSE" type "c" ccw, e.g.
        /// MSE1026c068x) holding one element per section, a PageN element per page (none for page
        /// 0) and one element per register with its value as text (SerializeToXmlValue).
        /// </summary>
        public void ExportMSE(DRAVAVANModbusCCW ccw, bool factory, out string msecontent)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement data = (XmlElement)doc.AppendChild(doc.CreateElement("file")).AppendChild(doc.CreateElement("data"));
            data.SetAttribute("type", ccw.CCWInfo.Type);
            data.SetAttribute("ccw", ccw.CCWInfo.CCW);
            data.SetAttribute("version", ccw.CCWInfo.Version);
            XmlElement response = (XmlElement)data.AppendChild(doc.CreateElement("response"));
            response.SetAttribute("handle", "MSE" + ccw.CCWInfo.Type + "c" + ccw.CCWInfo.CCW.Substring(0, 3) + "x");
            foreach (ModbusSection section in ccw.Sections.Values)
            {
                if (section.IsFactory && !factory)
                    continue;
                foreach (ModBusRegister reg in section.SubRegisters)
                {
                    // only settings: registers that can be written and were read without error
                    if (!IsSetting(reg) || reg.LastRead == null || reg.LastRead.Error != null || reg.LastRead.Value == null)
                        continue;
                    XmlNode parent = response.SelectSingleNode(section.Name) ?? response.AppendChild(doc.CreateElement(section.Name));
                    if (reg.PageNumber != 0)
                        parent = parent.SelectSingleNode("Page" + reg.PageNumber) ?? parent.AppendChild(doc.CreateElement("Page" + reg.PageNumber));
                    parent.AppendChild(doc.CreateElement(reg.Name)).InnerText = SerializeToXmlValue(reg.LastRead.Value);
                }
            }
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text) { Formatting = Formatting.Indented })
                doc.Save(writer);
            msecontent = text.ToString();
        }

        private static bool IsSetting(ModBusRegister reg)
        {
            return reg.Parent == null && !reg.ReadOnly && string.IsNullOrEmpty(reg.Storage) && reg.DotNetType != null;
        }

        /// <summary>
        /// The registers of msecontent with their values parsed to the register types; throws
        /// when the MSE is not one or is for another type or CCW (the first three digits count,
        /// as for the register files). A name the CCW does not know goes to unknown.
        /// </summary>
        private List<KeyValuePair<ModBusRegister, object>> ParseMSE(DRAVAVANModbusCCW ccw, string msecontent, ICollection<KeyValuePair<string, string>> unknown)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(msecontent.Substring(Math.Max(msecontent.IndexOf('<'), 0)));
            XmlElement data = (XmlElement)(doc.SelectSingleNode("file/data") ?? doc.SelectSingleNode("FILE/DATA"));
            XmlNode response = data != null ? data.SelectSingleNode("response") : null;
            if (response == null)
                throw new InvalidDataException("This is not a Modbus MSE file");
            string type = data.GetAttribute("type"), mse_ccw = data.GetAttribute("ccw");
            if (type != ccw.CCWInfo.Type || mse_ccw.Length < 3 || mse_ccw.Substring(0, 3) != ccw.CCWInfo.CCW.Substring(0, 3))
                throw new InvalidDataException("The MSE is for type " + type + " CCW " + mse_ccw + ", the monitor is type " + ccw.CCWInfo.Type + " CCW " + ccw.CCWInfo.CCW);

            Dictionary<string, ModBusRegister> settings = new Dictionary<string, ModBusRegister>();
            foreach (ModBusRegister reg in ccw.Registers)
                if (IsSetting(reg))
                    settings[reg.Section + "/Page" + reg.PageNumber + "/" + reg.Name] = reg;

            List<KeyValuePair<ModBusRegister, object>> values = new List<KeyValuePair<ModBusRegister, object>>();
            foreach (XmlNode section in response.ChildNodes)
            {
                foreach (XmlNode node in section.ChildNodes)
                {
                    bool page = node.Name.StartsWith("Page") && node.SelectSingleNode("*") != null;
                    foreach (XmlNode value in page ? (System.Collections.IEnumerable)node.ChildNodes : new XmlNode[] { node })
                    {
                        if (value.NodeType != XmlNodeType.Element)
                            continue;
                        string key = section.Name + "/Page" + (page ? node.Name.Substring(4) : "0") + "/" + value.Name;
                        ModBusRegister reg;
                        if (!settings.TryGetValue(key, out reg))
                            unknown.Add(new KeyValuePair<string, string>(key, "Unknown register"));
                        else
                            values.Add(new KeyValuePair<ModBusRegister, object>(reg, ParseXmlValue(value.InnerText, reg.DotNetType)));
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Writes the registers of the MSE; statuslist receives the ones that could not be
        /// written (name and error). authorized tells whether the MSE carried an authorization
        /// (a CHF number) that was written.
        /// </summary>
        public void ImportMSE(DRAVAVANModbusCCW ccw, string msecontent, int retries, ProgressChangedEventHandler status_change, ICollection<KeyValuePair<string, string>> statuslist, out bool authorized)
        {
            List<KeyValuePair<ModBusRegister, object>> values = ParseMSE(ccw, msecontent, statuslist);
            ModBusRegister[] registers = new ModBusRegister[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                registers[i] = values[i].Key;
                registers[i].WaitingWrite = values[i].Value;
            }
            WriteRegisters(registers, retries, status_change);
            authorized = false;
            foreach (ModBusRegister reg in registers)
            {
                if (reg.LastWrite.Error != null)
                    statuslist.Add(new KeyValuePair<string, string>(reg.Section + "." + reg.Name, reg.LastWrite.Error.Message));
                else if (reg.Name == AUTH_REGISTERS[0] && !string.IsNullOrEmpty(SerializeToXmlValue(reg.LastWrite.Value)))
                    authorized = true;
            }
        }

        /// <summary>
        /// Reads the registers of the MSE from the monitor and calls handler for each whose value
        /// differs (monitor value null when it could not be read).
        /// </summary>
        public void CompareMSE(DRAVAVANModbusCCW ccw, string msecontent, int retries, ProgressChangedEventHandler status_change, MseDifferenceHandler handler)
        {
            List<KeyValuePair<ModBusRegister, object>> values = ParseMSE(ccw, msecontent, new List<KeyValuePair<string, string>>());
            ModBusRegister[] registers = values.ConvertAll(v => v.Key).ToArray();
            ReadRegisters(registers, retries, status_change);
            foreach (KeyValuePair<ModBusRegister, object> v in values)
            {
                object monitor_value = v.Key.LastRead.Error == null ? v.Key.LastRead.Value : null;
                if (monitor_value == null || SerializeToXmlValue(monitor_value) != SerializeToXmlValue(v.Value))
                    handler(v.Key, monitor_value, v.Value);
            }
        }

        /// <summary>
        /// A register value as MSE text: hex values as hex digits, floats to full precision,
        /// arrays as their elements separated by spaces, anything else invariant.
        /// </summary>
        public static string SerializeToXmlValue(object value)
        {
            if (value == null)
                return "";
            if (value is HexValue)
                return ((HexValue)value).ToString(false);
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is bool)
                return XmlConvert.ToString((bool)value);
            if (value is Array && !(value is char[]))
            {
                List<string> items = new List<string>();
                foreach (object item in (Array)value)
                    items.Add(SerializeToXmlValue(item));
                return string.Join(" ", items.ToArray());
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The reverse of SerializeToXmlValue for a register type.
        /// </summary>
        private static object ParseXmlValue(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(HexValue))
                return HexValue.Parse(text.Trim());
            if (type == typeof(bool))
                return XmlConvert.ToBoolean(text.Trim());
            if (type.IsArray)
            {
                string[] items = text.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(ParseXmlValue(items[i], type.GetElementType()), i);
                return array;
            }
            return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the authorization of the setup: the CHF and CHT numbers and versions and the
        /// time stamp of now into their registers of GeneralSetupAndStatus. False when the CCW
        /// has no such registers or a write failed.
        /// </summary>
        public bool AuthorizeSetup(DRAVAVANModbusCCW ccw, string chf_no, string chf_version, string cht_no, string cht_version, int retries)
        {
            DateTime now = DateTime.Now;
            string[] values = { chf_no, chf_version, cht_no, cht_version, now.ToString("yyyy"), now.ToString("MMdd"), now.ToString("HHmm") };
            ModBusRegister[] registers = new ModBusRegister[AUTH_REGISTERS.Length];
            foreach (ModBusRegister reg in ccw.Registers)
            {
                int i = Array.IndexOf(AUTH_REGISTERS, reg.Name);
                if (i >= 0 && reg.Parent == null && reg.Section == "GeneralSetupAndStatus")
                    registers[i] = reg;
            }
            for (int i = 0; i < registers.Length; i++)
            {
                if (registers[i] == null)
                    return false;
                // the time stamp's month, day, hour and minute are hex digits: 12:31 is 0x1231
                registers[i].WaitingWrite = i >= 5 ? Convert.ToUInt16(values[i], 16) : ParseXmlValue(values[i], registers[i].DotNetType);
            }
            WriteRegisters(registers, retries, null);
            return Array.TrueForAll(registers, r => r.LastWrite.Error == null);
        }

        #endregion
    }
}
