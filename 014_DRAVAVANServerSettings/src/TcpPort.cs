/*
 * Parses the url into host and port once in the constructor, then on each Open connects with a
 * bounded wait and hands the socket to the base class as its stream.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace DRAVAVAN.ServerSettings
{
    /// <summary>
    /// A TCP client to the monitor at "host:port" (a leading "tcp://" is allowed; without a port
    /// 4568 is used). Reads wait at most their own timeout.
    /// </summary>
    public class TcpPort : StreamTransport
    {
        private const int DEFAULT_PORT = 4568;
        private const int CONNECT_TIMEOUT_MS = 5000;

        private string m_host;
        private int m_port = DEFAULT_PORT;

        public TcpPort(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentException("No tcp url given", "url");
            url = url.Trim();
            if (url.StartsWith("tcp://", StringComparison.OrdinalIgnoreCase))
                url = url.Substring("tcp://".Length);
            url = url.TrimEnd('/');
            int colon = url.LastIndexOf(':');
            if (colon > 0)
            {
                // A non-numeric port throws FormatException from the constructor.
                m_port = int.Parse(url.Substring(colon + 1));
                url = url.Substring(0, colon);
            }
            m_host = url;
        }

        protected override string Name
        {
            get { return m_host + ":" + m_port; }
        }

        protected override Stream OpenStream()
        {
            TcpClient client = new TcpClient();
            try
            {
                // The IOException thrown on timeout is caught by the general catch below, which
                // closes the client.
                if (!client.ConnectAsync(m_host, m_port).Wait(CONNECT_TIMEOUT_MS))
                    throw new IOException("Timeout connecting to " + Name);
                client.NoDelay = true;
                // The stream owns the socket, so closing the stream closes the connection.
                return new NetworkStream(client.Client, true);
            }
            catch (AggregateException ex)
            {
                client.Close();
                // Wait wraps connect failures in AggregateException; its inner exception is
                // unwrapped into an IOException carrying the name.
                throw new IOException("Couldn't connect to " + Name + ": " + ex.InnerException.Message, ex.InnerException);
            }
            catch (Exception)
            {
                client.Close();
                throw;
            }
        }
    }
}
