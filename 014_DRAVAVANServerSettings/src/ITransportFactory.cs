/*
 * Builds transports from a MonitorConfiguration, either as a dedicated instance or as a shared
 * one.
 */
namespace DRAVAVAN.ServerSettings
{
	public interface ITransportFactory
	{
		IOpcTransport CreateTransport(MonitorConfiguration config);
		IOpcTransport CreateSharedTransport(MonitorConfiguration config);
	}
}
