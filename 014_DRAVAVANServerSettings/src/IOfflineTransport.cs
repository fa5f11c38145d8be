/*
 * A transport keyed by a monitor address and a protocol name, which takes in a timestamped command
 * and response pair with an error code and returns a bool.
 */
using System;

namespace DRAVAVAN.ServerSettings
{
	public interface IOfflineTransport : IOpcTransport, IDisposable, IEquatable<IOpcTransport>
	{
		int MonitorAddress { get; set; }
		string ProtocolType { get; }
		bool AssimilateResponse(DateTime time, byte[] command, byte[] response, int error_code);
	}
}
