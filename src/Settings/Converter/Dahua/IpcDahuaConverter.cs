/*
 * Converts the Dahua SDK's network, DNS and RTSP configuration structures to and from the
 * program's generic setting records. The ConvertTo extensions build a
 * MarshalDeviceSettingCollection whose records are keyed by a settings group and a field. The
 * Update extensions look up those same keys in an edited collection and copy any values they find
 * back into the native structure. Only the first Ethernet interface is read or written, and the
 * DHCP state is a single bit of its Valid byte. Each group and field pair must be registered in
 * DeviceSettingsFields, because DeviceSettingDescription throws for a pair that is not.
 */
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Dahua;

namespace JALTEVIK.BusinessLogic.Settings.Converter.Dahua
{
    /// <summary>
    /// Описывает конвертацию настроек, выгруженных из устройства типа IPC DAHUA
    /// </summary>
    public static class IpcDahuaConverter
    {
        /// <summary>
        /// Включить DHCP
        /// </summary>
        private const byte EnableDhcp = 0x02;

        /// <summary>
        /// Выключить DHCP
        /// </summary>
        private const byte DisableDhcp = 0xFD;

        #region Convert from nativeData to MarshalDeviceSettings

        /// <summary>
        /// Builds the network and connection records from the native structure. The DHCP flag is
        /// decoded from bit 0x02 of Valid: for example, Valid 0x03 masked with 0x02 gives 0x02, so
        /// DHCP reads as on, while 0x01 gives 0 and reads as off.
        /// </summary>
        public static MarshalDeviceSettingCollection ConvertTo(this DhdevNetCfg dhdevNetCfg)
        {
            // Both ConvertTo and Update use interface 0, so any other entries in EtherNet are
            // neither shown nor changed.
            const int interfaceIndex = 0;
            return new MarshalDeviceSettingCollection
                {
                    new MarshalDeviceSettingSingle<string>(new DeviceSettingDescription(DeviceSettingsType.Network, NetworkFieldType.IpVer),
                        DeviceSettingsResources.DeviceSettings_IpVersionFieldName, true)
                        {
                            // The IP version is not read from the device but always set to the
                            // IPv4 resource string. It is the only record here created with true
                            // as its third argument, and Update has no branch for it, so it is
                            // never written back.
                            Value = DeviceSettingsResources.DeviceSettings_IPv4Value
                        },
                    new MarshalDeviceSettingSingle<bool>(new DeviceSettingDescription(DeviceSettingsType.Network, NetworkFieldType.Dhcp),
                        DeviceSettingsResources.DeviceSettings_DhcpFieldName, false)
                        {
                            Value = (dhdevNetCfg.EtherNet[interfaceIndex].Valid & EnableDhcp) == EnableDhcp
                        },
                    new MarshalDeviceSettingSingle<string>(new DeviceSettingDescription(DeviceSettingsType.Network, NetworkFieldType.Ip),
                        DeviceSettingsResources.DeviceSettings_IpAddressFieldName, false)
                        {
                            Value = dhdevNetCfg.EtherNet[interfaceIndex].DevIPAddr
                        },
                    new MarshalDeviceSettingSingle<string>(new DeviceSettingDescription(DeviceSettingsType.Network, NetworkFieldType.SubnetMask),
                        DeviceSettingsResources.DeviceSettings_SubnetMaskFieldName, false)
                        {
                            Value = dhdevNetCfg.EtherNet[interfaceIndex].DevIPMask
                        },
                    new MarshalDeviceSettingSingle<string>(new DeviceSettingDescription(DeviceSettingsType.Network, NetworkFieldType.DefaultGateway),
                        DeviceSettingsResources.DeviceSettings_GatewayFieldName, false)
                        {
                            Value = dhdevNetCfg.EtherNet[interfaceIndex].GatewayIP
                        },

                     #region Connections
                     
                    new MarshalDeviceSettingSingleWithAllowedRange<ushort>(new DeviceSettingDescription(DeviceSettingsType.Connections, ConnectionFieldType.MaxConnections),
                        DeviceSettingsResources.DeviceSettings_MaxConnectionsFieldName, false)
                        {
                            SelectedValue = dhdevNetCfg.TcpMaxConnectNum
                        },
                    new MarshalDeviceSettingSingleWithAllowedRange<ushort>(new DeviceSettingDescription(DeviceSettingsType.Connections, ConnectionFieldType.TcpPort),
                        DeviceSettingsResources.DeviceSettings_TcpPortFieldName, false)
                        {
                            SelectedValue = dhdevNetCfg.TcpPort,
                            MinAllowedValue = 1025,
                            MaxAllowedValue = ushort.MaxValue
                        },
                    new MarshalDeviceSettingSingleWithAllowedRange<ushort>(new DeviceSettingDescription(DeviceSettingsType.Connections, ConnectionFieldType.HttpPort),
                        DeviceSettingsResources.DeviceSettings_HttpPortFieldName, false)
                        {
                            SelectedValue = dhdevNetCfg.HttpPort,
                            MinAllowedValue = 1,
                            MaxAllowedValue = ushort.MaxValue
                        }
                        
                     #endregion
                };
        }

        /// <summary>
        /// Exposes the RTSP port as a ranged record from 1, so the standard 554 may be kept.
        /// </summary>
        public static MarshalDeviceSettingCollection ConvertTo(this DhdevRtspCfg dhdevRtspCfg)
        {
            // Holds a single record, so a caller that needs every connection setting must merge
            // this collection with the one built from DhdevNetCfg.
            return new MarshalDeviceSettingCollection
                {
                    new MarshalDeviceSettingSingleWithAllowedRange<ushort>(new DeviceSettingDescription(DeviceSettingsType.Connections, ConnectionFieldType.RtspPort),
                        DeviceSettingsResources.DeviceSettings_RtspPortFieldName, false)
                        {
                            SelectedValue = dhdevRtspCfg.Port,
                            MinAllowedValue = 1,
                            MaxAllowedValue = ushort.MaxValue
                        }
                };
        }

        /// <summary>
        /// Copies both DNS server addresses as strings with no parsing, so whatever text the SDK
        /// holds is shown unchanged.
        /// </summary>
        public static MarshalDeviceSettingCollection ConvertTo(this DhdevDnsCfg dhdevDnsCfg)
        {
            return new MarshalDeviceSettingCollection
                {
                    new MarshalDeviceSettingSingle<string>(new DeviceSettingDescription(DeviceSettingsType.Network, NetworkFieldType.PrimaryDns),
                        DeviceSettingsResources.DeviceSettings_PrimaryDnsFieldName, false)
                        {
                            Value = dhdevDnsCfg.PrimaryIp
                        },
                    new MarshalDeviceSettingSingle<string>(new DeviceSettingDescription(DeviceSettingsType.Network, NetworkFieldType.SecondaryDns),
                        DeviceSettingsResources.DeviceSettings_SecondaryDnsFieldName, false)
                        {
                            Value = dhdevDnsCfg.SecondaryIp
                        }
                };
        }

        #endregion

        #region Update nativeData from MarshalDeviceSettings

        /// <summary>
        /// Writes back only the records that are present and have the expected generic type. If Get
        /// returns a record of another type, or nothing, the "as" cast yields null and that native
        /// field keeps its old value. The structure is returned, so callers should use the return
        /// value.
        /// </summary>
        public static DhdevNetCfg Update(this MarshalDeviceSettingCollection collection, DhdevNetCfg dhdevNetCfg)
        {
            const int interfaceIndex = 0;
            // The cast must name MarshalDeviceSettingSingle<bool>, the type that ConvertTo used
            // for this key; any other record type is skipped without an error.
            var dhcp = collection.Get(DeviceSettingsType.Network, NetworkFieldType.Dhcp) as MarshalDeviceSettingSingle<bool>;
            if (dhcp != null)
            {
                // OR sets only the DHCP bit, and AND with 0xFD, which is 0x02 inverted, clears
                // only that bit. Every other bit of Valid is preserved: with Valid 0x03, turning
                // DHCP off gives 0x01 and turning it on leaves 0x03.
                if (dhcp.Value)
                    dhdevNetCfg.EtherNet[interfaceIndex].Valid |= EnableDhcp;
                else
                    dhdevNetCfg.EtherNet[interfaceIndex].Valid &= DisableDhcp;
            }

            // Addresses are copied as given, with no format check. A null Value inside a record
            // that exists would still overwrite the native field.
            var ip = collection.Get(DeviceSettingsType.Network, NetworkFieldType.Ip) as MarshalDeviceSettingSingle<string>;
            if (ip != null)
                dhdevNetCfg.EtherNet[interfaceIndex].DevIPAddr = ip.Value;

            var mask = collection.Get(DeviceSettingsType.Network, NetworkFieldType.SubnetMask) as MarshalDeviceSettingSingle<string>;
            if (mask != null)
                dhdevNetCfg.EtherNet[interfaceIndex].DevIPMask = mask.Value;

            var gateway = collection.Get(DeviceSettingsType.Network, NetworkFieldType.DefaultGateway) as MarshalDeviceSettingSingle<string>;
            if (gateway != null)
                dhdevNetCfg.EtherNet[interfaceIndex].GatewayIP = gateway.Value;

            // The SelectedValue is copied as it is; the allowed range set by ConvertTo is not
            // enforced at this point.
            var maxcon = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.MaxConnections) as MarshalDeviceSettingSingleWithAllowedRange<ushort>;
            if (maxcon != null)
                dhdevNetCfg.TcpMaxConnectNum = maxcon.SelectedValue;

            // The 1025 minimum for the TCP port exists only on the record built by ConvertTo, and
            // a value outside it would still be stored here.
            var tcp = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.TcpPort) as MarshalDeviceSettingSingleWithAllowedRange<ushort>;
            if (tcp != null)
                dhdevNetCfg.TcpPort = tcp.SelectedValue;

            var http = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.HttpPort) as MarshalDeviceSettingSingleWithAllowedRange<ushort>;
            if (http != null)
                dhdevNetCfg.HttpPort = http.SelectedValue;
            
            // Returns the same structure it changed, which carries the edits whether the native
            // type is a struct or a class.
            return dhdevNetCfg;
        }

        /// <summary>
        /// Updates the two DNS fields independently, so a collection holding only PrimaryDns leaves
        /// SecondaryIp unchanged.
        /// </summary>
        public static DhdevDnsCfg Update(this MarshalDeviceSettingCollection collection, DhdevDnsCfg dhdevDnsCfg)
        {
            var primaryDns = collection.Get(DeviceSettingsType.Network, NetworkFieldType.PrimaryDns) as MarshalDeviceSettingSingle<string>;
            if (primaryDns != null)
                dhdevDnsCfg.PrimaryIp = primaryDns.Value;

            var secondaryDns = collection.Get(DeviceSettingsType.Network, NetworkFieldType.SecondaryDns) as MarshalDeviceSettingSingle<string>;
            if (secondaryDns != null)
                dhdevDnsCfg.SecondaryIp = secondaryDns.Value;

            return dhdevDnsCfg;
        }

        /// <summary>
        /// Uses the same key and ranged ushort record type as the DhdevRtspCfg ConvertTo, so a
        /// collection produced there round-trips.
        /// </summary>
        public static DhdevRtspCfg Update(this MarshalDeviceSettingCollection collection, DhdevRtspCfg dhdevRtspCfg)
        {
            // A missing RTSP record leaves Port unchanged rather than resetting it.
            var rtspPort = collection.Get(DeviceSettingsType.Connections, ConnectionFieldType.RtspPort) as MarshalDeviceSettingSingleWithAllowedRange<ushort>;
            if (rtspPort != null)
                dhdevRtspCfg.Port = rtspPort.SelectedValue;

            // The structure is returned for the caller to send back.
            return dhdevRtspCfg;
        }

        #endregion
    }
}
