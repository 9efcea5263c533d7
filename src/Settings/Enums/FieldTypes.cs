/*
 * Field identifiers within the common, network and connection settings groups. Each enum is
 * numbered from zero, and only CommonFieldType is internal.
 */
namespace JALTEVIK.BusinessLogic.Settings.Enums
{
    internal enum CommonFieldType
    {
        Name = 0
    }

    public enum NetworkFieldType
    {
        IpVer = 0,
        Dhcp = 1,
        Ip = 2,
        SubnetMask = 3,
        DefaultGateway = 4,
        PrimaryDns = 5,
        SecondaryDns = 6,
    }

    public enum ConnectionFieldType
    {
        MaxConnections = 0,
        TcpPort = 1,
        HttpPort = 2,
        RtspPort = 3
    }

}
