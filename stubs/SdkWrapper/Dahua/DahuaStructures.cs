// Stands in for the network configuration structures of the Dahua device SDK's .NET wrapper
// (network, Ethernet, DNS and RTSP): only the members the settings
// converters use, as value types with array and field members like the P/Invoke ones.
namespace SdkWrapper.Dahua
{
    public struct DhEthernet
    {
        /// <summary>bit 0: entry valid; bit 1: DHCP on.</summary>
        public byte Valid;
        public string DevIPAddr;
        public string DevIPMask;
        public string GatewayIP;
    }
    public struct DhdevNetCfg
    {
        /// <summary>One entry per network interface.</summary>
        public DhEthernet[] EtherNet;
        public ushort TcpMaxConnectNum;
        public ushort TcpPort;
        public ushort HttpPort;
    }
    public struct DhdevDnsCfg
    {
        public string PrimaryIp;
        public string SecondaryIp;
    }
    public struct DhdevRtspCfg
    {
        public ushort Port;
    }
}
