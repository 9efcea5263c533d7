// Stands in for the network configuration structures of the Hik device SDK's .NET wrapper
// (NET_DVR_NETCFG_V30, NET_DVR_ETHERNET_V30, NET_DVR_IPADDR, NET_DVR_RTSPCFG): only the members
// the settings converters use, as value types with array and field members like the P/Invoke ones.
namespace SdkWrapper.Hik
{
    /// <summary>NET_DVR_IPADDR</summary>
    public struct NetDvrIpAddr
    {
        public string IpV4;
    }

    /// <summary>NET_DVR_ETHERNET_V30</summary>
    public struct NetDvrEthernetV30
    {
        public NetDvrIpAddr DVRIP;
        public NetDvrIpAddr DVRIPMask;
        public ushort DVRPort;
    }

    /// <summary>NET_DVR_NETCFG_V30</summary>
    public struct NetDvrNetCfgV30
    {
        /// <summary>MAX_ETHERNET = 2 entries.</summary>
        public NetDvrEthernetV30[] EtherNet;
        public NetDvrIpAddr GatewayIpAddr;
        public NetDvrIpAddr DnsServer1IpAddr;
        public NetDvrIpAddr DnsServer2IpAddr;
        public ushort HttpPortNo;
        public byte UseDhcp;
    }

    /// <summary>NET_DVR_RTSPCFG</summary>
    public struct NetDvrRtspCfg
    {
        public ushort Port;
    }
}
