/*
 * Translates two Hik SDK configuration structures into the generic device setting collection and
 * back again. Each ConvertTo builds a collection from one structure and tags every entry with a
 * DeviceSettingDescription pair of category and field. The matching Update looks entries up by
 * those same pairs and copies their values onto the structure it is given. A caller converts a
 * structure, lets the entries be edited, then passes the edited collection with a structure to
 * Update. Only the first Ethernet entry is read or written, and the RTSP port sits in its own
 * structure with its own pair of methods.
 */
using System;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Hik;

namespace JALTEVIK.BusinessLogic.Settings.Converter.Hik
{
    /// <summary>
    ///     Provides utility methods to convert media server specific data (such as device settings) into
    ///     a generic device setting collection.
    /// </summary>
    public static class HikConverter
    {
        // Min value of port number, reserved ports are not allowed to use
        private const int MinPortValue = 1025;

        // Max value of port number, max port number is UInt16.MaxValue
        private const int MaxPortValue = UInt16.MaxValue;

        // Min value of HTTP and RTSP port numbers, whose standard ports (80, 554) are reserved ones
        private const int MinHttpPortValue = 1;

        /// <summary>
        ///     Converts the HIK.NetDvrNetCfgV30 into MarshalDeviceSettingCollection.
        /// </summary>
        /// <param name="netCfgV30">The net cfg v30.</param>
        /// <returns></returns>
        public static MarshalDeviceSettingCollection ConvertTo(this NetDvrNetCfgV30 netCfgV30)
        {
            // Index 0 selects the first element of EtherNet, which supplies the IP, mask and TCP
            // port; any further elements are ignored. Update uses the same index, so both
            // directions touch the same entry.
            int deviceIndex = 0;
            // Yields nine entries: the read-only IP version, the DHCP flag, five address strings
            // and two ports with ranges. A DHCP byte counts as true only when it equals 1. Each
            // category and field pair is the key that Update later passes to Get, so if the pair
            // is changed here but not there, that value stops flowing back.
            return new MarshalDeviceSettingCollection
                       {
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.IpVer),
                               DeviceSettingsResources.DeviceSettings_IpVersionFieldName,
                               isReadOnly: true)
                               {
                                   // The IP version is not read from the device; it is always the
                                   // localized IPv4 resource string. Update has no branch for it,
                                   // so it is never written back.
                                   Value = DeviceSettingsResources.DeviceSettings_IPv4Value
                               },
                           new MarshalDeviceSettingSingle<bool>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.Dhcp),
                               DeviceSettingsResources.DeviceSettings_DhcpFieldName)
                               {
                                   Value = netCfgV30.UseDhcp == 1
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.Ip),
                               DeviceSettingsResources.DeviceSettings_IpAddressFieldName)
                               {
                                   Value = netCfgV30.EtherNet[deviceIndex].DVRIP.IpV4
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.SubnetMask),
                               DeviceSettingsResources.DeviceSettings_SubnetMaskFieldName)
                               {
                                   Value = netCfgV30.EtherNet[deviceIndex].DVRIPMask.IpV4
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.DefaultGateway),
                               DeviceSettingsResources.DeviceSettings_GatewayFieldName)
                               {
                                   Value = netCfgV30.GatewayIpAddr.IpV4
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.PrimaryDns),
                               DeviceSettingsResources.DeviceSettings_PrimaryDnsFieldName)
                               {
                                   Value = netCfgV30.DnsServer1IpAddr.IpV4
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.SecondaryDns),
                               DeviceSettingsResources.DeviceSettings_SecondaryDnsFieldName)
                               {
                                   Value = netCfgV30.DnsServer2IpAddr.IpV4
                               },
                           new MarshalDeviceSettingSingleWithAllowedRange<UInt16>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Connections,
                               ConnectionFieldType.TcpPort),
                               DeviceSettingsResources.DeviceSettings_TcpPortFieldName)
                               {
                                   SelectedValue = netCfgV30.EtherNet[deviceIndex].DVRPort,
                                   MinAllowedValue = MinPortValue,
                                   MaxAllowedValue = MaxPortValue
                               },
                           new MarshalDeviceSettingSingleWithAllowedRange<UInt16>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Connections,
                               ConnectionFieldType.HttpPort),
                               DeviceSettingsResources.DeviceSettings_HttpPortFieldName)
                               {
                                   SelectedValue = netCfgV30.HttpPortNo,
                                   MinAllowedValue = MinHttpPortValue,
                                   MaxAllowedValue = MaxPortValue
                               },
                       };
        }

        /// <summary>
        ///     Converts the HIK.NetDvrRtspCfg into MarshalDeviceSettingCollection.
        /// </summary>
        /// <param name="netDvrRtspCfg">The net DVR rtsp CFG.</param>
        /// <returns></returns>
        public static MarshalDeviceSettingCollection ConvertTo(this NetDvrRtspCfg netDvrRtspCfg)
        {
            // The RTSP port is the only setting here and, like the HTTP port, may go as low as 1,
            // so it may keep its standard 554; the TCP port is limited to 1025..65535.
            return new MarshalDeviceSettingCollection
                       {
                           new MarshalDeviceSettingSingleWithAllowedRange<UInt16>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Connections,
                               ConnectionFieldType.RtspPort),
                               DeviceSettingsResources.DeviceSettings_RtspPortFieldName)
                               {
                                   // Read from the Port field of the RTSP structure;
                                   // Update(collection, NetDvrRtspCfg) finds it again through the
                                   // same Connections/RtspPort pair.
                                   SelectedValue = netDvrRtspCfg.Port,
                                   MinAllowedValue = MinHttpPortValue,
                                   MaxAllowedValue = MaxPortValue
                               },
                       };
        }

        /// <summary>
        ///     Applies changes from MarshalDeviceSettingCollection on the HIK.NetDvrNetCfgV30.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="netCfgV30">The net cfg v30.</param>
        /// <returns></returns>
        public static NetDvrNetCfgV30 Update(this MarshalDeviceSettingCollection collection, NetDvrNetCfgV30 netCfgV30)
        {
            // Must equal the index used in ConvertTo, so that the edited IP, mask and TCP port
            // land on the Ethernet entry they were read from.
            int deviceIndex = 0;

            // Every lookup uses an as cast. If Get yields nothing, or an entry of a different
            // setting type, the cast gives null and that field of netCfgV30 keeps its current
            // value. A partial collection therefore updates only the fields it holds.
            var useDhcp =
                collection.Get(DeviceSettingsType.Network, NetworkFieldType.Dhcp) as
                MarshalDeviceSettingSingle<bool>;
            if (useDhcp != null)
            {
                // Writes 1 or 0. ConvertTo treats only 1 as true, so a stored 2 is shown as false
                // and is written back as 0 whenever the DHCP entry is present.
                netCfgV30.UseDhcp = useDhcp.Value ? (byte)1 : (byte)0;
            }

            var ip = collection.Get(DeviceSettingsType.Network, NetworkFieldType.Ip) as
                     MarshalDeviceSettingSingle<string>;
            if (ip != null)
            {
                // Goes into the first Ethernet entry only; the string is stored as given, with no
                // format check here.
                netCfgV30.EtherNet[deviceIndex].DVRIP.IpV4 = ip.Value;
            }

            var subnet = collection.Get(DeviceSettingsType.Network, NetworkFieldType.SubnetMask) as
                         MarshalDeviceSettingSingle<string>;
            if (subnet != null)
            {
                // The mask goes into the same Ethernet entry as the IP. The gateway and the two
                // DNS servers below are top-level fields of the structure instead.
                netCfgV30.EtherNet[deviceIndex].DVRIPMask.IpV4 = subnet.Value;
            }

            var gateway = collection.Get(DeviceSettingsType.Network, NetworkFieldType.DefaultGateway) as
                          MarshalDeviceSettingSingle<string>;
            if (gateway != null)
            {
                // The gateway is a single field of the whole structure, not of an Ethernet entry.
                netCfgV30.GatewayIpAddr.IpV4 = gateway.Value;
            }

            var primaryDns = collection.Get(DeviceSettingsType.Network, NetworkFieldType.PrimaryDns) as
                             MarshalDeviceSettingSingle<string>;
            if (primaryDns != null)
            {
                // The primary DNS maps to DnsServer1IpAddr and the secondary DNS maps to
                // DnsServer2IpAddr, the same pairing ConvertTo uses.
                netCfgV30.DnsServer1IpAddr.IpV4 = primaryDns.Value;
            }

            var secondaryDns = collection.Get(DeviceSettingsType.Network, NetworkFieldType.SecondaryDns) as
                               MarshalDeviceSettingSingle<string>;
            if (secondaryDns != null)
            {
                netCfgV30.DnsServer2IpAddr.IpV4 = secondaryDns.Value;
            }

            var tcpPort = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.TcpPort) as
                          MarshalDeviceSettingSingleWithAllowedRange<UInt16>;
            if (tcpPort != null)
            {
                // SelectedValue is copied as stored. This method does not compare it with
                // MinAllowedValue or MaxAllowedValue, so a TCP port of 80 would be written
                // unchanged even though the range starts at 1025.
                netCfgV30.EtherNet[deviceIndex].DVRPort = tcpPort.SelectedValue;
            }

            var httpPort = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.HttpPort) as
                           MarshalDeviceSettingSingleWithAllowedRange<UInt16>;
            if (httpPort != null)
            {
                // The HTTP port is a top-level field, unlike the TCP port, which belongs to the
                // Ethernet entry.
                netCfgV30.HttpPortNo = httpPort.SelectedValue;
            }

            // Returns the parameter after the assignments. Callers should keep the returned value,
            // which carries the changes whether the SDK type is a class or a struct.
            return netCfgV30;
        }

        /// <summary>
        ///     Applies changes from MarshalDeviceSettingCollection on the HIK.NetDvrRtspCfg.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="netDvrRtspCfg">The net DVR rtsp CFG.</param>
        /// <returns></returns>
        public static NetDvrRtspCfg Update(this MarshalDeviceSettingCollection collection, NetDvrRtspCfg netDvrRtspCfg)
        {
            // The same as-cast pattern applies: a missing or differently typed RTSP entry leaves
            // Port unchanged.
            var rtspPort = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.RtspPort) as
                          MarshalDeviceSettingSingleWithAllowedRange<UInt16>;
            if (rtspPort != null)
            {
                // No range check happens here either; the stored SelectedValue is copied directly.
                netDvrRtspCfg.Port = rtspPort.SelectedValue;
            }

            // As with the network structure, the returned value is the one that carries the new
            // port.
            return netDvrRtspCfg;
        }
    }
}
