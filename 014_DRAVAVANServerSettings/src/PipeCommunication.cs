using System.IO;
using System.IO.Pipes;

namespace DRAVAVAN.ServerSettings
{
    /// <summary>
    /// A client of a local named pipe (under Mono a Unix socket), used in place of a serial port.
    /// </summary>
    public class PipeCommunication : StreamTransport
    {
        private const int CONNECT_TIMEOUT_MS = 3000;

        private string m_name;

        public PipeCommunication(string name)
        {
            m_name = name;
        }

        protected override string Name
        {
            get { return m_name; }
        }

        protected override Stream OpenStream()
        {
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", m_name, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                pipe.Connect(CONNECT_TIMEOUT_MS);
                return pipe;
            }
            catch
            {
                pipe.Dispose();
                throw;
            }
        }
    }
}
