/*
 * Value type describing one upload part: active and state flags, number and type codes, a size,
 * start/length pairs for three regions, a DataOffset, and an untyped Tag.
 */
using System;

namespace ModBusCommunication.BundleFile
{
    public struct UploadPart
    {
        public bool ulActive;
        public bool ulUplState;
        public ushort ulNo;
        public ushort ulohDescr;
        public ushort ulshDescr;
        public ushort ulsubI;
        public ushort ulCHTtype;
        public ushort ulVers;
        public int ulSize;
        public ushort ulProcTyp;
        public ushort ulBordTyp;
        public int ulCoStart;
        public int ulCoLength;
        public int ulDaStart;
        public int ulDaLength;
        public int ulCfStart;
        public int ulCfLength;
        public UInt32 DataOffset;
        public Object Tag;
    };
}
