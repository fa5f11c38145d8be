// Stand-in for an Azure Service Bus relay namespace (sb://), as AzurePort.GetPorts asks it: it
// keeps the ports (monitor gateways) that listen on it with the time each last announced itself
// (POST /ports/<name>) and lists those seen since a time (GET /ports?since=<ISO 8601>), one a
// line. It serves http://127.0.0.1:port/ only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace AzureRelay
{
    public class Relay : IDisposable
    {
        private Dictionary<string, DateTime> m_ports = new Dictionary<string, DateTime>();
        private HttpListener m_listener = new HttpListener();
        private Thread m_thread;

        public Relay(int port)
        {
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            m_thread = new Thread(Serve);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        /// <summary>
        /// A port announcing itself
        /// </summary>
        public void Announce(string name)
        {
            lock (m_ports)
            {
                m_ports[name] = DateTime.UtcNow;
            }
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
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "POST" && path.StartsWith("/ports/") && path.Length > 7)
                {
                    Announce(Uri.UnescapeDataString(path.Substring(7)));
                }
                else if (context.Request.HttpMethod == "GET" && path == "/ports")
                {
                    string since = context.Request.QueryString["since"];
                    DateTime from = since != null ? DateTime.Parse(since, null, System.Globalization.DateTimeStyles.RoundtripKind).ToUniversalTime() : DateTime.MinValue;
                    StringBuilder list = new StringBuilder();
                    lock (m_ports)
                    {
                        foreach (KeyValuePair<string, DateTime> port in m_ports)
                        {
                            if (port.Value >= from) list.Append(port.Key).Append('\n');
                        }
                    }
                    byte[] reply = Encoding.UTF8.GetBytes(list.ToString());
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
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
        /// AzureRelay [port [name ...]]: serves until Enter, with the named ports listening
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9351;
            using (Relay relay = new Relay(port))
            {
                for (int i = 1; i < args.Length; i++)
                {
                    relay.Announce(args[i]);
                }
                Console.WriteLine("Service Bus relay stand-in on http://127.0.0.1:" + port + "/ (sb://127.0.0.1:" + port + "/)");
                Console.ReadLine();
            }
        }
    }
}
