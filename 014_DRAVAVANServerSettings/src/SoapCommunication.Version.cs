using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace DRAVAVAN.ServerSettings
{
    /// <summary>
    /// The version calls of a monitor's web service gateway: a SOAP 1.1 request (GetRemoteVersion0
    /// or GetRemoteVersion1) posted to the url with basic authentication; the answer's
    /// ...Result element holds the version. A call that fails on the network is tried up to
    /// retries times.
    /// </summary>
    public partial class SoapCommunication
    {
        public const string SOAP_NAMESPACE = "urn:DRAVAVAN:MonitorGateway";

        private string m_user;
        private string m_password;
        private int m_retries;
        private int m_timeout;

        public string GetRemoteVersion0()
        {
            return CallVersion("GetRemoteVersion0");
        }

        public string GetRemoteVersion1()
        {
            return CallVersion("GetRemoteVersion1");
        }

        private string CallVersion(string call)
        {
            byte[] envelope = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + call + " xmlns=\"" + SOAP_NAMESPACE + "\"/></soap:Body></soap:Envelope>");
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_url);
                    // the gateway sits on the monitors' network: reached directly, never through a proxy
                    request.Proxy = null;
                    request.Method = "POST";
                    request.ContentType = "text/xml; charset=utf-8";
                    request.Headers.Add("SOAPAction", "\"" + SOAP_NAMESPACE + "/" + call + "\"");
                    request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m_user + ":" + m_password)));
                    request.Timeout = m_timeout;
                    using (Stream body = request.GetRequestStream())
                    {
                        body.Write(envelope, 0, envelope.Length);
                    }
                    using (WebResponse response = request.GetResponse())
                    {
                        XmlDocument answer = new XmlDocument();
                        answer.Load(response.GetResponseStream());
                        XmlNode result = answer.GetElementsByTagName(call + "Result", SOAP_NAMESPACE)[0];
                        if (result == null)
                            throw new IOException("No " + call + "Result in the answer of " + m_url);
                        return result.InnerText;
                    }
                }
                catch (WebException) when (attempt < m_retries)
                {
                }
            }
        }
    }
}
