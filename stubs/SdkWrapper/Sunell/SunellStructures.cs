// Stands in for the network and port parameter structures of the Sunell device SDK's .NET wrapper:
// only the members the settings converters use, as value types like the P/Invoke ones.
namespace SdkWrapper.Sunell
{
    public struct HostNetworkParam
    {
        /// <summary>1: the address is taken by DHCP.</summary>
        public byte AutoGetIpFlag;
        public string LocalIp;
        public string LocalSubnetMask;
        public string Gateway;
        public string PrimaryDNSIp;
        public string SpareDNSIp;
    }

    public struct DevicePortParam
    {
        public ushort ControlPort;
        public ushort HttpPort;
        public ushort RTSPPort;
    }
}
