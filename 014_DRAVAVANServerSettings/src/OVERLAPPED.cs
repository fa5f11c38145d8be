/*
 * Sequential struct laid out like the Win32 OVERLAPPED record, with pointer-sized fields, for
 * P/Invoke overlapped I/O.
 */
using System;
using System.Runtime.InteropServices;

namespace DRAVAVAN.ServerSettings
{
	[StructLayout(LayoutKind.Sequential)]
	public struct OVERLAPPED
	{
		public IntPtr Internal;
		public IntPtr InternalHigh;
		public Int32 Offset;
		public Int32 OffsetHigh;
		public IntPtr hEvent;        
	}
}
