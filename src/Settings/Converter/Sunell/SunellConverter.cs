/*
 * Translates two Sunell SDK structures into the generic device setting collection and back again.
 * The network addresses and DHCP flag come from HostNetworkParam, and the three ports come from
 * DevicePortParam. Each structure has its own ConvertTo and Update. Entries are keyed by the same
 * DeviceSettingDescription category and field pairs that the Hik converter uses, so a caller
 * handles both vendors through one collection shape. Update copies only the entries it finds with
 * the expected type and leaves all other fields of the given structure as they were.
 */
using System;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Sunell;

namespace JALTEVIK.BusinessLogic.Settings.Converter.Sunell
{
    /// <summary>
    ///     Provides utility methods to convert media server specific data (such as device settings) into
    ///     a generic device setting collection.
    /// </summary>
    public static class SunellConverter
    {
        // Min value of port number, reserved ports are not allowed to use
        private const int MinPortValue = 1025;

        // Max value of port number, max port number is UInt16.MaxValue
        private const int MaxPortValue = UInt16.MaxValue;

        // Min value of HTTP and RTSP port numbers, whose standard ports (80, 554) are reserved ones
        private const int MinHttpPortValue = 1;

        /// <summary>
        ///     Converts the SUNELL.HostNetworkParam into MarshalDeviceSettingCollection.
        /// </summary>
        /// <param name="hostNetworkParam">The host network param.</param>
        /// <returns></returns>
        public static MarshalDeviceSettingCollection ConvertTo(this HostNetworkParam hostNetworkParam)
        {
            // Builds seven network entries. The IP address, mask, gateway and DNS values are
            // copied as plain strings straight from the structure, and the DHCP flag is true only
            // when AutoGetIpFlag equals 1. The category and field pairs here must match the ones
            // the Update for HostNetworkParam looks up.
            return new MarshalDeviceSettingCollection
                       {
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.IpVer),
                               DeviceSettingsResources.DeviceSettings_IpVersionFieldName,
                               isReadOnly: true)
                               {
                                   // The IP version is always the localized IPv4 resource string
                                   // rather than a device value. It is read-only and has no branch
                                   // in Update, so it never flows back.
                                   Value = DeviceSettingsResources.DeviceSettings_IPv4Value
                               },
                           new MarshalDeviceSettingSingle<bool>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.Dhcp),
                               DeviceSettingsResources.DeviceSettings_DhcpFieldName)
                               {
                                   Value = hostNetworkParam.AutoGetIpFlag == 1
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.Ip),
                               DeviceSettingsResources.DeviceSettings_IpAddressFieldName)
                               {
                                   Value = hostNetworkParam.LocalIp
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.SubnetMask),
                               DeviceSettingsResources.DeviceSettings_SubnetMaskFieldName)
                               {
                                   Value = hostNetworkParam.LocalSubnetMask
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.DefaultGateway),
                               DeviceSettingsResources.DeviceSettings_GatewayFieldName)
                               {
                                   Value = hostNetworkParam.Gateway
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.PrimaryDns),
                               DeviceSettingsResources.DeviceSettings_PrimaryDnsFieldName)
                               {
                                   Value = hostNetworkParam.PrimaryDNSIp
                               },
                           new MarshalDeviceSettingSingle<string>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Network,
                               NetworkFieldType.SecondaryDns),
                               DeviceSettingsResources.DeviceSettings_SecondaryDnsFieldName)
                               {
                                   Value = hostNetworkParam.SpareDNSIp
                               }
                       };
        }

        /// <summary>
        ///     Converts the SUNELL.DevicePortParam into MarshalDeviceSettingCollection.
        /// </summary>
        /// <param name="devicePortParam">The device port param.</param>
        /// <returns></returns>
        public static MarshalDeviceSettingCollection ConvertTo(this DevicePortParam devicePortParam)
        {
            // Builds three port entries in the Connections category. The SDK ControlPort is
            // exposed under the TcpPort field, and Update maps it back the same way.
            return new MarshalDeviceSettingCollection
                       {
                           new MarshalDeviceSettingSingleWithAllowedRange<UInt16>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Connections,
                               ConnectionFieldType.TcpPort),
                               DeviceSettingsResources.DeviceSettings_TcpPortFieldName)
                               {
                                   // The control port is limited to 1025..65535, the HTTP and
                                   // RTSP ports to 1..65535, so RTSP may keep its standard 554.
                                   SelectedValue = devicePortParam.ControlPort,
                                   MinAllowedValue = MinPortValue,
                                   MaxAllowedValue = MaxPortValue
                               },
                           new MarshalDeviceSettingSingleWithAllowedRange<UInt16>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Connections,
                               ConnectionFieldType.HttpPort),
                               DeviceSettingsResources.DeviceSettings_HttpPortFieldName)
                               {
                                   SelectedValue = devicePortParam.HttpPort,
                                   MinAllowedValue = MinHttpPortValue,
                                   MaxAllowedValue = MaxPortValue
                               },
                           new MarshalDeviceSettingSingleWithAllowedRange<UInt16>(
                               new DeviceSettingDescription(
                               DeviceSettingsType.Connections,
                               ConnectionFieldType.RtspPort),
                               DeviceSettingsResources.DeviceSettings_RtspPortFieldName)
                               {
                                   SelectedValue = devicePortParam.RTSPPort,
                                   MinAllowedValue = MinHttpPortValue,
                                   MaxAllowedValue = MaxPortValue
                               }
                       };
        }

        /// <summary>
        ///     Applies changes from MarshalDeviceSettingCollection on the SUNELL.HostNetworkParam.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="hostNetworkParam">The host network param.</param>
        /// <returns></returns>
        public static HostNetworkParam Update(this MarshalDeviceSettingCollection collection,
                                              HostNetworkParam hostNetworkParam)
        {
            // Each lookup is cast with as. A missing entry, or one of a different setting type,
            // gives null, and the matching field of hostNetworkParam keeps its current value.
            var useDhcp =
                collection.Get(DeviceSettingsType.Network, NetworkFieldType.Dhcp) as
                MarshalDeviceSettingSingle<bool>;
            if (useDhcp != null)
            {
                // Writes 1 or 0. Because only 1 reads as true in ConvertTo, any other stored byte,
                // such as 2, comes back as 0 whenever the DHCP entry is present.
                hostNetworkParam.AutoGetIpFlag = useDhcp.Value ? (byte)1 : (byte)0;
            }

            var ip = collection.Get(DeviceSettingsType.Network, NetworkFieldType.Ip) as
                     MarshalDeviceSettingSingle<string>;
            if (ip != null)
            {
                // The string is stored as given; no address format check is made here.
                hostNetworkParam.LocalIp = ip.Value;
            }

            var subnet = collection.Get(DeviceSettingsType.Network, NetworkFieldType.SubnetMask) as
                         MarshalDeviceSettingSingle<string>;
            if (subnet != null)
            {
                hostNetworkParam.LocalSubnetMask = subnet.Value;
            }

            var gateway = collection.Get(DeviceSettingsType.Network, NetworkFieldType.DefaultGateway) as
                          MarshalDeviceSettingSingle<string>;
            if (gateway != null)
            {
                // The gateway is written directly into the single Gateway field; this structure
                // has no per-adapter entries.
                hostNetworkParam.Gateway = gateway.Value;
            }

            var primaryDns = collection.Get(DeviceSettingsType.Network, NetworkFieldType.PrimaryDns) as
                             MarshalDeviceSettingSingle<string>;
            if (primaryDns != null)
            {
                // The primary DNS maps to PrimaryDNSIp, and the secondary DNS below maps to
                // SpareDNSIp, mirroring ConvertTo.
                hostNetworkParam.PrimaryDNSIp = primaryDns.Value;
            }

            var secondaryDns = collection.Get(DeviceSettingsType.Network, NetworkFieldType.SecondaryDns) as
                               MarshalDeviceSettingSingle<string>;
            if (secondaryDns != null)
            {
                hostNetworkParam.SpareDNSIp = secondaryDns.Value;
            }

            // Returns the parameter after the assignments. Callers should keep the returned value,
            // which carries the changes whether the SDK type is a class or a struct.
            return hostNetworkParam;
        }

        /// <summary>
        ///     Applies changes from MarshalDeviceSettingCollection on the SUNELL.DevicePortParam.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="devicePortParam">The device port param.</param>
        /// <returns></returns>
        public static DevicePortParam Update(this MarshalDeviceSettingCollection collection,
                                             DevicePortParam devicePortParam)
        {
            // The port entries are looked up with the same as cast, so any port missing from the
            // collection keeps its current value in devicePortParam.
            var tcpPort = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.TcpPort) as
                          MarshalDeviceSettingSingleWithAllowedRange<UInt16>;
            if (tcpPort != null)
            {
                // SelectedValue is copied without a range comparison. For example, a control port
                // of 80 would be written unchanged even though its range starts at 1025.
                devicePortParam.ControlPort = tcpPort.SelectedValue;
            }

            var httpPort = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.HttpPort) as
                           MarshalDeviceSettingSingleWithAllowedRange<UInt16>;
            if (httpPort != null)
            {
                // The HTTP port goes back as stored, with the same lack of a range check.
                devicePortParam.HttpPort = httpPort.SelectedValue;
            }

            var rtspPort = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.RtspPort) as
                           MarshalDeviceSettingSingleWithAllowedRange<UInt16>;
            if (rtspPort != null)
            {
                // The RTSP entry found under the Connections/RtspPort pair is written to RTSPPort
                // unchanged.
                devicePortParam.RTSPPort = rtspPort.SelectedValue;
            }

            // The returned value is the one that holds the new ports.
            return devicePortParam;
        }
    }
}
