/*
 * Round-trips network and connection settings for three device SDKs. Each test fills vendor
 * structs, turns them into one MarshalDeviceSettingCollection with ConvertTo and AddRange, and
 * checks the values and port ranges it reads. It then edits the collection, writes it back with
 * Update and converts the result again. Single and Port fetch and cast an entry from the Network
 * or Connections group, and Range flattens a port into selected, minimum and maximum. Edit and
 * AssertEdited are a matched pair: each test calls Edit before Update and AssertEdited on the
 * re-converted collection.
 */
using System;
using JALTEVIK.BusinessLogic.Settings.Converter.Dahua;
using JALTEVIK.BusinessLogic.Settings.Converter.Hik;
using JALTEVIK.BusinessLogic.Settings.Converter.Sunell;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Dahua;
using SdkWrapper.Hik;
using SdkWrapper.Sunell;
using Xunit;

namespace JALTEVIK.BusinessLogic.Tests
{
    public class SettingsConverterTests
    {
        /// <summary>
        /// The cast fails with InvalidCastException if T does not match the stored entry, so
        /// callers pass string for address fields and bool for Dhcp.
        /// </summary>
        private static MarshalDeviceSettingSingle<T> Single<T>(MarshalDeviceSettingCollection settings, Enum field)
        {
            return (MarshalDeviceSettingSingle<T>)settings.Get(DeviceSettingsType.Network, field);
        }

        /// <summary>
        /// Every connection field read here is a ushort setting whose SelectedValue setter checks
        /// the value against its allowed range.
        /// </summary>
        private static MarshalDeviceSettingSingleWithAllowedRange<ushort> Port(MarshalDeviceSettingCollection settings, ConnectionFieldType field)
        {
            return (MarshalDeviceSettingSingleWithAllowedRange<ushort>)settings.Get(DeviceSettingsType.Connections, field);
        }

        // Edits the IP version (read-only), DHCP, IP and HTTP port, and checks that an out-of-range port is refused.
        private static void Edit(MarshalDeviceSettingCollection settings)
        {
            var ipVer = Single<string>(settings, NetworkFieldType.IpVer);
            Assert.True(ipVer.IsReadOnly);
            // Writing the read-only IP version does not throw, but AssertEdited expects IPv4 after
            // the round trip, so this write must not reach the device structs.
            ipVer.Value = "IPv6";
            Single<bool>(settings, NetworkFieldType.Dhcp).Value = true;
            Single<string>(settings, NetworkFieldType.Ip).Value = "10.0.0.9";
            // HTTP ports start at 1, so 0 is refused; TCP ports start at 1025, so 1024 is refused,
            // matching the Range checks in each test.
            Assert.Throws<ArgumentOutOfRangeException>(() => Port(settings, ConnectionFieldType.HttpPort).SelectedValue = 0);
            Assert.Throws<ArgumentOutOfRangeException>(() => Port(settings, ConnectionFieldType.TcpPort).SelectedValue = 1024);
            Port(settings, ConnectionFieldType.HttpPort).SelectedValue = 8080;
        }

        private static void AssertEdited(MarshalDeviceSettingCollection settings)
        {
            Assert.Equal("IPv4", Single<string>(settings, NetworkFieldType.IpVer).Value);
            Assert.True(Single<bool>(settings, NetworkFieldType.Dhcp).Value);
            Assert.Equal("10.0.0.9", Single<string>(settings, NetworkFieldType.Ip).Value);
            Assert.Equal(8080, Port(settings, ConnectionFieldType.HttpPort).SelectedValue);
        }

        [Fact]
        public void HikConvertToThenUpdate()
        {
            // Two Ethernet slots are given, but the asserts only read slot 0, whose DVRPort
            // becomes the TCP port.
            var net = new NetDvrNetCfgV30 { EtherNet = new NetDvrEthernetV30[2], HttpPortNo = 80 };
            net.EtherNet[0].DVRIP.IpV4 = "10.0.0.5";
            net.EtherNet[0].DVRPort = 8000;
            net.DnsServer2IpAddr.IpV4 = "1.1.1.1";
            // RTSP lives in a separate struct, so its settings are merged with AddRange and it
            // needs its own Update call.
            var rtsp = new NetDvrRtspCfg { Port = 554 };

            var settings = net.ConvertTo();
            settings.AddRange(rtsp.ConvertTo());
            Assert.Equal("10.0.0.5", Single<string>(settings, NetworkFieldType.Ip).Value);
            Assert.Equal("1.1.1.1", Single<string>(settings, NetworkFieldType.SecondaryDns).Value);
            // TCP port 8000 is reported with bounds 1025 to 65535, while the HTTP and RTSP ports
            // have bounds 1 to 65535.
            Assert.Equal(new ushort[] { 8000, 1025, 65535 }, Range(settings, ConnectionFieldType.TcpPort));
            Assert.Equal(new ushort[] { 80, 1, 65535 }, Range(settings, ConnectionFieldType.HttpPort));
            Assert.Equal(new ushort[] { 554, 1, 65535 }, Range(settings, ConnectionFieldType.RtspPort));
            // Reselecting the current value is accepted; 0 is below the RTSP minimum of 1 and
            // throws.
            Port(settings, ConnectionFieldType.RtspPort).SelectedValue = 554;
            Assert.Throws<ArgumentOutOfRangeException>(() => Port(settings, ConnectionFieldType.RtspPort).SelectedValue = 0);
            Edit(settings);
            Port(settings, ConnectionFieldType.RtspPort).SelectedValue = 5554;

            // The value Update returns is kept, and the later checks and the second ConvertTo read
            // that value.
            net = settings.Update(net);
            rtsp = settings.Update(rtsp);
            // Setting Dhcp to true in Edit shows up in the Hik struct as UseDhcp equal to 1.
            Assert.Equal(1, net.UseDhcp);
            var again = net.ConvertTo();
            again.AddRange(rtsp.ConvertTo());
            AssertEdited(again);
            Assert.Equal(5554, Port(again, ConnectionFieldType.RtspPort).SelectedValue);
        }

        [Fact]
        public void DahuaConvertToThenUpdate()
        {
            var net = new DhdevNetCfg { EtherNet = new DhEthernet[2], TcpMaxConnectNum = 10, TcpPort = 37777, HttpPort = 80 };
            // Valid 0x01 without the 0x02 bit reads as DHCP off, as the first assert checks.
            net.EtherNet[0] = new DhEthernet { Valid = 0x01, DevIPAddr = "10.0.0.5", GatewayIP = "10.0.0.1" };
            var dns = new DhdevDnsCfg { PrimaryIp = "8.8.8.8" };
            var rtsp = new DhdevRtspCfg { Port = 1554 };

            var settings = net.ConvertTo();
            settings.AddRange(dns.ConvertTo());
            settings.AddRange(rtsp.ConvertTo());
            Assert.False(Single<bool>(settings, NetworkFieldType.Dhcp).Value);
            Assert.Equal("8.8.8.8", Single<string>(settings, NetworkFieldType.PrimaryDns).Value);
            Assert.Equal(new ushort[] { 10, 0, 0 }, Range(settings, ConnectionFieldType.MaxConnections));
            Assert.Equal(new ushort[] { 37777, 1025, 65535 }, Range(settings, ConnectionFieldType.TcpPort));
            Assert.Equal(new ushort[] { 1554, 1, 65535 }, Range(settings, ConnectionFieldType.RtspPort));
            Port(settings, ConnectionFieldType.RtspPort).SelectedValue = 554;
            Edit(settings);
            Port(settings, ConnectionFieldType.MaxConnections).SelectedValue = 500;
            Single<string>(settings, NetworkFieldType.PrimaryDns).Value = "9.9.9.9";

            net = settings.Update(net);
            // With DHCP switched on, Update adds the 0x02 bit to the existing 0x01, giving 0x03.
            Assert.Equal(0x03, net.EtherNet[0].Valid);
            var again = net.ConvertTo();
            // The DNS struct is updated inline and merged in, so PrimaryDns in again comes from
            // the written 9.9.9.9.
            again.AddRange(settings.Update(dns).ConvertTo());
            AssertEdited(again);
            Assert.Equal(500, Port(again, ConnectionFieldType.MaxConnections).SelectedValue);
            Assert.Equal("9.9.9.9", Single<string>(again, NetworkFieldType.PrimaryDns).Value);

            // settings still holds every edit; turning DHCP off and updating the already written
            // net clears only the 0x02 bit, so Valid drops from 0x03 back to 0x01.
            Single<bool>(settings, NetworkFieldType.Dhcp).Value = false;
            Assert.Equal(0x01, settings.Update(net).EtherNet[0].Valid);
        }

        [Fact]
        public void SunellConvertToThenUpdate()
        {
            // AutoGetIpFlag 0 reads as DHCP off; after Edit turns DHCP on, Update writes 1.
            var network = new HostNetworkParam { AutoGetIpFlag = 0, LocalIp = "10.0.0.5", LocalSubnetMask = "255.0.0.0" };
            // ControlPort is the Sunell field behind ConnectionFieldType.TcpPort, with bounds 1025
            // to 65535.
            var ports = new DevicePortParam { ControlPort = 30001, HttpPort = 80, RTSPPort = 554 };

            var settings = network.ConvertTo();
            settings.AddRange(ports.ConvertTo());
            Assert.Equal("255.0.0.0", Single<string>(settings, NetworkFieldType.SubnetMask).Value);
            Assert.Equal(new ushort[] { 30001, 1025, 65535 }, Range(settings, ConnectionFieldType.TcpPort));
            Assert.Equal(new ushort[] { 554, 1, 65535 }, Range(settings, ConnectionFieldType.RtspPort));
            Port(settings, ConnectionFieldType.RtspPort).SelectedValue = 554;
            Edit(settings);
            // 30002 lies within 1025 to 65535 and ends up in ports.ControlPort after Update.
            Port(settings, ConnectionFieldType.TcpPort).SelectedValue = 30002;

            network = settings.Update(network);
            ports = settings.Update(ports);
            Assert.Equal(1, network.AutoGetIpFlag);
            Assert.Equal(30002, ports.ControlPort);
            var again = network.ConvertTo();
            again.AddRange(ports.ConvertTo());
            AssertEdited(again);
        }

        /// <summary>
        /// Returns selected, minimum and maximum in that order, so a whole range can be compared
        /// with one Assert.Equal against a three-element array.
        /// </summary>
        private static ushort[] Range(MarshalDeviceSettingCollection settings, ConnectionFieldType field)
        {
            var port = Port(settings, field);
            return new[] { port.SelectedValue, port.MinAllowedValue, port.MaxAllowedValue };
        }
    }
}
