/*
 * Drives DeviceSettingsFacade over devices registered in a system perimeter built with
 * SystemPerimeterTests helpers, reading the Network and Connections groups and saving edited
 * values back. Every test calls AddDevice first, because that is also where the facade is created;
 * _facade stays null until then. The theories repeat the same reads and writes for vendor ids 1, 2
 * and 3, so the expected values and port ranges must come out the same for each vendor. The
 * remaining tests check that later saves keep earlier values, that a read returns only the
 * requested groups, and that an out-of-range port and a read-only field are refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.API;
using JALTEVIK.BusinessLogic.Settings.Builder;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.Facade;
using JALTEVIK.BusinessLogic.Settings.Manager;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using StandIn.Device;
using Xunit;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// Device settings through the facade, on devices added through the system perimeter.
    /// </summary>
    [Collection("Database")]
    public class DeviceSettingsFacadeTests : IDisposable
    {
        /// <summary>
        /// The two groups most tests request; it is only read, so one static set serves every test.
        /// </summary>
        private static readonly HashSet<DeviceSettingsType> Types =
            new HashSet<DeviceSettingsType> { DeviceSettingsType.Network, DeviceSettingsType.Connections };

        private readonly TestDatabase _db = new TestDatabase();
        /// <summary>
        /// One Guid per test instance, used both to add the device and for every facade call on it.
        /// </summary>
        private readonly Guid _deviceGuid = Guid.NewGuid();
        private DeviceSettingsFacade _facade;

        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// Casts the numeric vendor id from the theories to Vendor. The manager helper and the
        /// builder helper are given the same perimeter the device was added to.
        /// </summary>
        private StandInDevice AddDevice(long vendorId)
        {
            var perimeter = SystemPerimeterTests.NewPerimeter();
            var device = SystemPerimeterTests.NewDevice(_deviceGuid, (Vendor)vendorId);
            SystemPerimeterTests.Add(perimeter, device);
            _facade = new DeviceSettingsFacade(new DeviceSettingsManagerHelper(perimeter), new DeviceSettingsBuilderHelper(perimeter));
            return device;
        }

        /// <summary>
        /// Looks up a Network field and casts it to a single string setting; the cast throws
        /// InvalidCastException if the field has a different shape.
        /// </summary>
        private static MarshalDeviceSettingSingle<string> Text(MarshalDeviceSettings settings, NetworkFieldType field)
        {
            return (MarshalDeviceSettingSingle<string>)settings.Settings.Get(DeviceSettingsType.Network, field);
        }

        /// <summary>
        /// Looks up a Connections field as a ushort setting with its allowed range; the range is
        /// exposed through MinAllowedValue and MaxAllowedValue.
        /// </summary>
        private static MarshalDeviceSettingSingleWithAllowedRange<ushort> Port(MarshalDeviceSettings settings, ConnectionFieldType field)
        {
            return (MarshalDeviceSettingSingleWithAllowedRange<ushort>)settings.Settings.Get(DeviceSettingsType.Connections, field);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void ReadDeviceSettings(long vendorId)
        {
            AddDevice(vendorId);
            var settings = _facade.GetForDevice(_deviceGuid, Types);

            Assert.Equal("192.168.1.10", Text(settings, NetworkFieldType.Ip).Value);
            var tcp = Port(settings, ConnectionFieldType.TcpPort);
            // The TCP port range starts at 1025 while the HTTP range starts at 1, so the two port
            // fields carry different lower limits.
            Assert.Equal(new[] { 8000, 1025, 65535 }, new int[] { tcp.SelectedValue, tcp.MinAllowedValue, tcp.MaxAllowedValue });
            var http = Port(settings, ConnectionFieldType.HttpPort);
            Assert.Equal(new[] { 80, 1, 65535 }, new int[] { http.SelectedValue, http.MinAllowedValue, http.MaxAllowedValue });
            Assert.Equal(554, Port(settings, ConnectionFieldType.RtspPort).SelectedValue);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void ChangeIpAndHttpPortSaveAndReadAgain(long vendorId)
        {
            AddDevice(vendorId);
            var settings = _facade.GetForDevice(_deviceGuid, Types);
            Text(settings, NetworkFieldType.Ip).Value = "10.0.0.9";
            Port(settings, ConnectionFieldType.HttpPort).SelectedValue = 8080;
            _facade.SaveForDevice(_deviceGuid, settings);

            // The result is read again through a new GetForDevice call, so the assertions check
            // the saved values rather than the edited object.
            var again = _facade.GetForDevice(_deviceGuid, Types);
            Assert.Equal("10.0.0.9", Text(again, NetworkFieldType.Ip).Value);
            Assert.Equal(8080, Port(again, ConnectionFieldType.HttpPort).SelectedValue);
        }

        [Fact]
        public void LaterSavesWithoutAReadKeepWhatWasSaved()
        {
            var channelGuid = AddDevice(Vendor.Dahua.Id).Channels.First().ChannelGuid;
            var settings = _facade.GetForDevice(_deviceGuid, Types);
            // The HTTP port is saved first along with the full set of settings. The IP is then
            // saved alone in a collection holding only that setting, and a channel save follows.
            // The final read must show both values, so a partial save must not reset fields it was
            // not given, and a channel save must not overwrite device values.
            Port(settings, ConnectionFieldType.HttpPort).SelectedValue = 8092;
            _facade.SaveForDevice(_deviceGuid, settings);
            var ip = Text(settings, NetworkFieldType.Ip);
            ip.Value = "10.0.0.9";
            _facade.SaveForDevice(_deviceGuid, new MarshalDeviceSettings { Settings = new MarshalDeviceSettingCollection { ip } });
            _facade.SaveForChannel(channelGuid, _facade.GetForChannel(channelGuid, new HashSet<ChannelSettingsType> { ChannelSettingsType.Encoder }));

            var again = _facade.GetForDevice(_deviceGuid, Types);
            Assert.Equal("10.0.0.9", Text(again, NetworkFieldType.Ip).Value);
            Assert.Equal(8092, Port(again, ConnectionFieldType.HttpPort).SelectedValue);
        }

        [Theory]
        [InlineData(DeviceSettingsType.Network)]
        [InlineData(DeviceSettingsType.Connections)]
        public void GetGivesOnlyTheGroupsAskedFor(DeviceSettingsType type)
        {
            AddDevice(Vendor.Hik.Id);
            var settings = _facade.GetForDevice(_deviceGuid, new HashSet<DeviceSettingsType> { type });

            Assert.NotEmpty(settings.Settings);
            // Every returned setting must belong to the one group that was requested.
            Assert.All(settings.Settings, s => Assert.Equal(type, s.DeviceSettingDescription.SettingsType));
        }

        [Fact]
        public void PortOutOfRangeAndReadOnlyFieldAreRefused()
        {
            AddDevice(Vendor.Hik.Id);
            var settings = _facade.GetForDevice(_deviceGuid, Types);
            // 1024 is one below the TCP minimum of 1025, so the setter throws and the stored port
            // stays 8000.
            Assert.Throws<ArgumentOutOfRangeException>(() => Port(settings, ConnectionFieldType.TcpPort).SelectedValue = 1024);
            var ipVer = Text(settings, NetworkFieldType.IpVer);
            Assert.True(ipVer.IsReadOnly);
            // The change to the read-only IP version goes out with the save but must be ignored,
            // so the reread still shows "IPv4".
            ipVer.Value = "IPv6";
            _facade.SaveForDevice(_deviceGuid, settings);

            var again = _facade.GetForDevice(_deviceGuid, Types);
            Assert.Equal("IPv4", Text(again, NetworkFieldType.IpVer).Value);
            Assert.Equal(8000, Port(again, ConnectionFieldType.TcpPort).SelectedValue);
        }
    }
}
