/*
 * A transport that wraps another one and exposes the wrapped one through BaseTransport.
 */
using System;

namespace DRAVAVAN.ServerSettings
{
	public interface IOpcFacadeTransport : IOpcTransport, IDisposable, IEquatable<IOpcTransport>
	{
		IOpcTransport BaseTransport { get; }
	}
}
