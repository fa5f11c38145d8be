/*
 * Fixed-layout record for one orbit recording: eighteen 16-bit header words, then sixteen floats
 * in three arrays, then 720 signed 16-bit samples, with MarshalAs fixing each array's length.
 */
using System;
using System.Runtime.InteropServices;

namespace ModBusCommunication
{
    public struct OrbitStruct
    {
	        public  UInt16      HeaderVersion;
	        public  UInt16      OrbitNo;
	        public  UInt16      RecordingMode;
	        public  UInt16      NoOffValidSamples;
	        public  UInt16      SamplingFrequency;
	        public  UInt16      LP_Filter;
	        public  UInt16      s1tic_2us;
	        public  UInt16      rpmtic_2us;
	        public  UInt16      rpmtic_50ms;
	        public  UInt16      OrbitLogStatus;

	        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
	        public  UInt16[]     probe_angles_10;
	        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
	        public  Int16[]      SampleBeforeTrigger;

	        /// <summary>
	        /// Eighteenth 16-bit word, completing the integer header at 36 bytes so the float
	        /// arrays start 4-byte aligned.
	        /// </summary>
	        public  UInt16      tbd17;

	        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
	        public  float[]      SamplingFactor;
	        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
	        public  float[]      Process;
	        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
	        public  float[]      ScalarBand;
	        /// <summary>
	        /// 720 samples take 1440 bytes; with 36 header bytes and 64 float bytes the default
	        /// sequential layout marshals to 1540 bytes.
	        /// </summary>
	        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 720)]
	          public  Int16[]     Samples;
    };
}
