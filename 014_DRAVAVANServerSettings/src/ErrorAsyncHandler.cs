/*
 * Delegate that reports an exception raised by an event-driven transport to its subscribers.
 */
using System;

namespace DRAVAVAN.ServerSettings
{
	public delegate void ErrorAsyncHandler(IOpcAutonomousEventTransport sender, Exception ex);
}
