// Stands in for the network configuration structures of the Dahua device SDK's .NET wrapper
// (DHDEV_NET_CFG, DH_ETHERNET, DHDEV_DNS_CFG, DHDEV_RTSP_CFG): only the members the settings
// converters use, as value types with array and field members like the P/Invoke ones.
namespace SdkWrapper.Dahua
{
    /// <summary>DH_ETHERNET</summary>
    public struct DhEthernet
    {
        /// <summary>bit 0: entry valid; bit 1: DHCP on.</summary>
        public byte Valid;
        public string DevIPAddr;
        public string DevIPMask;
        public string GatewayIP;
    }

    /// <summary>DHDEV_NET_CFG</summary>
    public struct DhdevNetCfg
    {
        /// <summary>DH_MAX_ETHERNET_NUM = 2 entries.</summary>
        public DhEthernet[] EtherNet;
        public ushort TcpMaxConnectNum;
        public ushort TcpPort;
        public ushort HttpPort;
    }

    /// <summary>DHDEV_DNS_CFG</summary>
    public struct DhdevDnsCfg
    {
        public string PrimaryIp;
        public string SecondaryIp;
    }

    /// <summary>DHDEV_RTSP_CFG</summary>
    public struct DhdevRtspCfg
    {
        public ushort Port;
    }
}
