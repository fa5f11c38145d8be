// Stand-in for a monitor's web service gateway (SOAP 1.1 over HTTP), as 014's
// SoapCommunication calls it: it answers GetRemoteVersion0 with its version and
// GetRemoteVersion1 with its version and build, to the user and password it is set up with
// (401 otherwise). It serves http://127.0.0.1:port/ only.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace SoapGateway
{
    public class Gateway : IDisposable
    {
        public const string SOAP_NAMESPACE = "urn:DRAVAVAN:MonitorGateway";

        public string Version = "2.1";
        public string Build = "17";
        public string User = "root";
        public string Password = "password";

        private HttpListener m_listener = new HttpListener();
        private Thread m_thread;

        public Gateway(int port)
        {
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            m_thread = new Thread(Serve);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(User + ":" + Password));
                string answer = null;
                if (context.Request.Headers["Authorization"] != expected)
                {
                    context.Response.StatusCode = 401;
                }
                else
                {
                    XmlDocument request = new XmlDocument();
                    request.Load(context.Request.InputStream);
                    XmlNode body = request.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0];
                    string call = body != null && body.FirstChild != null && body.FirstChild.NamespaceURI == SOAP_NAMESPACE ? body.FirstChild.LocalName : null;
                    if (call == "GetRemoteVersion0") answer = Version;
                    else if (call == "GetRemoteVersion1") answer = Version + "." + Build;
                    else context.Response.StatusCode = 500;
                    if (answer != null)
                    {
                        byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                            + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                            + "<" + call + "Response xmlns=\"" + SOAP_NAMESPACE + "\"><" + call + "Result>" + answer + "</" + call + "Result></" + call + "Response>"
                            + "</soap:Body></soap:Envelope>");
                        context.Response.ContentType = "text/xml; charset=utf-8";
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                    }
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            m_listener.Close();
            m_thread.Join(1000);
        }

        /// <summary>
        /// SoapGateway [port]: serves until Enter
        /// </summary>
        public static void Main(string[] args)
        {
            using (Gateway gateway = new Gateway(args.Length > 0 ? int.Parse(args[0]) : 8080))
            {
                Console.WriteLine("Web service gateway stand-in on http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8080") + "/");
                Console.ReadLine();
            }
        }
    }
}
