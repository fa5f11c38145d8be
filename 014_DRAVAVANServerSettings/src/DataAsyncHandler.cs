/*
 * Delegate for pushed data, carrying the bytes from offset for length and a source timestamp.
 */
using System;

namespace DRAVAVAN.ServerSettings
{
	public delegate void DataAsyncHandler(IOpcAutonomousEventTransport sender, byte[] data, int offset, int length, DateTime source);
}
