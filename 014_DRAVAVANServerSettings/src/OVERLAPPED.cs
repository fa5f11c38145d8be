using System;
using System.Runtime.InteropServices;

namespace DRAVAVAN.ServerSettings
{
	/// <summary>
	/// Sequential layout keeps field order fixed so the struct matches a native layout in interop.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct OVERLAPPED
	{
		public Int32 Internal;
		public Int32 InternalHigh;
		public Int32 Offset;
		public Int32 OffsetHigh;
		public IntPtr hEvent;        
	}
}
