/*
 * Firmware information record: eight 16-bit words then two fixed-length char arrays, laid out for
 * marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace ModBusCommunication
{
    public struct FWInfo
    {
        public UInt16 RAM_CTRL_WORD;
        public UInt16 dravavan_type;
        public UInt16 cht_type;
        public UInt16 sw_vers;
        public UInt16 key1;
        public UInt16 key2;
        public UInt16 key3;
        public UInt16 key4;
        /// <summary>
        /// Marshalled inline as exactly 16 elements, not as a reference.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] meth;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public char[] sw_descr;

    }
}
