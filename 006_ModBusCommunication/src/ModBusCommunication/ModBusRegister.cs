/*
 * Describes one Modbus register read from a configuration XML node: where it sits (address,
 * half-address flag, bitmask, page, section), how it may be accessed, and which .NET and OPC data
 * types its type string maps to. Parse builds an instance from the node's attributes, and SortKey
 * then drives ordering, equality and hashing, so registers in sorted or hashed collections are
 * told apart only by location. The object also holds the most recent read, write and subscription
 * results, which other internal code records through SetRead, SetWrite and ClearLastReadWrite.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Globalization;

namespace ModBusCommunication
{
    /// <summary>
    /// Sorting a list of registers uses SortKey through the explicit CompareTo, so the order is
    /// section, then page, then address, then bitmask.
    /// </summary>
    public class ModBusRegister: System.IComparable<ModBusRegister>,IModbusRegisterContainer
    {
        public string Name { get; set; }

        /// NoRegs=
        public int NumberOfRegisters { get; set; }

        /// type=
        public string Type { get; set; }

        /// StartReg=
        public ushort Address
        {
            get;
            set;
        }
        /// <summary>
        /// if true, add 0.5 to the address
        /// </summary>
        public bool HalfAddress { get; set; }

        /// 	BITMASK=
        public ushort Bitmask { get; set; }
        /// <summary>
        /// shift for the bitmask, if the first bit is not on
        /// </summary>
        public ushort BitmaskShift
        {
            // Gives the position of the lowest set bit, so a masked value can be shifted down to
            // bit 0. For Bitmask 0x0008 the loop tests mask 2 (shift 2) and mask 4 (shift 3), then
            // mask 8 matches, giving 3; a mask with bit 0 set, or no mask, gives 0.
            get
            {
                if ((Bitmask & 1) == 1 || Bitmask == 0) return 0;
                UInt32 mask = 1;
                ushort shift = 1;
                while ((Bitmask & (mask *= 2)) == 0)
                    shift++;
                return shift;
            }
        }

        public object Tag { get; set; }

        public string Storage { get; set; }

        public string Section { get; set; }

        public int PageNumber { get; set; }

        public string Access { get; set; }

        public object MethodValue { get; set; }

        public string EnumId { get; set; }

        public ModBusRegister Parent { get; set; }
        public List<ModBusRegister> SubRegisters { get; set; }



        //ReadOnly|WriteOnly|ReadWrite|ReadWriteLocked|ReadWriteLockedFlash|
        public bool ReadOnly {
            // Only the exact string "aReadOnly" counts; any other value, including an empty or
            // null Access, is treated as writable.
            get
            {
                return Access == "aReadOnly";
            }
        }
        public bool WriteLocked
        {
            get
            {
                // Null Access gives false; any value ending in "LockedFlash" also ends in
                // "Locked", so it is locked here too.
                return (Access != null && (Access.EndsWith("Locked") || WriteLockedOtp));
            }
        }
        public bool WriteLockedOtp
        {
            get
            {
                return Access != null && Access.EndsWith("LockedFlash");
            }
        }

        public string SortKey
        {
            get
            {
                // The bitmask suffix is added only for sub-registers with a Parent, so bit fields
                // sharing one address stay distinct. Example: section "Status", page 2, address
                // 26, parent set, bitmask 8 gives "Status/Page2/00026#8".
                return Section + "/Page" + PageNumber + "/" + Address.ToString("00000") + (Parent != null ? ("#" + Bitmask) : "");
            }
        }
        /// <summary>
        /// Snapshot of one access: the value, when it happened and the exception if it failed.
        /// </summary>
        public class DataValue
        {
            public Object Value;
            public DateTime Date;
            public Exception Error;
        }
        private DataValue m_lastRead;
        internal void SetRead(object value, Exception ex, DateTime source)
        {
            // A fresh object replaces the old one rather than changing it, so a DataValue already
            // taken from LastRead keeps its earlier contents.
            m_lastRead = new DataValue();
            m_lastRead.Error = ex;
            m_lastRead.Value = value;
            m_lastRead.Date = source;
        }
        private DataValue m_lastWrite;
        internal void SetWrite(object value, Exception ex)
        {
            m_lastWrite = new DataValue();
            m_lastWrite.Error = ex;
            m_lastWrite.Value = value;
            // Unlike SetRead, which takes the time from the caller, a write is stamped with the
            // local time at the moment it is recorded.
            m_lastWrite.Date = DateTime.Now;

        }

        public DataValue LastRead
        {
            get { return m_lastRead; }
        }

        public DataValue LastWrite
        {
            get { return m_lastWrite; }
        }
        public object WaitingWrite { get; set; }
        public object WaitingRead { get; set; }

        internal void ClearLastReadWrite()
        {
            // WaitingRead and LastSubscripedValue are left as they are; only the read and write
            // results and the pending write are dropped.
            m_lastRead = null;
            m_lastWrite = null;
            WaitingWrite = null;
        }
        public Type DotNetType
        {
            get
            {
                // Keys are lowercase because Parse lowercases Type; a Type assigned directly with
                // other casing matches nothing and gives null.
                switch (Type)
                {
                    case "tboolean":
                        return typeof(bool);

                    case "twordarray":
                        return typeof(ushort[]);
                    case "thex":
                        // Hex values are only supported in a single register; a wider one throws
                        // here, and so does anything that asks for DotNetType on it.
                        if (NumberOfRegisters > 1)
                            throw new NotImplementedException();
                        return typeof(HexValue);
                    case "tword":
                        // One register gives a scalar, more than one gives an array of words.
                        if (NumberOfRegisters == 1) return typeof(ushort);
                        return typeof(ushort[]);
                    case "tsmallint":
                        return typeof(short);
                    case "tsmallintarray":
                        return typeof(short[]);
                    case "tfloat":
                        return typeof(float);
                    case "tinteger":
                        return typeof(short); //special case for PowerCtrl register. 
                    case "tdword":
                        return typeof(UInt32);
                    case "tchar":
                        return typeof(string);
                    case "tint32":
						return typeof(int);
                    case "tint32array":
                        return typeof(int[]);
                    case "tuint32":
                        return typeof(UInt32);
                    case "tuint32array":
                        return typeof(UInt32[]);
                    case "tbitpattern":
                        if (NumberOfRegisters == 1) return typeof(ushort);
                        return typeof(ushort[]);
                    case "tpch1026c068x_spectrum_buffer":
                        return typeof(ModBusCommunication.SpectrumStruct);
                    case "tpch1046c070x_orbit_buffer":
                        return typeof(ModBusCommunication.OrbitStruct);
                }
                return null;
            }

        }
       
        static public ModBusRegister Parse(XmlNode xml, Type register_type)
        {
            try
            {
                // register_type must be ModBusRegister or a subclass with a public parameterless
                // constructor, or the cast or creation fails.
                ModBusRegister ret = (ModBusRegister)Activator.CreateInstance(register_type);
         
                ret.Name = xml.Name;
                if (xml.Attributes == null) throw new Exception("This is not valid DRAVAVAN CCW Xml");

                ret.Access = xml.Attributes["Access"] != null ? xml.Attributes["Access"].Value : "";
                // A missing NoRegs becomes 0, while a present but non-numeric value throws.
                ret.NumberOfRegisters = xml.Attributes["NoRegs"] != null ? int.Parse(xml.Attributes["NoRegs"].Value) : 0;
                ret.Type = xml.Attributes["type"] != null ? xml.Attributes["type"].Value : "";
                ret.Type = ret.Type.ToLower(); //make string comparison always lowercase

                if (xml.Attributes["StartReg"] != null)
                {
                    // A dot after the first character means a decimal address with a half step:
                    // "12.5" gives Address 12 and HalfAddress true. Otherwise the text is hex, so
                    // "1A" gives 26.
                    if (xml.Attributes["StartReg"].Value.IndexOf('.') > 0)
                    {
                        ret.Address = (ushort)(Convert.ToSingle(xml.Attributes["StartReg"].Value, CultureInfo.InvariantCulture));
                        ret.HalfAddress = true;
                    }
                    else
                    {

                        ret.Address = Convert.ToUInt16("0x" + xml.Attributes["StartReg"].Value, 16);
                    }
                }
                // Bitmask and value are also read as hex and default to 0 when absent.
                ret.Bitmask = Convert.ToUInt16("0x" + (xml.Attributes["BITMASK"] != null ? xml.Attributes["BITMASK"].Value : "0"), 16);

                ret.Storage = xml.Attributes["storage"] != null ? xml.Attributes["storage"].Value : "";
                ret.EnumId = xml.Attributes["typeId"] != null ? xml.Attributes["typeId"].Value : "";
                ret.MethodValue = Convert.ToUInt32("0x" + (xml.Attributes["value"] != null ? xml.Attributes["value"].Value : "0"), 16);
                XmlNode parentNode = xml;
                while (parentNode.ParentNode != null && parentNode.ParentNode.Name != "Monitor") parentNode = parentNode.ParentNode;
                ret.Section = parentNode.Name;

                return ret;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ModbusRegister Parse exception: " + ex.Message);
                // The error is traced and then rethrown, so callers still see the failure.
                throw;
            }
		}
        int System.IComparable<ModBusRegister>.CompareTo(ModBusRegister other)
        {
            return this.SortKey.CompareTo(other.SortKey);
        }

        public override string ToString()
        {
            return this.Name;
        }

        public override bool Equals(object obj)
        {
            ModBusRegister other = obj as ModBusRegister;
            if (other == null) return false;
            // Two registers with the same location are equal even when their names differ.
            return SortKey.Equals(other.SortKey);
        }
        public override int GetHashCode()
        {
            return SortKey.GetHashCode();
        }

        public int Index { get; set; }

        /// <summary>
        /// Starts as an empty DataValue, so unlike LastRead it is never null before the first
        /// update.
        /// </summary>
        private DataValue m_lastSubscripedValue = new DataValue();
        //this value is set by job when reading the subscribe packet. This is needed instead of the last read value, because of access 
        //conflict and it is possible that while subscribing the server is also read by someone else. 
        public DataValue LastSubscripedValue
        {
            get { return m_lastSubscripedValue; }
            set { m_lastSubscripedValue = value; }
        }

        #region datatype convert

        /// <summary>
        /// Array types give their element type here; GetArraySize supplies the length. Unknown
        /// types throw instead of returning null.
        /// </summary>
        public Opc.Types.DataTypeIds GetOpcType()
        {
            switch (this.Type)
            {
                case "tboolean":
                    return Opc.Types.DataTypeIds.Boolean;

                case "twordarray":
                    return Opc.Types.DataTypeIds.UInt16;

                case "thex":
                    return Opc.Types.DataTypeIds.String;

                case "tword":
                    return Opc.Types.DataTypeIds.UInt16;
                case "tsmallintarray":
                    return Opc.Types.DataTypeIds.Int16;
                case "tsmallint":
                    return Opc.Types.DataTypeIds.Int16;
                case "tfloat":
                    return Opc.Types.DataTypeIds.Float;
                case "tfloatarray":
                    return Opc.Types.DataTypeIds.Float;
                case "tchar":
                    return Opc.Types.DataTypeIds.String;
                case "tinteger":
                    return Opc.Types.DataTypeIds.Int16; //special case for PowerCtrl register. 
                case "tint32":
                    return Opc.Types.DataTypeIds.Int32;
                case "tuint32":
                    return Opc.Types.DataTypeIds.UInt32;
                case "tint32array":
                    return Opc.Types.DataTypeIds.Int32;
                case "tuint32array":
                    return Opc.Types.DataTypeIds.UInt32;
                case "tbitpattern":
                    if (NumberOfRegisters == 1) return Opc.Types.DataTypeIds.UInt16;
                    return Opc.Types.DataTypeIds.UInt16;
                case "tpch1026c068x_spectrum_buffer":
                    return Opc.Types.DataTypeIds.ByteString;
                case "tpch1046c070x_orbit_buffer":
                    return Opc.Types.DataTypeIds.ByteString;
            }

            throw new Exception("Don't know this type");
        }

        public int GetArraySize()
        {
            // Gives the element count for array types and -1 for scalars.
            switch (this.Type)
            {
                case "twordarray":
                    return NumberOfRegisters;
                case "tsmallintarray":
                    return NumberOfRegisters;
                case "tint32array":
                    // Each element of a 32-bit type spans two registers, and integer division
                    // drops an odd leftover: NoRegs 6 gives 3, NoRegs 5 gives 2.
                    return NumberOfRegisters/2;
                case "tuint32array":
                    return NumberOfRegisters / 2;
                case "tfloatarray":
                    return NumberOfRegisters / 2;
                case "tbitpattern":
                    // A single-register bit pattern is a scalar, matching DotNetType returning
                    // ushort for it.
                    if (NumberOfRegisters == 1) return -1;
                    return NumberOfRegisters;
                default:
                    return -1;
            }
        }

        public object ConvertOpcValuesToModBus(Opc.Types.Variant opcValue)
        {
            // Hex registers are sent as strings and parsed into HexValue; every other type takes
            // the Variant's own object conversion.
            if (this.DotNetType == typeof(HexValue))
                return HexValue.Parse((String)opcValue);
            return opcValue.ConvertToObject();
        }


        #endregion

    }

}
