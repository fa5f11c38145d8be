// Stand-in for the Azure Service Bus relay (sb:// urls): no relay can be reached here, so this
// link refuses to connect. The listing of ports (GetPorts, AzurePort.Ports.cs) asks the relay
// stand-in in stubs/AzureRelay.
using System;
using System.IO;

namespace DRAVAVAN.ServerSettings
{
    public partial class AzurePort : StreamTransport
    {
        private string m_url;

        public AzurePort(string url, int port, int retries, int timeout)
        {
            m_url = url + ":" + port;
        }

        protected override string Name
        {
            get { return m_url; }
        }

        protected override Stream OpenStream()
        {
            throw new IOException("No service bus relay at " + m_url + " (stand-in)");
        }
    }
}
