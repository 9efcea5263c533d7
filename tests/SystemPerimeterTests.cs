/*
 * Runs the system log, the device and channel repositories and SystemPerimeter against the SQLite
 * file that TestDatabase creates for each test and removes on Dispose. NewDevice builds devices
 * with two channels and id 0. Add passes them to the asynchronous StartAddDevice and blocks until
 * AddCompletedEvent fires. Checks of stored state build a new perimeter with NewPerimeter, whose
 * Load reads the database again. The assertions therefore look at what was read back, not at the
 * perimeter that did the writing.
 */
using System;
using System.Linq;
using System.Threading;
using Entities.DeviceOriented;
using JALTEVIK.API;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Exceptions;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Entities.DeviceOriented;
using StandIn.Device;
using Xunit;
using Perimeter = JALTEVIK.BusinessLogic.SystemPerimeter.SystemPerimeter;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// The system log and the devices of the system perimeter on a fresh SQLite file.
    /// </summary>
    [Collection("Database")]
    public class SystemPerimeterTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own database
        /// file and Dispose removes it.
        /// </summary>
        private readonly TestDatabase _db = new TestDatabase();

        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// Device and channel ids start at 0; the tests read them back after Add and compare them
        /// with stored rows.
        /// </summary>
        internal static StandInDevice NewDevice(Guid guid, Vendor vendor, string name = "cam")
        {
            return new StandInDevice(0, guid, name, "192.168.1.10", 8000, "admin", "12345", vendor,
                new[] { (0L, Guid.NewGuid(), "ch1", 1, StreamTypes.Main), (0L, Guid.NewGuid(), "ch2", 2, StreamTypes.Sub) });
        }

        internal static Perimeter NewPerimeter()
        {
            // Load is called before returning, so callers get a perimeter already filled from the
            // database.
            var perimeter = new Perimeter(new DeviceRepository(), new ChannelRepository());
            perimeter.Load();
            return perimeter;
        }

        /// <summary>
        /// Adds the device through the perimeter and waits for AddCompletedEvent.
        /// </summary>
        internal static AddCompletedEventEventArgs Add(ISystemPerimeter perimeter, IDevice device)
        {
            AddCompletedEventEventArgs result = null;
            using (var done = new ManualResetEventSlim())
            {
                // The handler is attached before StartAddDevice, so a completion raised during
                // that call is still caught.
                perimeter.AddCompletedEvent += (sender, e) =>
                {
                    result = e;
                    done.Set();
                };
                perimeter.StartAddDevice(device, null, CancellationToken.None);
                // Waits at most ten seconds; a false return fails the test instead of returning a
                // null result.
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
            return result;
        }

        [Fact]
        public void SystemLogWriteAndRead()
        {
            var systemLog = new SystemLog.SystemLog(new SystemLogRepository());
            var device = NewDevice(Guid.NewGuid(), Vendor.Hik);
            var perimeter = NewPerimeter();
            Add(perimeter, device);
            var channel = device.Channels.First();
            var now = DateTime.Now;
            // Add runs first so the device and channel carry the ids that the record stores.
            systemLog.AddLogRecord(now, SystemLogEventTypes.AlarmInputSignal, "ann", new[] { "1", "2" }, device, channel);
            systemLog.AddLogRecord(now.AddDays(-2), SystemLogEventTypes.SystemStart, "ann");

            // Only the record stamped now lies in the one-hour window; the one from two days back
            // falls outside it.
            var record = Assert.Single(systemLog.SearchForLogRecords(now.AddHours(-1), now.AddHours(1)));
            // A record logged as AlarmInputSignal is read back with the AlarmInputStart type id,
            // and its string parameters are joined with a comma and a space.
            Assert.Equal((long)SystemLogEventTypes.AlarmInputStart, record.event_type_id);
            Assert.Equal("ann", record.user_name);
            Assert.Equal("1, 2", record.message);
            Assert.Equal(device.Id, record.device_id);
            Assert.Equal(channel.Id, record.channel_id);
            // A window ending at now still counts the record stamped exactly now, giving 2.
            Assert.Equal(2, systemLog.SearchForLogRecords(now.AddDays(-3), now).Count());
        }

        [Fact]
        public void DevicesAndChannelsUpdateAndRtspLinks()
        {
            var guid = Guid.NewGuid();
            var device = NewDevice(guid, Vendor.Dahua);
            Add(NewPerimeter(), device);
            var channel = device.Channels.First();

            // Same id and guid with every field changed, and only one of the two channels, renamed
            // and switched to Sub.
            var changed = new StandInDevice(device.Id, guid, "gate", "10.0.0.5", 8080, "root", "pw", Vendor.Dahua,
                new[] { (channel.Id, channel.ChannelGuid, "door", 1, StreamTypes.Sub) });
            // The updates go straight to the repositories, not through the perimeter, so the next
            // NewPerimeter can only see them through the database.
            new DeviceRepository().Update(changed);
            new ChannelRepository().Update(changed.Channels.First());
            var rtsp = new ChannelRtspRepository();
            rtsp.Create(new Rtsp { IdChannel = channel.Id, Number = 1, Link = "rtsp://10.0.0.5/1" });

            var loaded = NewPerimeter().GetDevice(guid);
            Assert.Equal(new object[] { "gate", "10.0.0.5", 8080, "root", "pw", Vendor.Dahua },
                new object[] { loaded.Name, loaded.IP, loaded.Port, loaded.UserName, loaded.Password, loaded.Vendor });
            var loadedChannel = loaded.Channels.First(c => c.Id == channel.Id);
            Assert.Equal("door", loadedChannel.Name);
            Assert.Equal(StreamTypes.Sub, loadedChannel.RecordStreamType);
            // The channel left out of changed is still there, so updating one channel leaves the
            // other untouched.
            Assert.Equal(2, loaded.Channels.Count());
            Assert.Equal("rtsp://10.0.0.5/1", Assert.Single(rtsp.FindByChannelId(channel.Id)).Link);
        }

        [Fact]
        public void AddFindRemoveToRecycleBinAndAddBack()
        {
            var perimeter = NewPerimeter();
            var device = NewDevice(Guid.NewGuid(), Vendor.Hik);
            var added = Add(perimeter, device);
            Assert.True(added.Sucessful);
            Assert.Same(device, added.Device);
            Assert.Equal(DeviceStatuses.Ready, device.Status);
            var channel = device.Channels.Last();
            // GetChannelById hands back the same channel object that the added device holds.
            Assert.Same(channel, perimeter.GetChannelById(channel.Id));

            var removal = new System.Collections.Generic.List<string>();
            perimeter.DeviceRemovalStarted += (sender, e) => removal.Add("started " + e.Device.Name);
            perimeter.DeviceRemovalCompleted += (sender, e) => removal.Add("completed " + e.Device.Name);
            // Removal raises started and then completed, in that order, and leaves the device
            // disconnected.
            Assert.True(perimeter.RemoveDevice(device));
            Assert.Equal(new[] { "started cam", "completed cam" }, removal);
            Assert.Equal(DeviceStatuses.Disconnected, device.Status);

            perimeter = NewPerimeter();
            // After a reload the removed device is only in RemovedDeviceCollection. Its channels
            // are found only when the second argument of GetChannelById is true, and
            // IsDeletedChannel reports them.
            Assert.Empty(perimeter.DeviceCollection);
            Assert.Equal(device.Id, Assert.Single(perimeter.RemovedDeviceCollection).Id);
            Assert.Throws<ChannelNotFoundException>(() => perimeter.GetChannelById(channel.Id));
            Assert.Equal(channel.ChannelGuid, perimeter.GetChannelById(channel.Id, true).ChannelGuid);
            Assert.True(perimeter.IsDeletedChannel(channel.Id));

            // Added again, the device of the recycle bin gets its rows back.
            var again = NewDevice(device.DeviceGuid, Vendor.Hik, "cam2");
            Add(perimeter, again);
            // Adding a device with the guid of a removed one reuses the stored device and channel
            // ids and empties the recycle bin, and the new name replaces the old one.
            Assert.Equal(device.Id, again.Id);
            Assert.Equal(channel.Id, again.Channels.Last().Id);
            Assert.Empty(NewPerimeter().RemovedDeviceCollection);
            Assert.Equal("cam2", Assert.Single(NewPerimeter().DeviceCollection).Name);
        }
    }
}
