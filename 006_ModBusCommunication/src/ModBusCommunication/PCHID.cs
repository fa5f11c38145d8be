/*
 * Device identification record: type, revision, serial number, ID characters, update bytes and
 * flags.
 */
using System;

namespace ModBusCommunication
{
    public struct PCHID
    {
        public ushort dravavanType;
        public ushort HwRev; //DRAVAVAN harware revision
        public UInt32 SerialNumber;
        /// <summary>
        /// No MarshalAs size, unlike FWInfo's arrays; its length is whatever the filler assigns.
        /// </summary>
        public char[] ID;
        public byte UpdateInformation;
        public byte UpdateVersion;
        public bool IsInUpdate;
        public bool DRAVAVANInformation;
        public bool IsTestVersion;
        public bool IsSimulation;
        public ushort CCW;
        public ushort BabyBoardConfigAddress;
    }
}
