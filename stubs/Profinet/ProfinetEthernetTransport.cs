// Stand-in for the Profinet stack's raw Ethernet transport (DCP and RT frames captured and sent
// through WinPcap). Nothing is captured or sent: the only station on this wire is the stand-in
// device (StandInDevice), present when the opened interface is the loopback one.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Profinet.DCP;
using Profinet.RT;

namespace Profinet
{
    public class ConnectionInfoEthernet
    {
        public PhysicalAddress Source;
        public ConnectionInfoEthernet(PhysicalAddress source)
        {
            Source = source;
        }
    }
    public class ProfinetEthernetTransport
    {
        public delegate void OnDcpMessageHandler(ConnectionInfoEthernet sender, ServiceIds service_id, uint xid, ushort response_delay_factor, Dictionary<BlockOptions, object> blocks);
        public delegate void OnCyclicMessageHandler(ConnectionInfoEthernet sender, ushort CycleCounter, DataStatus DataStatus, TransferStatus TransferStatus, Stream data, int data_length);
        public event OnDcpMessageHandler OnDcpMessage;
        public event OnCyclicMessageHandler OnCyclicMessage;
        private StandInDevice m_device = null;
        private uint m_xid = 0;

        /// <summary>
        /// No capture library is used; the version names the stand-in.
        /// </summary>
        public static string PcapVersion
        {
            get { return "stand-in transport (no capture library)"; }
        }
        public ProfinetEthernetTransport(NetworkInterface iface)
        {
            if (iface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
            {
                m_device = StandInDevice.Attached;
            }
        }
        /// <summary>
        /// The local interface holding the IPv4 address local_ip, or null.
        /// </summary>
        internal static NetworkInterface FindInterface(string local_ip, out UnicastIPAddressInformation address)
        {
            foreach (NetworkInterface iface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation uipi in iface.GetIPProperties().UnicastAddresses)
                {
                    if (uipi.Address.AddressFamily == AddressFamily.InterNetwork && uipi.Address.ToString() == local_ip)
                    {
                        address = uipi;
                        return iface;
                    }
                }
            }
            address = null;
            return null;
        }
        /// <summary>
        /// True when ip lies in the subnet of the local interface address local_ip.
        /// </summary>
        public static bool GetIpMatch(string local_ip, string ip)
        {
            UnicastIPAddressInformation address;
            IPAddress other;
            if (FindInterface(local_ip, out address) == null || !IPAddress.TryParse(ip, out other))
            {
                return false;
            }
            byte[] local = address.Address.GetAddressBytes();
            byte[] mask = address.IPv4Mask.GetAddressBytes();
            byte[] remote = other.GetAddressBytes();
            for (int i = 0; i < 4; i++)
            {
                if ((local[i] & mask[i]) != (remote[i] & mask[i]))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The MAC of the local interface holding local_ip, or null.
        /// </summary>
        public static PhysicalAddress GetDeviceMac(string local_ip)
        {
            UnicastIPAddressInformation address;
            NetworkInterface iface = FindInterface(local_ip, out address);
            return iface == null ? null : iface.GetPhysicalAddress();
        }
        internal StandInDevice Find(PhysicalAddress mac)
        {
            StandInDevice device = m_device;
            return device != null && device.Mac.Equals(mac) ? device : null;
        }
        internal StandInDevice Find(IPAddress ip)
        {
            StandInDevice device = m_device;
            return device != null && device.Ip.Ip.Equals(ip) ? device : null;
        }
        /// <summary>
        /// Each device on the wire answers with its name and IP; answers arrive on another
        /// thread, as from the capture.
        /// </summary>
        public void SendIdentifyBroadcast()
        {
            uint xid = ++m_xid;
            StandInDevice device = m_device;
            if (device == null)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate(object o)
                {
                    OnDcpMessageHandler handler = OnDcpMessage;
                    if (handler != null)
                    {
                        handler(new ConnectionInfoEthernet(device.Mac), ServiceIds.Identify, xid, 1, device.GetIdentifyBlocks());
                    }
                });
        }
        internal void SendCyclic(StandInDevice device, ushort cycle_counter, byte[] frame)
        {
            OnCyclicMessageHandler handler = OnCyclicMessage;
            if (handler != null)
            {
                handler(new ConnectionInfoEthernet(device.Mac), cycle_counter, DataStatus.DataValid | DataStatus.ProviderRun, TransferStatus.OK, new MemoryStream(frame), frame.Length);
            }
        }
        public void Close()
        {
            m_device = null;
        }
    }
}
