using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace DRAVAVAN.ServerSettings
{
    /// <summary>
    /// A serial port, 8 data bits, no parity, one stop bit. COM number n is "COMn" on Windows and
    /// /dev/ttyS(n-1) elsewhere.
    /// </summary>
    public class SerialCommunication : StreamTransport
    {
        private int m_com;
        private uint m_baud;

        public SerialCommunication(int com, uint baud)
        {
            m_com = com;
            m_baud = baud;
        }

        /// <summary>
        /// The COM numbers of the serial ports that exist.
        /// </summary>
        public static int[] AvailablePorts
        {
            get
            {
                List<int> ports = new List<int>();
                foreach (string name in SerialPort.GetPortNames())
                {
                    int n;
                    if (name.StartsWith("COM") && int.TryParse(name.Substring(3), out n))
                        ports.Add(n);
                    else if (name.StartsWith("/dev/ttyS") && int.TryParse(name.Substring(9), out n))
                        ports.Add(n + 1);
                }
                ports.Sort();
                return ports.ToArray();
            }
        }

        protected override string Name
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    return "/dev/ttyS" + (m_com - 1);
                return "COM" + m_com;
            }
        }

        protected override Stream OpenStream()
        {
            SerialPort port;
            // The port is opened in a finally block, which a thread abort (a program's Halt) does
            // not interrupt: an abort inside it can leave Mono's port stream with descriptor 0,
            // which its finalizer then closes (the process's standard input).
            try { }
            finally
            {
                port = new SerialPort(Name, (int)m_baud, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                port.Open();
            }
            return port.BaseStream;
        }
    }
}
