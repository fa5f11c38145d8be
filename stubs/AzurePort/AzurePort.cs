// Stand-in for the Azure Service Bus relay (sb:// urls): no relay can be reached here, so this
// link refuses to connect and no ports are listed.
using System;
using System.IO;

namespace DRAVAVAN.ServerSettings
{
    public class AzurePort : StreamTransport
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

        public static string[] GetPorts(string url, DateTime since)
        {
            throw new IOException("No service bus relay at " + url + " (stand-in)");
        }
    }
}
