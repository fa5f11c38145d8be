// Stand-in for the monitor's web service gateway (SOAP over HTTP): no contract ships and no
// gateway can be reached here, so this link refuses to connect. Its version calls
// (014's SoapCommunication.Version.cs) go to the gateway stand-in in stubs/SoapGateway.
using System;
using System.IO;

namespace DRAVAVAN.ServerSettings
{
    public partial class SoapCommunication : StreamTransport
    {
        private string m_url;

        public SoapCommunication(string url, string user, string password, int retries, int timeout, int x)
        {
            m_url = url;
            m_user = user;
            m_password = password;
            m_retries = retries;
            m_timeout = timeout;
        }

        protected override string Name
        {
            get { return m_url; }
        }

        protected override Stream OpenStream()
        {
            throw new IOException("No web service gateway at " + m_url + " (stand-in)");
        }
    }
}
