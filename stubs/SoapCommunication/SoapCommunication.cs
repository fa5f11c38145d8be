// Stand-in for the monitor's web service gateway (SOAP over HTTP): no contract ships and no
// gateway can be reached here, so this link refuses to connect and its version calls fail.
using System;
using System.IO;

namespace DRAVAVAN.ServerSettings
{
    public class SoapCommunication : StreamTransport
    {
        private string m_url;

        public SoapCommunication(string url, string user, string password, int retries, int timeout, int x)
        {
            m_url = url;
        }

        protected override string Name
        {
            get { return m_url; }
        }

        protected override Stream OpenStream()
        {
            throw new IOException("No web service gateway at " + m_url + " (stand-in)");
        }

        public string GetRemoteVersion0()
        {
            return OpenStream().ToString();
        }

        public string GetRemoteVersion1()
        {
            return OpenStream().ToString();
        }
    }
}
