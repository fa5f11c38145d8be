/*
 * Builds a transport for one monitor configuration: the communication type picks the transport
 * family, then secondary settings (USB MAC, URL scheme, port number, forced CCW value) pick the
 * exact class and constructor. CreateTransport makes the choice; CreateSharedTransport runs it and
 * wraps the result in SharedTransport. The factory keeps no state, so each call creates a new
 * transport. Any exception from a constructor reaches the caller.
 */
using DRAVAVAN.ServerSettings;
using System;

namespace Opc.Driver.IxraFen
{
    public class TransportFactory : ITransportFactory
    {
        public IOpcTransport CreateTransport(MonitorConfiguration config)
        {
            IOpcTransport transport = null;
            try
            {
                // Unspecified and any unknown type all throw NotImplementedException
                // with the configured type in the message.
                switch (config.getCommunication())
                {
                    case (CommunicationTypes.Unspecified):
                        throw new NotImplementedException("Communication type: " + config.ComType + ", not yet supported");     
                    case (CommunicationTypes.USB):
                        // A non-empty MAC takes priority; the COM port number is used only when no
                        // MAC is configured.
                        if (!string.IsNullOrEmpty(config.UsbMac))
                        {
                            transport = new UsbFtdiCommunication(config.UsbMac, config.ComBaudrate);
                        }
                        else
                        {
                            transport = new UsbFtdiCommunication(config.ComPort, config.ComBaudrate);
                        }
                        break;
                    case (CommunicationTypes.HTTP):
                        if(!string.IsNullOrEmpty(config.TcpUrl) && config.TcpUrl.StartsWith("sb://"))
                        {
                            transport = new AzurePort(config.TcpUrl, 4568, config.Retries, config.ResponseTimeoutInMilliseconds);
                        }
                        else
                        {
                            // An empty or null username or password falls back to a fixed default,
                            // so the SOAP transport always gets non-empty credentials.
                            transport = new SoapCommunication(config.TcpUrl, 
                                !string.IsNullOrEmpty(config.Username) ? config.Username : "root", 
                                !string.IsNullOrEmpty(config.Password) ? config.Password : "password", 
                                config.Retries, 
                                config.ResponseTimeoutInMilliseconds,
                                30);
                        }
                        
                        break;
                    case (CommunicationTypes.TCP):
                        transport = new TcpPort(config.TcpUrl);
                        break;
                    case (CommunicationTypes.Simulation):
                        // Simulation data is read from a "CCWs" folder beside the assembly that
                        // holds DRAVAVAN1026Specifiques, not from the working directory.
                        var offlinePath = System.IO.Path.Combine(
                                            System.IO.Path.GetDirectoryName(typeof(DRAVAVAN1026Specifiques).Assembly.Location), 
                                            "CCWs"
                                        );
                        // With ForceCCW set, the monitor is built from that value and the monitor
                        // address; otherwise it loads the fixed memory image file in the same
                        // folder.
                        if (!string.IsNullOrEmpty(config.ForceCCW))
                        {
                            // The hex text gets a "0x" prefix and is parsed in base 16, e.g. "1A"
                            // becomes 26; text that is not hex or is above FFFF throws here.
                            transport = new ModBusCommunication.OfflineMonitor(
                                Convert.ToUInt16("0x" + config.ForceCCW, 16), 
                                true, 
                                true, 
                                config.MonitorAddress, 
                                offlinePath
                               );
                        }
                        else
                        {
                            transport = new ModBusCommunication.OfflineMonitor(
                                System.IO.Path.Combine(offlinePath, "Mem0680.bin"), 
                                true, 
                                true, 
                                offlinePath
                               );
                        }

                        break;
                    case (CommunicationTypes.RS232):
                        // Port numbers of 1000 or more go to PipeCommunication under a COM-style
                        // name, e.g. 1003 gives "COM1003"; lower numbers open a real serial port.
                        if (config.ComPort >= 1000)
                        {
                            transport = new PipeCommunication("COM" + config.ComPort);
                        }
                        else
                        {
                            transport = new SerialCommunication(
                                config.ComPort,
                                (uint)config.ComBaudrate);
                        }
                        
                        break;
                    case (CommunicationTypes.RS485):
                        // Same selection as RS232: the bus type does not change which transport is
                        // built.
                        if (config.ComPort >= 1000)
                        {
                            transport = new PipeCommunication("COM" + config.ComPort);
                        }
                        else
                        {
                            transport = new SerialCommunication(
                                config.ComPort,
                                (uint)config.ComBaudrate);
                        }
                        
                        break;
                    default:
                        throw new NotImplementedException("Communication type: " + config.ComType + ", not yet supported");

                }
            }
            catch (Exception)
            {
                if (transport != null)
                {
                    transport.Close();
                }

                // The bare throw rethrows the original exception with its stack trace.
                throw;
            }

            return transport;
        }

        public IOpcTransport CreateSharedTransport(MonitorConfiguration config)
        {
            // Each call builds a new underlying transport, so two calls never share one
            // connection.
            return new SharedTransport(CreateTransport(config));
        }
    }
}
