/*
 * Writes a baud rate into a 10xx monitor over a transport built from the given settings. The
 * arguments are checked first. The rate is then sent to BAUDRATE_REGISTER in units of 100 baud.
 * Over serial, each supported rate is tried in turn, the wanted one first, since the monitor's
 * current rate is unknown. Over TCP only one attempt is made. The first write that succeeds ends
 * the search. If every attempt fails with an IOException, a new IOException carrying the last
 * failure is thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using DRAVAVAN.ServerSettings;
using ModBusCommunication;
using Opc.Driver.IxraFen;

namespace MonitorSearch
{
    /// <summary>
    /// Sets the baud rate of a 10xx monitor's serial interface. A serial monitor is looked for at
    /// each baud rate it may be set to, the wanted one first; over TCP the rate does not matter.
    /// </summary>
    public class Fix10xxBaudrate
    {
        /// <summary>
        /// The baud rates a 10xx monitor can be set to
        /// </summary>
        public static readonly int[] Baudrates = new int[] { 9600, 19200, 38400, 57600, 115200 };

        /// <summary>
        /// The holding register with the baud rate of a 10xx monitor, in units of 100 baud
        /// </summary>
        public const int BAUDRATE_REGISTER = 0x108;

        public static void FixBaudrate(string comType, int comPort, int baudrate, string comProtocol, int address, string tcpUrl, int timeout)
        {
            MonitorConfiguration config = new MonitorConfiguration();
            config.ComType = comType;
            config.ComPort = comPort;
            config.ComProtocol = comProtocol;
            config.MonitorAddress = address;
            config.TcpUrl = tcpUrl;
            // A timeout of zero or less falls back to 1000 ms.
            config.ResponseTimeoutInMilliseconds = timeout > 0 ? timeout : 1000;
            config.Retries = 1;

            // This check also guards OrderedBaudrates, which needs its first rate to be one of
            // Baudrates.
            if (Array.IndexOf(Baudrates, baudrate) < 0)
                throw new ArgumentException("Baudrate " + baudrate + " not supported by 10xx monitors");
            if (address < 1 || address > 247)
                throw new ArgumentException("Monitor address " + address + " out of 1..247");
            if (config.getCommunication() == CommunicationTypes.Unspecified)
                throw new ArgumentException("Unknown communication type: " + comType);
            if (config.getProtocol() == CommunicationProtocols.Unspecified)
                throw new ArgumentException("Unknown communication protocol: " + comProtocol);
            if (config.getCommunication() == CommunicationTypes.TCP && string.IsNullOrEmpty(tcpUrl))
                throw new ArgumentException("No url for TCP given");

            // Big-endian register word holding the rate divided by 100: 115200 gives 1152 =
            // 0x0480, sent as 0x04, 0x80; 9600 gives 0x00, 0x60.
            byte[] value = new byte[] { (byte)((baudrate / 100) >> 8), (byte)(baudrate / 100) };
            Exception last = null;
            foreach (int tryBaudrate in config.getCommunication() == CommunicationTypes.TCP ? new int[] { baudrate } : OrderedBaudrates(baudrate))
            {
                config.ComBaudrate = tryBaudrate;
                // The transport is created after ComBaudrate is set, so each attempt opens its own
                // transport at that rate.
                IOpcTransport transport = new TransportFactory().CreateTransport(config);
                try
                {
                    transport.Open();
                    // Modbus_TCP framing gets ModBusTcpProtocol; any other protocol gets the plain
                    // ModBusProtocol.
                    ModBusProtocol modbus = config.getProtocol() == CommunicationProtocols.Modbus_TCP
                        ? new ModBusTcpProtocol(transport, (byte)address, config.ResponseTimeoutInMilliseconds, false)
                        : new ModBusProtocol(transport, (byte)address, config.ResponseTimeoutInMilliseconds, false);
                    modbus.SetRegister(BAUDRATE_REGISTER, 1, value);
                    Trace.WriteLine("Baudrate of monitor " + address + " set to " + baudrate + " (found at " + tryBaudrate + ")");
                    return;
                }
                catch (IOException ex)
                {
                    // Only IOExceptions lead to the next rate; any other exception leaves the
                    // method at once.
                    last = ex;
                }
                finally
                {
                    // Runs after both the successful return and a failure, so no transport stays
                    // open.
                    transport.Close();
                }
            }
            throw new IOException("No 10xx monitor answered on address " + address + ": " + last.Message, last);
        }

        /// <summary>
        /// Baudrates with the given rate moved to the front, the rest in their order: 38400 gives
        /// 38400, 9600, 19200, 57600, 115200.
        /// </summary>
        private static int[] OrderedBaudrates(int first)
        {
            int[] ordered = new int[Baudrates.Length];
            ordered[0] = first;
            int i = 1;
            foreach (int b in Baudrates)
            {
                if (b != first) ordered[i++] = b;
            }
            return ordered;
        }
    }
}
