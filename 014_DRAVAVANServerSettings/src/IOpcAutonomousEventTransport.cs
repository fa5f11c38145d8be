/*
 * A transport that adds events which push received data and errors to subscribers.
 */
using System;

namespace DRAVAVAN.ServerSettings
{
	public interface IOpcAutonomousEventTransport : IOpcTransport, IDisposable, IEquatable<IOpcTransport>
	{
		event DataAsyncHandler DataRecieved;
		event ErrorAsyncHandler ErrorRecieved;
	}
}
