// Stands in for the network configuration structures of the Hik device SDK's .NET wrapper
// (network, Ethernet, address and RTSP): only the members
// the settings converters use, as value types with array and field members like the P/Invoke ones.
namespace SdkWrapper.Hik
{
    public struct NetDvrIpAddr
    {
        public string IpV4;
    }
    public struct NetDvrEthernetV30
    {
        public NetDvrIpAddr DVRIP;
        public NetDvrIpAddr DVRIPMask;
        public ushort DVRPort;
    }
    public struct NetDvrNetCfgV30
    {
        /// <summary>One entry per network interface.</summary>
        public NetDvrEthernetV30[] EtherNet;
        public NetDvrIpAddr GatewayIpAddr;
        public NetDvrIpAddr DnsServer1IpAddr;
        public NetDvrIpAddr DnsServer2IpAddr;
        public ushort HttpPortNo;
        public byte UseDhcp;
    }
    public struct NetDvrRtspCfg
    {
        public ushort Port;
    }
}
