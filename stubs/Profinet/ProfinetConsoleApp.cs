// Stand-in for the Profinet console program whose functions the GUI calls: DCP get and set,
// flashing by Ethernet and by UART, the IO connection and cyclic output. They act on the
// stand-in device (StandInDevice) and report on the console and through ProgressChanged.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Profinet.DCP;

namespace Profinet
{
    public static class ProfinetConsoleApp
    {
        public static event ProgressChangedEventHandler ProgressChanged;
        public static string Version = "1.0 (stand-in)";
        public static ProfinetEthernetTransport Ethernet = null;
        public static string InterfaceIp = null;
        private const int FLASH_BLOCK = 4096;
        private static byte[] m_cyclic_data = new byte[0];
        private static Thread m_output_thread = null;
        private static volatile bool m_output_running = false;

        public static bool OpenProfinetEthernet(string local_ip)
        {
            ProfinetEthernetTransport ethernet = Open(local_ip);
            if (ethernet == null)
            {
                return false;
            }
            if (Ethernet != null && Ethernet != ethernet)
            {
                Ethernet.Close();
            }
            Ethernet = ethernet;
            InterfaceIp = local_ip;
            return true;
        }
        /// <summary>
        /// The open transport when it is on local_ip, otherwise a new one; null when no local
        /// interface holds local_ip.
        /// </summary>
        private static ProfinetEthernetTransport Open(string local_ip)
        {
            if (local_ip == InterfaceIp && Ethernet != null)
            {
                return Ethernet;
            }
            UnicastIPAddressInformation address;
            NetworkInterface iface = ProfinetEthernetTransport.FindInterface(local_ip, out address);
            if (iface == null)
            {
                Console.WriteLine("No interface has IP " + local_ip);
                return null;
            }
            return new ProfinetEthernetTransport(iface);
        }
        /// <summary>
        /// The device with this MAC on the interface of local_ip, or null when none answers.
        /// </summary>
        private static StandInDevice Find(string local_ip, PhysicalAddress mac)
        {
            ProfinetEthernetTransport ethernet = Open(local_ip);
            StandInDevice device = ethernet == null ? null : ethernet.Find(mac);
            if (device == null)
            {
                Console.WriteLine("No answer from " + mac);
            }
            return device;
        }
        private static void OnProgress(int percent)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(null, new ProgressChangedEventArgs(percent, null));
            }
        }
        /// <summary>
        /// Erases the flash and writes the firmware file block by block; false when the file
        /// can't be read or doesn't fit.
        /// </summary>
        private static bool Flash(StandInDevice device, string path)
        {
            byte[] firmware;
            try
            {
                firmware = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                Console.WriteLine("Couldn't read firmware: " + e.Message);
                return false;
            }
            if (firmware.Length > device.Flash.Length)
            {
                Console.WriteLine("Firmware of " + firmware.Length + " bytes doesn't fit the flash");
                return false;
            }
            Console.WriteLine("Erasing flash");
            device.EraseFlash();
            for (int offset = 0; offset < firmware.Length; offset += FLASH_BLOCK)
            {
                OnProgress((int)((long)offset * 100 / firmware.Length));
                device.WriteFlash(offset, firmware, offset, Math.Min(FLASH_BLOCK, firmware.Length - offset));
            }
            OnProgress(100);
            Console.WriteLine("Flashed " + firmware.Length + " bytes");
            return true;
        }
        public static void flash_firmware_by_ethernet(PhysicalAddress mac, IPAddress local_ip, string path)
        {
            StandInDevice device = Find(local_ip.ToString(), mac);
            if (device != null)
            {
                Flash(device, path);
            }
        }
        /// <summary>
        /// The UART line leads to the stand-in device whichever port is named.
        /// </summary>
        private static StandInDevice OpenUart(string com_port)
        {
            if (String.IsNullOrEmpty(com_port))
            {
                Console.WriteLine("No COM port given");
                return null;
            }
            Console.WriteLine("Opening " + com_port);
            return StandInDevice.Attached;
        }
        public static void flash_erase(string com_port)
        {
            StandInDevice device = OpenUart(com_port);
            if (device != null)
            {
                device.EraseFlash();
                Console.WriteLine("Flash erased");
            }
        }
        /// <summary>
        /// An unreadable serial gives Guid.Empty.
        /// </summary>
        public static Guid ParseSerial(string text)
        {
            Guid serial;
            Guid.TryParse(text, out serial);
            return serial;
        }
        /// <summary>
        /// Flashes the firmware, then gives the device its MAC (mac1), its port MACs and serial.
        /// </summary>
        public static void flash_firmware_by_uart(string com_port, string path, PhysicalAddress mac1, PhysicalAddress mac2, PhysicalAddress mac3, Guid serial)
        {
            StandInDevice device = OpenUart(com_port);
            if (device != null && Flash(device, path))
            {
                lock (device)
                {
                    device.Mac = mac1;
                    device.PortMacs = new PhysicalAddress[] { mac2, mac3 };
                    device.Serial = serial;
                }
                Console.WriteLine("MACs and serial " + serial + " written");
            }
        }
        public static void blink_led(string local_ip, PhysicalAddress mac)
        {
            StandInDevice device = Find(local_ip, mac);
            if (device != null)
            {
                Interlocked.Increment(ref device.LedBlinks);
                Console.WriteLine("LEDs of " + mac + " flashing");
            }
        }
        public static DeviceIdInfo get_device_id(string local_ip, PhysicalAddress mac)
        {
            StandInDevice device = Find(local_ip, mac);
            return device == null ? null : device.Id;
        }
        public static string get_device_name(string local_ip, PhysicalAddress mac)
        {
            StandInDevice device = Find(local_ip, mac);
            return device == null ? null : device.Name;
        }
        public static IpInfo get_device_ip(string local_ip, PhysicalAddress mac)
        {
            StandInDevice device = Find(local_ip, mac);
            return device == null ? null : device.Ip;
        }
        /// <summary>
        /// Throws TimeoutException when the device doesn't answer.
        /// </summary>
        private static StandInDevice FindForSet(string local_ip, PhysicalAddress mac)
        {
            StandInDevice device = Find(local_ip, mac);
            if (device == null)
            {
                throw new TimeoutException("No answer from " + mac);
            }
            return device;
        }
        public static void set_device_name(string local_ip, PhysicalAddress mac, string name)
        {
            StandInDevice device = FindForSet(local_ip, mac);
            lock (device)
            {
                device.Name = name;
            }
        }
        public static void set_device_ip(string local_ip, PhysicalAddress mac, IpInfo ip)
        {
            StandInDevice device = FindForSet(local_ip, mac);
            lock (device)
            {
                device.Ip = ip;
            }
        }
        public static void set_device_reset(string local_ip, PhysicalAddress mac)
        {
            StandInDevice device = Find(local_ip, mac);
            if (device != null)
            {
                device.Reset();
            }
        }
        /// <summary>
        /// Connects to the device at device_ip with this id; its input frames then arrive every
        /// cycle_ms on the transport of local_ip. The controller MAC and output cycle only go into
        /// the connect request. Throws TimeoutException when no such device answers.
        /// </summary>
        public static ProfinetUdpTransport ConnectIO(string local_ip, PhysicalAddress local_mac, string device_ip, DeviceIdInfo id, ushort cycle_ms, ushort output_cycle_ms)
        {
            ProfinetEthernetTransport ethernet = Open(local_ip);
            StandInDevice device = ethernet == null ? null : ethernet.Find(IPAddress.Parse(device_ip));
            if (device == null || device.Id.VendorId != id.VendorId || device.Id.DeviceId != id.DeviceId)
            {
                throw new TimeoutException("No connect response from " + device_ip);
            }
            return new ProfinetUdpTransport(ethernet, device, cycle_ms);
        }
        public static void DisconnectIO(ProfinetUdpTransport connection)
        {
            connection.Close();
        }
        /// <summary>
        /// A copy is kept, so later changes by the caller go out only with the next call.
        /// </summary>
        public static void SetCyclicData(byte[] data)
        {
            m_cyclic_data = (byte[])data.Clone();
        }
        /// <summary>
        /// Hands the cyclic data to the device every cycle_ms until stopped; frame_id would name
        /// the frames on a real wire.
        /// </summary>
        public static void StartCyclicOutput(PhysicalAddress mac, ushort cycle_ms, ushort frame_id)
        {
            StopCyclicOutput();
            StandInDevice device = Ethernet == null ? null : Ethernet.Find(mac);
            if (device == null)
            {
                Console.WriteLine("No answer from " + mac);
                return;
            }
            m_output_running = true;
            m_output_thread = new Thread(() =>
            {
                while (m_output_running)
                {
                    device.ReceiveOutput(m_cyclic_data);
                    Thread.Sleep(cycle_ms);
                }
            });
            m_output_thread.IsBackground = true;
            m_output_thread.Start();
        }
        public static void StopCyclicOutput()
        {
            m_output_running = false;
            if (m_output_thread != null)
            {
                m_output_thread.Join();
                m_output_thread = null;
            }
        }
    }
}
