using System;

namespace ModBusCommunication.BundleFile
{
    /// <summary>
    /// Decoding of firmware bundle files; it comes with the next Modbus issue (flash). Until then
    /// every call says so.
    /// </summary>
    public static class BundleFileDecode
    {
        public static void Decode(byte[] buffer, int offset, int length, out BundleHeader header, out UploadPart[] parts, out string info)
        {
            throw new NotSupportedException("Bundle files come with the next Modbus issue");
        }

        public static void DecodeHeader(byte[] buffer, int offset, out BundleHeader header)
        {
            throw new NotSupportedException("Bundle files come with the next Modbus issue");
        }

        public static void DecodeBundleDescription(byte[] buffer, out string description)
        {
            throw new NotSupportedException("Bundle files come with the next Modbus issue");
        }
    }
}
