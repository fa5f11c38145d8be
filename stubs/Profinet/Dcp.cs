// Stand-in for the DCP types of the Profinet stack (namespace Profinet.DCP): the service and
// block numbers of the Profinet DCP specification and the blocks the GUI reads and writes.
using System.Net;

namespace Profinet.DCP
{
    public enum ServiceIds
    {
        Identify = 5,
    }
    public enum BlockOptions
    {
        IpParameter = 0x0102,
        NameOfStation = 0x0202,
    }
    public enum BlockInfo
    {
        IpSet = 1,
    }
    public class IpInfo
    {
        public BlockInfo Info;
        public IPAddress Ip;
        public IPAddress SubnetMask;
        public IPAddress Gateway;
        public IpInfo(BlockInfo info, string ip, string subnet_mask, string gateway)
        {
            Info = info;
            Ip = IPAddress.Parse(ip);
            SubnetMask = IPAddress.Parse(subnet_mask);
            Gateway = IPAddress.Parse(gateway);
        }
    }
    public class DeviceIdInfo
    {
        public ushort VendorId;
        public ushort DeviceId;
        public DeviceIdInfo(ushort vendor_id, ushort device_id)
        {
            VendorId = vendor_id;
            DeviceId = device_id;
        }
    }
}

namespace Profinet.RT
{
    [System.Flags]
    public enum DataStatus
    {
        DataValid = 0x04,
        ProviderRun = 0x10,
    }
    public enum TransferStatus
    {
        OK = 0,
    }
}
