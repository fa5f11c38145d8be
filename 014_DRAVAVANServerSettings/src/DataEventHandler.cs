/*
 * Delegate for write and read hooks, naming a byte slice by offset and length.
 */
namespace DRAVAVAN.ServerSettings
{
	public delegate void DataEventHandler(IOpcTransport sender, byte[] data, int offset, int length);
}
