/*
 * HexValue wraps a 16-bit unsigned number so it prints and parses as hexadecimal, converts
 * implicitly to and from ushort and int, and turns into two bytes. SpectrumStruct holds a spectrum
 * record's header fields plus a fixed-size sample array for marshaling. HexValue equality,
 * ordering and hashing use the numeric value, while SpectrumStruct equality and hashing use
 * SpectrumNo alone.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace ModBusCommunication
{
    [TypeConverter(typeof(HexConverter))]
    public struct HexValue : IComparable, IFormattable, IConvertible, IComparable<HexValue>, IEquatable<HexValue>
    {
        /// <summary>
        /// Static, so one setting is shared by every HexValue; it affects ToString() and
        /// ToString(IFormatProvider) but not ToString(bool).
        /// </summary>
        public static bool UsePrefix = true;

        public ushort Decimal;

        public override int GetHashCode() { return this.Decimal.GetHashCode(); }
        /// <summary>
        /// A HexValue argument is unwrapped to its ushort first; any other boxed type, even an int
        /// of the same value, makes ushort.Equals return false.
        /// </summary>
        public override bool Equals(object obj) { if (obj is HexValue) obj = ((HexValue)obj).Decimal; return this.Decimal.Equals(obj); }
        /// <summary>
        /// No zero padding: 255 gives "0xFF" or "FF", and 5 gives "0x5" or "5".
        /// </summary>
        public override string ToString() { return UsePrefix ? "0x" + this.Decimal.ToString("X") : this.Decimal.ToString("X"); }
        public string ToString(bool use_prefix) { return use_prefix ? "0x" + this.Decimal.ToString("X") : this.Decimal.ToString("X"); }
        public static HexValue Parse(string str)
        {
            HexValue hex = new HexValue();
            // Null or empty input yields a zero value instead of throwing.
            if (string.IsNullOrEmpty(str)) return hex;

            // Convert.ToUInt16 with base 16 accepts a leading "0x", so other input gets one
            // prepended: "1F" becomes "0x1F" and parses to 31. Anything above FFFF throws
            // OverflowException.
            if (str.StartsWith("0x"))
                hex.Decimal = Convert.ToUInt16(str, 16);
            else
                hex.Decimal = Convert.ToUInt16("0x" + str, 16);

            return hex;
        }

        public byte[] ToArray()
        {
            // GetBytes uses machine byte order; swapping the two bytes puts the high byte first on
            // a little-endian machine, so 0x1234 becomes {0x12, 0x34}.
            byte[] buf = BitConverter.GetBytes(this.Decimal);
            byte h = buf[0];
            buf[0] = buf[1];
            buf[1] = h;
            return buf;
        }

        /// <summary>
        /// After unwrapping, ushort.CompareTo returns 1 for null and throws ArgumentException for
        /// any other non-ushort argument.
        /// </summary>
        public int CompareTo(object obj) { if (obj is HexValue) obj = ((HexValue)obj).Decimal; return this.Decimal.CompareTo(obj); }
        /// <summary>
        /// Formats the raw number with the given format string and never adds the prefix.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) { return this.Decimal.ToString(format, formatProvider); }
        public TypeCode GetTypeCode() { return TypeCode.Object; }
        public bool ToBoolean(IFormatProvider provider) { return Convert.ToBoolean(this.Decimal, provider); }
        public byte ToByte(IFormatProvider provider) { return Convert.ToByte(this.Decimal, provider); }
        public char ToChar(IFormatProvider provider) { return Convert.ToChar(this.Decimal, provider); }
        public DateTime ToDateTime(IFormatProvider provider) { return Convert.ToDateTime(this.Decimal, provider); }
        public decimal ToDecimal(IFormatProvider provider) { return Convert.ToDecimal(this.Decimal, provider); }
        public double ToDouble(IFormatProvider provider) { return Convert.ToDouble(this.Decimal, provider); }
        public Int16 ToInt16(IFormatProvider provider) { return Convert.ToInt16(this.Decimal, provider); }
        public Int32 ToInt32(IFormatProvider provider) { return Convert.ToInt32(this.Decimal, provider); }
        public Int64 ToInt64(IFormatProvider provider) { return Convert.ToInt64(this.Decimal, provider); }
        public sbyte ToSByte(IFormatProvider provider) { return Convert.ToSByte(this.Decimal, provider); }
        public float ToSingle(IFormatProvider provider) { return Convert.ToSingle(this.Decimal, provider); }
        /// <summary>
        /// Ignores the provider and returns the same text as ToString(), so the result depends on
        /// UsePrefix.
        /// </summary>
        public string ToString(IFormatProvider provider) { return this.ToString(); }
        public object ToType(Type conversionType, IFormatProvider provider) { return Convert.ChangeType(this.Decimal, conversionType, provider); }
        public UInt16 ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(this.Decimal, provider); }
        public UInt32 ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(this.Decimal, provider); }
        public UInt64 ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(this.Decimal, provider); }

        public int CompareTo(HexValue other) { return this.Decimal.CompareTo(other.Decimal); }
        public bool Equals(HexValue other) { return this.Decimal.Equals(other.Decimal); }
        public static implicit operator HexValue(UInt16 value) { HexValue v; v.Decimal = value; return v; }
        /// <summary>
        /// Only the low 16 bits are kept in an unchecked context, so 65536 becomes 0 and -1 becomes
        /// 0xFFFF.
        /// </summary>
        public static implicit operator HexValue(int value) { HexValue v; v.Decimal = (ushort)value; return v; }        
        public static implicit operator UInt16(HexValue value) { return value.Decimal; }
    }

    public struct SpectrumStruct
    {
        public ushort HeaderVersion;
        public ushort SpectrumNo;
        public ushort TransducerOne;
        public ushort TransducerTwo;
        public ushort SpLogStatus;
        public ushort SpectrumType; //0 : source; 1: differential
        public ushort WindowType; //0: rectangle; 1: Blackman-Harris
        public ushort ValidLines; //total 1024 lines
        public ushort AveragingType; //0: none; 1: moving avg; 2: exponantial avg; 3: peak-hold   
        public ushort NoOfAverages; // averaging times  
        public ushort Parameter; //for partial disch source: 0:dv/dt; UINT_12:1pc; UINT_10: 8.12 V/BinUnit       
        public ushort FFTSetupTableCHTn; //CHT number for FFT Setup data table     
        public ushort FFTSetupTableCHTv; //CHT version for FFT Setup data table
        public ushort FFTSetupIdx;   //FFT Setup 參數使用第幾套
        public float k1_factor;         //k1 factor        
        public float k2_factor;         //k2 factor
        public ushort FreqDet1pin;      //Frequency Detection 1 pin
        public ushort FreqDet1val;      //Frequency Detection 1 value
        public ushort FreqDet2pin;      //Frequency Detection 2 pin
        public ushort FreqDet2val;      //Frequency Detection 2 value
        public float Dfx;               //x-axis (freq/bin) Resol        
        public ushort OffsetX;          //X軸起始偏移bin        
        public ushort FFT1Index;        //FFT index                
        public ushort FFT2Index;        //FFT index range (0 ~ 511 bin)        
        public ushort Decimation;       //Decimation Factor: 1, 25, 48
        public ushort ZoomFreq;         //Zoom in Frequency (KHz)
        public ushort AvgMode;          //dB MaxHold or Linear MaxHold: 0=dB Mode; 1=Linear Mode

        /// <summary>
        /// When marshaled, the array is laid out inline as exactly 400 shorts. In a struct created
        /// with new, the field starts as null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400)]
        public short[] Spectrum;

        /// <summary>
        /// Only SpectrumNo is compared, so two records with the same number but different data
        /// count as equal. GetHashCode below matches this rule.
        /// </summary>
        public override bool Equals(Object ob)
        {
            if (ob is SpectrumStruct)
            {
                SpectrumStruct p = (SpectrumStruct)ob;
                return p.SpectrumNo == SpectrumNo;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return SpectrumNo.GetHashCode();
        }
    }


}
