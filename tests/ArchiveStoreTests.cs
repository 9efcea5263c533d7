/*
 * Checks that archive settings, schedule assignments, record files and archive events written
 * through RepositoryManager can be read back. Each test runs on its own SQLite file, which
 * TestDatabase sets up and Dispose removes. A test starts from the seeded settings row or from new
 * entities, stores them through the matching repository, and then queries again, so each assertion
 * reads what the database returned. Tests in the Database collection don't run in parallel with
 * each other.
 */
using System;
using System.IO;
using System.Linq;
using JALTEVIK.API;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.Data;
using Xunit;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// The archive stores through RepositoryManager on a fresh SQLite file.
    /// </summary>
    [Collection("Database")]
    public class ArchiveStoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a database of its own.
        /// </summary>
        private readonly TestDatabase _db = new TestDatabase();

        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// Inserts a channel row with its parent device and a known id, so settings stored for that
        /// channel id have a channel row to refer to.
        /// </summary>
        private static void AddChannel(long channelId)
        {
            using (var context = new JalteVikEntities())
            {
                context.channels.Add(new channel { id = channelId, device = new device { name = "cam" } });
                context.SaveChanges();
            }
        }

        [Fact]
        public void ArchiveSettingsKeepRecordFoldersOfChannels()
        {
            AddChannel(5);
            var manager = new RepositoryManager();
            var settings = manager.ArchiveSettingsRepository.Entities.First();
            var folder = new RecordFolder { Path = Path.Combine(_db.Folder, "second"), MaxSize = 1000 };
            settings.AddOrUpdateRecordFolder(5, folder);
            manager.ArchiveSettingsRepository.Update(settings);

            var loaded = manager.ArchiveSettingsRepository.Entities.First();
            // Two folders are expected: the default and the one just added for channel 5.
            Assert.Equal(2, loaded.RecordFolders.Count);
            Assert.Equal(folder.Path, loaded.GetRecordFolder(5).Path);
            // Channel 6 has no folder of its own, so it falls back to the default folder, which
            // the test expects at records under the database folder.
            Assert.Equal(Path.Combine(_db.Folder, "records"), loaded.GetRecordFolder(6).Path);
        }

        [Fact]
        public void CreatedArchiveSettingsKeepTheirValues()
        {
            var manager = new RepositoryManager();
            var settings = manager.ArchiveSettingsRepository.Entities.First();
            settings.SnapShotFolder = Path.Combine(_db.Folder, "snaps");
            settings.WarnThreshold = 7;
            settings.WarnThresholdPercent = 15;
            settings.IsRecycleRecord = true;
            settings.FileStoreDaysLimit = 9;
            settings.FileStoreDaysLimitEnabled = true;
            // Create gets the loaded row, and the lookup by settings.Id expects every value to
            // come back as it was set.
            manager.ArchiveSettingsRepository.Create(settings);

            var created = manager.ArchiveSettingsRepository.Entities.Single(s => s.Id == settings.Id);
            Assert.Equal(settings.SnapShotFolder, created.SnapShotFolder);
            Assert.Equal(7, created.WarnThreshold);
            Assert.Equal(15, created.WarnThresholdPercent);
            Assert.True(created.IsRecycleRecord);
            Assert.Equal(9, created.FileStoreDaysLimit);
            Assert.True(created.FileStoreDaysLimitEnabled);
        }

        [Fact]
        public void ArchiveEventsWithRecordFilesFoundByChannelAndInterval()
        {
            var manager = new RepositoryManager();
            var start = new DateTime(2024, 3, 1, 10, 0, 0);
            var file = new RecordFile { ChannelId = 5, FilePath = "/records/a", StartRecord = start, StopRecord = start.AddMinutes(30), VendorId = 1, EncodeMode = EncodeModes.Mjpeg };
            manager.RecordFileRepository.Create(file);
            var external = Guid.NewGuid();
            var closed = new ArchiveEvent { ChannelId = 5, EventType = RecordEventType.AlarmInput, StartTime = start, StopTime = start.AddMinutes(30), ExternalEvent = external };
            closed.RecordFiles.Add(file);
            manager.ArchiveEventRepository.Create(closed);
            var open = new ArchiveEvent { ChannelId = 5, EventType = RecordEventType.Manual, StartTime = start.AddHours(1) };
            manager.ArchiveEventRepository.Create(open);

            // The window 10:10 to 10:20 lies inside the closed event's 10:00 to 10:30. The open
            // event begins at 11:00, so only the closed one is returned, together with its record
            // file.
            var found = manager.ArchiveEventRepository.GetByChannelAndDateInterval(5, start.AddMinutes(10), start.AddMinutes(20), DateTime.Now).Single();
            Assert.Equal(closed.Id, found.Id);
            Assert.Equal(file.Id, found.RecordFiles.Single().Id);
            // Still open and begun before the interval.
            Assert.Equal(open.Id, manager.ArchiveEventRepository.GetByChannelAndDateInterval(5, start.AddHours(2), start.AddHours(3), DateTime.Now).Single().Id);
            Assert.Equal(closed.Id, manager.ArchiveEventRepository.GetByExtGuid(external).Id);

            // The day's events for the archive calendar: both of that day, none the day before.
            var controller = new ArchiveController(manager);
            // Ids are sorted so the assertion doesn't depend on the order the controller returns
            // events in.
            Assert.Equal(new[] { closed.Id, open.Id }, controller.GetArchiveEvents(5, start.Date).Select(e => e.Id).OrderBy(id => id));
            Assert.Empty(controller.GetArchiveEvents(5, start.Date.AddDays(-1)));
        }

        [Fact]
        public void ScheduleWithNoStoredCopyCountsAsUnchanged()
        {
            // The new schedule has no stored counterpart, and CheckScheduleChanges is expected to
            // report no change for it.
            var scheduleSettings = new RepositoryManager().ArchiveSettingsRepository.Entities.First().ScheduleSettings;
            var schedules = new ISchedule[] { new Schedule { Name = "new" } };

            Assert.False(scheduleSettings.CheckScheduleChanges(schedules));
        }

        [Fact]
        public void ChannelScheduleAssignmentIsStored()
        {
            AddChannel(5);
            var manager = new RepositoryManager();
            var scheduleSettings = manager.ArchiveSettingsRepository.Entities.First().ScheduleSettings;
            // Channel 5 is put on the stop schedule and the assignment is stored, then read back
            // through a fresh query of the repository.
            scheduleSettings.AddOrUpdate(5, scheduleSettings.GetScheduleById(ArchiveConstants.StopScheduleId));
            manager.ScheduleSettingsRepository.Update(scheduleSettings);

            Assert.Equal(ArchiveConstants.StopScheduleId, manager.ScheduleSettingsRepository.Entities.First()[5].Id);
            // The removal is made on the in-memory settings only, and the check queries the
            // repository again and expects channel 5 gone there as well.
            scheduleSettings.RemoveChannelById(5);
            Assert.False(manager.ScheduleSettingsRepository.Entities.First().ContainsChannelId(5));
        }
    }
}
