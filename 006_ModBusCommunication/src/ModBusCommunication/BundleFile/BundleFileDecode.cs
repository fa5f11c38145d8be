using System;
using System.IO;
using System.Text;

namespace ModBusCommunication.BundleFile
{
    /// <summary>
    /// Decoding of firmware bundle files. The layout is the plainest one BundleHeader and
    /// UploadPart describe (integers little-endian, texts ASCII padded with zeros):
    /// header (50 bytes): bundleType, bundleVersion, ccw (u16 each), date (Int64 DateTime
    /// ticks), user (32 chars), part count n (u16), description length d (u16);
    /// then the description (d chars), then n part records of 50 bytes: flags (u16, bit0
    /// ulActive, bit1 ulUplState), ulNo, ulohDescr, ulshDescr, ulsubI, ulCHTtype, ulVers (u16
    /// each), ulSize (i32), ulProcTyp, ulBordTyp (u16 each), ulCoStart, ulCoLength, ulDaStart,
    /// ulDaLength, ulCfStart, ulCfLength (i32 each), DataOffset (u32, from the bundle's start);
    /// then the parts' data. The code, data and configuration starts count from the part's data.
    /// </summary>
    public static class BundleFileDecode
    {
        public const int HeaderSize = 50;
        public const int PartSize = 50;

        /// <summary>
        /// Decodes the bundle of length bytes at offset; the parts' DataOffset counts from the
        /// start of buffer. info is the bundle's description.
        /// </summary>
        public static void Decode(byte[] buffer, int offset, int length, out BundleHeader header, out UploadPart[] parts, out string info)
        {
            DecodeHeader(buffer, offset, out header);
            int count = BitConverter.ToUInt16(buffer, offset + 46);
            int description = BitConverter.ToUInt16(buffer, offset + 48);
            if (length < HeaderSize + description + count * PartSize || offset + length > buffer.Length)
                throw new InvalidDataException("Bundle too short for its " + count + " parts");
            info = Encoding.ASCII.GetString(buffer, offset + HeaderSize, description);
            parts = new UploadPart[count];
            for (int i = 0; i < count; i++)
            {
                int p = offset + HeaderSize + description + i * PartSize;
                ushort flags = BitConverter.ToUInt16(buffer, p);
                parts[i].ulActive = (flags & 1) != 0;
                parts[i].ulUplState = (flags & 2) != 0;
                parts[i].ulNo = BitConverter.ToUInt16(buffer, p + 2);
                parts[i].ulohDescr = BitConverter.ToUInt16(buffer, p + 4);
                parts[i].ulshDescr = BitConverter.ToUInt16(buffer, p + 6);
                parts[i].ulsubI = BitConverter.ToUInt16(buffer, p + 8);
                parts[i].ulCHTtype = BitConverter.ToUInt16(buffer, p + 10);
                parts[i].ulVers = BitConverter.ToUInt16(buffer, p + 12);
                parts[i].ulSize = BitConverter.ToInt32(buffer, p + 14);
                parts[i].ulProcTyp = BitConverter.ToUInt16(buffer, p + 18);
                parts[i].ulBordTyp = BitConverter.ToUInt16(buffer, p + 20);
                parts[i].ulCoStart = BitConverter.ToInt32(buffer, p + 22);
                parts[i].ulCoLength = BitConverter.ToInt32(buffer, p + 26);
                parts[i].ulDaStart = BitConverter.ToInt32(buffer, p + 30);
                parts[i].ulDaLength = BitConverter.ToInt32(buffer, p + 34);
                parts[i].ulCfStart = BitConverter.ToInt32(buffer, p + 38);
                parts[i].ulCfLength = BitConverter.ToInt32(buffer, p + 42);
                parts[i].DataOffset = (uint)offset + BitConverter.ToUInt32(buffer, p + 46);
            }
        }

        public static void DecodeHeader(byte[] buffer, int offset, out BundleHeader header)
        {
            if (buffer == null || offset < 0 || offset + HeaderSize > buffer.Length)
                throw new InvalidDataException("Bundle shorter than its header");
            header = new BundleHeader();
            header.bundleType = BitConverter.ToUInt16(buffer, offset);
            header.bundleVersion = BitConverter.ToUInt16(buffer, offset + 2);
            header.ccw = BitConverter.ToUInt16(buffer, offset + 4);
            header.date = new DateTime(BitConverter.ToInt64(buffer, offset + 6));
            header.user = Encoding.ASCII.GetString(buffer, offset + 14, 32).TrimEnd('\0');
        }

        /// <summary>
        /// The description of the bundle at the start of buffer; empty when buffer holds less
        /// than the header and the description.
        /// </summary>
        public static void DecodeBundleDescription(byte[] buffer, out string description)
        {
            description = "";
            if (buffer == null || buffer.Length < HeaderSize)
                return;
            int length = BitConverter.ToUInt16(buffer, 48);
            if (HeaderSize + length <= buffer.Length)
                description = Encoding.ASCII.GetString(buffer, HeaderSize, length);
        }
    }
}
