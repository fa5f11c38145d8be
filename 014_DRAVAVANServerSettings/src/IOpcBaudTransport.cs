/*
 * Standalone interface for a settable baud rate, kept apart from IOpcTransport and stored
 * unsigned.
 */
namespace DRAVAVAN.ServerSettings
{
	public interface IOpcBaudTransport
	{
		uint Baud { get; set; }
	}
}
