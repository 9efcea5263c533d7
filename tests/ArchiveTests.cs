using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CommonServiceLocator;
using JALTEVIK.API;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.Data;
using JALTEVIK.Utils;
using Microsoft.EntityFrameworkCore;
using StandIn.Device;
using Xunit;
using Perimeter = JALTEVIK.BusinessLogic.SystemPerimeter.SystemPerimeter;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// The archive joined as the start joins it, on a fresh SQLite file, the temporary record
    /// folder of the seed and a stand-in device.
    /// </summary>
    [Collection("Database")]
    public class ArchiveTests : IDisposable
    {
        /// <summary>
        /// 8 MiB is the default folder's size, and the cleaner tests work out their expected byte
        /// counts from it.
        /// </summary>
        private const long MaxSize = 8 * 1024 * 1024;

        private readonly TestDatabase _db = new TestDatabase();
        private readonly RepositoryManager _repositoryManager = new RepositoryManager();
        private readonly SingletonServiceLocator _serviceLocator = new SingletonServiceLocator();
        private readonly IArchiveSettings _settings;
        private readonly Perimeter _perimeter;
        private readonly StandInDevice _device;
        private readonly IChannel _channel;
        private readonly ArchiveCleaner _cleaner;
        private readonly RecordService _recordService;
        private readonly ArchiveManager _archiveManager;
        private readonly SystemLog.SystemLog _systemLog = new SystemLog.SystemLog(new SystemLogRepository());

        public ArchiveTests()
        {
            _settings = _repositoryManager.ArchiveSettingsRepository.Entities.First();
            _settings.DefaultRecordFolder.MaxSize = MaxSize;
            _settings.PackageSize = 1024 * 1024;
            _perimeter = SystemPerimeterTests.NewPerimeter();
            _device = SystemPerimeterTests.NewDevice(Guid.NewGuid(), Vendor.Hik);
            SystemPerimeterTests.Add(_perimeter, _device);
            _channel = _device.Channels.First();

            _cleaner = new ArchiveCleaner(_settings, _repositoryManager, _systemLog);
            _recordService = new RecordService(_settings, new PackageRecordStrategyProvider(_settings, _repositoryManager),
                new RecordThreadProvider(), _cleaner, _systemLog);
            _archiveManager = new ArchiveManager(_repositoryManager, new ArchiveWorker(_settings, _cleaner, _cleaner, _recordService), _perimeter);
            // As at the start, Reserve is expected to leave a dummy file in the default folder.
            // Tests that add records first call the cleaner's Reserve again so the dummy is sized
            // for them.
            _archiveManager.Reserve();
            _serviceLocator.Register<IArchiveSettings>(_settings);
            _serviceLocator.Register<IArchiveCleaner>(_cleaner);
            _serviceLocator.Register<IArchiveManager>(_archiveManager);
            _serviceLocator.Register<ISystemPerimeter>(_perimeter);
            // The planner is registered through a factory over the same repository, settings,
            // manager and perimeter that the tests use.
            _serviceLocator.Register<IRecordPlanner>(() => new RecordPlanner(_repositoryManager, _settings, _archiveManager, _perimeter));
            // From here on, ServiceLocator.Current resolves to the locator filled above.
            ServiceLocator.SetLocatorProvider(() => _serviceLocator);
        }

        public void Dispose()
        {
            // Recordings stop first, while the record service, device connections and database
            // they use are still there; the database is disposed last.
            _archiveManager.StopAllRec();
            _recordService.Dispose();
            _perimeter.CloseAllConnections();
            _db.Dispose();
        }

        private string Folder
        {
            get { return _settings.DefaultRecordFolder.Path; }
        }

        /// <summary>
        /// Polls every 200 ms for up to ten seconds. The final Assert checks once more, so a
        /// condition met right at the deadline passes and one never met fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < until)
            {
                Thread.Sleep(200);
            }
            Assert.True(condition());
        }

        private static List<@event> Events()
        {
            using (var context = new JalteVikEntities())
            {
                // record_file is loaded inside the context, so callers can read each event's files
                // after the context is disposed.
                return context.events.Include(e => e.record_file).ToList();
            }
        }

        /// <summary>
        /// Each record file of the event is on disk, holds frames and is closed.
        /// </summary>
        private static void AssertRecorded(@event archiveEvent)
        {
            Assert.NotNull(archiveEvent.stop_time);
            Assert.NotEmpty(archiveEvent.record_file);
            foreach (var file in archiveEvent.record_file)
            {
                // At least one blank frame's worth of bytes means a frame reached the file.
                Assert.True(new FileInfo(file.path).Length >= BlankMjpegFrame.Bytes.Length);
                Assert.NotNull(file.stop_record);
            }
        }

        /// <summary>
        /// Records the event through the archive manager for the given time and gives its stored
        /// row, each of its files on disk, holding frames and closed.
        /// </summary>
        private @event RecordEvent(ArchiveEvent archiveEvent, int milliseconds)
        {
            // The sleep sets how long the event records. At 25 frames a second, 1500 ms gives
            // about 37 frames.
            _archiveManager.ProcessEventStart(archiveEvent);
            Thread.Sleep(milliseconds);
            _archiveManager.ProcessEventStop(archiveEvent);

            // Single works because the fresh database holds no other event.
            var stored = Events().Single();
            AssertRecorded(stored);
            return stored;
        }

        /// <summary>
        /// A file of the given size and age in the record folder, with its record_file row.
        /// </summary>
        private IRecordFile OldRecord(string name, long size, int daysOld)
        {
            var path = Path.Combine(Folder, name);
            using (var stream = File.Create(path))
            {
                // SetLength gives the file its size without writing data. The write time and the
                // row's start are both set daysOld back, so the file and its row look equally old.
                stream.SetLength(size);
            }
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-daysOld));
            var file = new RecordFile { ChannelId = _channel.Id, FilePath = path, StartRecord = DateTime.Now.AddDays(-daysOld), StopRecord = DateTime.Now.AddDays(-daysOld).AddMinutes(1), VendorId = 1, EncodeMode = EncodeModes.Mjpeg };
            _repositoryManager.RecordFileRepository.Create(file);
            return file;
        }

        /// <summary>
        /// The channel records into a second folder; the manager has seen every folder accessible.
        /// </summary>
        private ArchiveSettingsManager SecondFolderManager(out IRecordFolder second)
        {
            second = new RecordFolder { Path = Path.Combine(_db.Folder, "second"), MaxSize = MaxSize };
            Directory.CreateDirectory(second.Path);
            _settings.AddOrUpdateRecordFolder(_channel.Id, second);
            // Update stores the folder, so StoredSettings and the manager built here see the
            // settings the test changed.
            _repositoryManager.ArchiveSettingsRepository.Update(_settings);
            var ruleService = new RuleService.RuleService(_settings, _perimeter, _systemLog, new AlarmWindowMessageService());
            var manager = new ArchiveSettingsManager(_settings, _perimeter, _repositoryManager, ruleService, _systemLog);
            manager.UpdateRecordFoldersAvailability();
            Assert.True(manager.AreAllRecordFoldersAvailable());
            return manager;
        }

        private IArchiveSettings StoredSettings()
        {
            // A new RepositoryManager reads the settings back from the database rather than from
            // the in-memory _settings, so assertions on it check what was stored.
            return new RepositoryManager().ArchiveSettingsRepository.Entities.First();
        }

        [Fact]
        public void ChannelOfAnInaccessibleFolderMovesToTheDefaultFolder()
        {
            IRecordFolder second;
            var manager = SecondFolderManager(out second);
            // Removing the directory makes the second folder inaccessible at the next availability
            // check.
            Directory.Delete(second.Path);
            manager.UpdateRecordFoldersAvailability();
            Assert.False(manager.AreAllRecordFoldersAvailable());

            manager.ProcessRecordFoldersAvailabilityErrors();

            // The channel is moved both in memory and in the store. Recreating the directory then
            // makes every folder accessible again.
            Assert.Equal(Folder, _settings.GetRecordFolder(_channel.Id).Path);
            Assert.Equal(Folder, StoredSettings().GetRecordFolder(_channel.Id).Path);
            Directory.CreateDirectory(second.Path);
            manager.UpdateRecordFoldersAvailability();
            Assert.True(manager.AreAllRecordFoldersAvailable());
        }

        [Fact]
        public void StartWithAnUnreachableFolderMovesItsChannelAndRecords()
        {
            var removedDisk = Path.Combine(_db.Folder, "removed-disk");
            // A file named removed-disk sits where a directory would be, so the record folder
            // under it can't be created, as with a disk that is gone.
            File.WriteAllText(removedDisk, "");
            var unreachable = new RecordFolder { Path = Path.Combine(removedDisk, "records"), MaxSize = MaxSize };
            _settings.AddOrUpdateRecordFolder(_channel.Id, unreachable);
            // The unreachable folder is moved to the front of the list, ahead of the default.
            _settings.RecordFolders.Move(_settings.RecordFolders.Count - 1, 0);
            // The default folder is removed too, so Reserve has to create it again; the dummy
            // assertion below checks that.
            Directory.Delete(Folder, true);

            // As the start does: reserve, then check the folders.
            _archiveManager.Reserve();
            var ruleService = new RuleService.RuleService(_settings, _perimeter, _systemLog, new AlarmWindowMessageService());
            var manager = new ArchiveSettingsManager(_settings, _perimeter, _repositoryManager, ruleService, _systemLog);
            manager.UpdateRecordFoldersAvailability();
            manager.ProcessRecordFoldersAvailabilityErrors();

            Assert.True(File.Exists(Path.Combine(Folder, "dummy")));
            Assert.False(unreachable.IsAccessible);
            Assert.Equal(Folder, _settings.GetRecordFolder(_channel.Id).Path);
            // Recording then writes under the default folder, in a subfolder named after the
            // device id.
            _recordService.StartRecord(_channel);
            WaitFor(() => Directory.GetFiles(Path.Combine(Folder, _device.DeviceId), "*", SearchOption.AllDirectories).Any());
        }

        [Fact]
        public void InaccessibleDefaultFolderIsReplaced()
        {
            IRecordFolder second;
            var manager = SecondFolderManager(out second);
            var oldDefault = Folder;
            // Only the default folder goes. The second folder stays accessible and is expected to
            // become the new default, both in memory and in storage.
            Directory.Delete(oldDefault, true);
            manager.UpdateRecordFoldersAvailability();

            manager.ProcessRecordFoldersAvailabilityErrors();

            Assert.Equal(second.Path, _settings.DefaultRecordFolder.Path);
            Assert.Equal(second.Path, StoredSettings().DefaultRecordFolder.Path);
        }

        [Fact]
        public void NoAccessibleFolderStopsTheSchedules()
        {
            IRecordFolder second;
            var manager = SecondFolderManager(out second);
            // The channel starts on the constant schedule. With both folders gone, the stored
            // settings are expected to hold a different schedule for it.
            _settings.ScheduleSettings.AddOrUpdate(_channel.Id, _settings.ScheduleSettings.GetScheduleById(ArchiveConstants.ConstantScheduleId));
            Directory.Delete(second.Path);
            Directory.Delete(Folder, true);
            manager.UpdateRecordFoldersAvailability();

            manager.ProcessRecordFoldersAvailabilityErrors();

            Assert.Equal(2, StoredSettings().ScheduleSettings[_channel.Id].Id);
        }

        [Fact]
        public void ScheduledRecordingStartsAndStopsWithTheInterval()
        {
            var now = DateTime.Now;
            var day = new DailySchedule();
            // The interval runs from one second before now to five seconds after, on today's
            // weekday. Recording should therefore start once the planner exists and end about five
            // seconds later.
            day.Add(new ScheduleInterval(now.TimeOfDay - TimeSpan.FromSeconds(1), now.TimeOfDay + TimeSpan.FromSeconds(5)));
            var schedule = new Schedule { Name = "test" };
            schedule.AddOrUpdateDayOfWeekDailySchedule(now.DayOfWeek, day);
            _settings.ScheduleSettings.AddOrUpdate(_channel.Id, schedule);

            using (var planner = ServiceLocator.Current.GetInstance<IRecordPlanner>())
            {
                // Nothing else in the test starts the record; only getting the planner from the
                // locator comes before this wait.
                WaitFor(() => _recordService.IsRecording(_channel.Id));
                // A full re-plan, as the nightly job makes, clears the jobs; the running record
                // still stops at the interval's end.
                planner.InitializeDailySchedule(DateTime.Now);
                WaitFor(() => Events().Any(e => e.stop_time != null));
            }

            var archiveEvent = Events().Single();
            Assert.Equal(_channel.Id, archiveEvent.channel_id);
            // Scheduled recording is stored with the RecordOrdinary event type.
            Assert.Equal((long)RecordEventType.RecordOrdinary, archiveEvent.event_type_id);
            AssertRecorded(archiveEvent);
            Assert.False(_recordService.IsRecording(_channel.Id));
        }

        [Fact]
        public void EventRecordingThroughTheArchiveManager()
        {
            var external = Guid.NewGuid();
            // The event has no stop time and carries the external Guid, which is stored in
            // external_event in its string form.
            var stored = RecordEvent(new ArchiveEvent(_channel, DateTime.Now, null, RecordEventType.AlarmInput, external), 1500);

            Assert.False(_recordService.IsRecording(_channel.Id));
            Assert.Equal(external.ToString(), stored.external_event);
            var file = stored.record_file.Single();
            // Files go under the folder, then the device id, then the channel number, with a name
            // generated from the file's start time.
            Assert.Equal(Path.Combine(Folder, _device.DeviceId, _channel.ChannelNumber.ToString(), FileNamingHelper.GenerateFileName(file.start_record)), file.path);
        }

        [Fact]
        public void PackageSplitsAtPackageSize()
        {
            // Packages are three blank frames long. 2500 ms at 25 frames a second is about 62
            // frames, enough for several packages.
            _settings.PackageSize = BlankMjpegFrame.Bytes.Length * 3;
            var stored = RecordEvent(new ArchiveEvent(_channel, DateTime.Now, null, RecordEventType.AlarmInput), 2500);
            var files = stored.record_file.OrderBy(f => f.start_record).ToList();
            Assert.True(files.Count >= 2);
            // Every package before the last must have reached the package size before the split;
            // only the last may be shorter.
            Assert.All(files.Take(files.Count - 1), f => Assert.True(new FileInfo(f.path).Length >= _settings.PackageSize));
        }

        [Fact]
        public void RingRecordingKeepsTheEventWhoseOlderPackagesAreDeleted()
        {
            _settings.PackageSize = BlankMjpegFrame.Bytes.Length * 3;
            // Sizes are counted in frames here: packages of 3 in a folder of 12.
            _settings.DefaultRecordFolder.MaxSize = BlankMjpegFrame.Bytes.Length * 12;
            _cleaner.Reserve();
            var archiveEvent = new ArchiveEvent(_channel, DateTime.Now, null, RecordEventType.RecordOrdinary);
            var stored = RecordEvent(archiveEvent, 2500);
            // archiveEvent.RecordFiles keeps every package the event recorded, while the stored
            // row lists fewer.
            Assert.True(stored.record_file.Count >= 2);
            // The folder holds at most four packages; the rest were deleted on the way.
            Assert.True(archiveEvent.RecordFiles.Count > stored.record_file.Count);
        }

        private sealed class Watcher : IManualRecordWatcher
        {
            /// <summary>
            /// Counts the stop callbacks; the manual recording test only needs one or more.
            /// </summary>
            public int Stopped;

            public void OnRecordStarted()
            {
            }

            public void OnRecordStopped()
            {
                Stopped++;
            }
        }

        [Fact]
        public void StopWhileTheWaitedRecordStartsStopsIt()
        {
            // With the device disconnected, the start has to wait for the channel, so recording
            // begins only after Connect below.
            _device.Disconnect();
            var archiveEvent = new ArchiveEvent(_channel, DateTime.Now, null, RecordEventType.AlarmInput);
            // The stop comes as the channel, once connected, starts recording for the waiting event.
            _recordService.ChannelRecordStatusChanged += (sender, args) =>
            {
                // The handler stops the event at the moment its recording begins.
                if (args.IsRecording)
                {
                    _archiveManager.ProcessEventStop(archiveEvent);
                }
            };
            _archiveManager.ProcessEventStart(archiveEvent);
            _device.Connect();

            WaitFor(() => Events().Any(e => e.stop_time != null));
            // The stop that arrived during the start must leave the channel not recording.
            Assert.False(_recordService.IsRecording(_channel.Id));
        }

        [Fact]
        public void ManualRecordingThroughTheControllerManager()
        {
            var manager = new ManualRecordController.ManualRecordControllerManager(_archiveManager, _perimeter);
            var watcher = new Watcher();
            var controller = manager.GetManualRecordController(_channel, watcher);
            // IsRecorded is expected to be true right after StartRecord, without waiting for
            // frames.
            controller.StartRecord(watcher);
            Assert.True(controller.IsRecorded());
            Thread.Sleep(1500);
            controller.StopRecordRequest(watcher);

            Assert.False(controller.IsRecorded());
            Assert.True(watcher.Stopped > 0);
            var stored = Events().Single();
            Assert.Equal((long)RecordEventType.Manual, stored.event_type_id);
            AssertRecorded(stored);
        }

        [Fact]
        public void CleanerFreesTheOldestFilesWhenTheFolderIsFull()
        {
            // Two 3 MiB files fill 6 MiB of the 8 MiB folder, so Reserve leaves a 2 MiB dummy.
            var oldest = OldRecord("a", 3 * 1024 * 1024, 2);
            var newer = OldRecord("b", 3 * 1024 * 1024, 1);
            _cleaner.Reserve();
            Assert.Equal(2 * 1024 * 1024, ArchiveCleaner.GetDummySize(Folder));

            // 4 MiB is asked for. The expected 5 MiB is the dummy's 2 MiB plus the oldest file's 3
            // MiB, while the newer file and its row stay.
            var freed = _cleaner.Clean(_settings.DefaultRecordFolder, 4 * 1024 * 1024);

            Assert.Equal(5 * 1024 * 1024, freed);
            Assert.False(File.Exists(oldest.FilePath));
            Assert.True(File.Exists(newer.FilePath));
            Assert.Equal(new[] { newer.FilePath }, _repositoryManager.RecordFileRepository.Entities.Select(f => f.FilePath).ToArray());
        }

        [Fact]
        public void CleanerCountsTheDummyOnceWhenItIsOlderThanARecording()
        {
            // One 3 MiB file leaves a 5 MiB dummy after Reserve, and cutting 3 MiB from it leaves
            // 2 MiB.
            var oldest = OldRecord("a", 3 * 1024 * 1024, 3);
            _cleaner.Reserve();
            // Room for a package is cut from the dummy, then the package is recorded.
            _cleaner.Clean(_settings.DefaultRecordFolder, 3 * 1024 * 1024);
            // The sleep keeps the new file's write time after the moment the dummy was cut.
            Thread.Sleep(20);
            var newer = OldRecord("b", 3 * 1024 * 1024, 0);

            // 6 MiB is asked for. The 2 MiB dummy plus the 3 MiB oldest file is not enough, so the
            // 3 MiB newer file goes as well, giving 8 MiB with the dummy counted once.
            var freed = _cleaner.Clean(_settings.DefaultRecordFolder, 6 * 1024 * 1024);

            Assert.Equal(8 * 1024 * 1024, freed);
            Assert.False(File.Exists(oldest.FilePath));
            Assert.False(File.Exists(newer.FilePath));
        }

        [Fact]
        public void CleanerRemovesFilesOlderThanTheDaysLimitInEveryFolder()
        {
            var old = OldRecord("a", 1024, 3);
            var recent = OldRecord("b", 1024, 1);
            IRecordFolder second;
            SecondFolderManager(out second);
            // This file has no record_file row, yet it is still expected to be removed.
            var oldInSecond = Path.Combine(second.Path, "c");
            File.WriteAllBytes(oldInSecond, new byte[512]);
            File.SetLastWriteTime(oldInSecond, DateTime.Now.AddDays(-3));

            // Clean(2) removes files older than two days: the 1024-byte one in the default folder
            // plus the 512-byte one in the second folder gives 1536. The one-day file and the
            // dummy stay.
            Assert.Equal(1536, _cleaner.Clean(2));

            Assert.False(File.Exists(old.FilePath));
            Assert.False(File.Exists(oldInSecond));
            Assert.True(File.Exists(recent.FilePath));
            Assert.True(File.Exists(Path.Combine(Folder, "dummy")));
            Assert.Equal(new[] { recent.FilePath }, _repositoryManager.RecordFileRepository.Entities.Select(f => f.FilePath).ToArray());
        }

        [Fact]
        public void CleanerChecksTheFolderItCleans()
        {
            var other = new RecordFolder { Path = Path.Combine(_db.Folder, "other"), MaxSize = MaxSize };
            _cleaner.Reserve(other);
            Directory.Delete(Folder, true);

            // other is reserved while empty and the default folder is then deleted. Clean on other
            // is expected to return other's whole MaxSize, whatever happened to the default.
            Assert.Equal(MaxSize, _cleaner.Clean(other, 1024));
        }

        [Fact]
        public void EventsWhoseFilesAreGoneArePurgedAndMissingFilesFound()
        {
            var kept = OldRecord("a", 1024, 1);
            var lost = OldRecord("b", 1024, 1);
            // One event links the kept file; the other links no file at all, and the lost file is
            // then deleted from disk.
            var withFile = new ArchiveEvent { ChannelId = _channel.Id, EventType = RecordEventType.AlarmInput, StartTime = kept.StartRecord, StopTime = kept.StopRecord };
            withFile.RecordFiles.Add(kept);
            _repositoryManager.ArchiveEventRepository.Create(withFile);
            _repositoryManager.ArchiveEventRepository.Create(new ArchiveEvent { ChannelId = _channel.Id, EventType = RecordEventType.AlarmInput, StartTime = lost.StartRecord, StopTime = lost.StopRecord });
            File.Delete(lost.FilePath);

            // The event cleaning runs in the background, hence the wait; only the event with a
            // file is to remain.
            ArchiveCleaner.StartCleanEventRemovedByRing();
            WaitFor(() => Events().Count == 1);
            Assert.Equal(withFile.Id, Events().Single().id);

            // The lost row is found by its missing file. DeleteNonExistentRecordFiles then returns
            // its path and drops the row, leaving only the kept one.
            var missing = _cleaner.FindNonExistentRecordFiles(CancellationToken.None, (total, processed, count) => { }).ToList();
            Assert.Equal(new[] { lost.FilePath }, missing.Select(f => f.FilePath).ToArray());
            Assert.Equal(new[] { lost.FilePath }, _cleaner.DeleteNonExistentRecordFiles(CancellationToken.None, (total, processed, count) => { }, missing).ToArray());
            Assert.Equal(new[] { kept.FilePath }, _repositoryManager.RecordFileRepository.Entities.Select(f => f.FilePath).ToArray());
        }

        [Fact]
        public void RestoreClosesRecordsLeftOpen()
        {
            var start = DateTime.Now.AddMinutes(-5);
            var path = Path.Combine(Folder, "interrupted");
            File.WriteAllBytes(path, BlankMjpegFrame.Bytes);
            // The file row has no stop time and the event is still open, like a record that was
            // never closed.
            var file = new RecordFile { ChannelId = _channel.Id, FilePath = path, StartRecord = start, VendorId = 1, EncodeMode = EncodeModes.Mjpeg };
            _repositoryManager.RecordFileRepository.Create(file);
            _repositoryManager.ArchiveEventRepository.Create(new ArchiveEvent { ChannelId = _channel.Id, EventType = RecordEventType.AlarmInput, StartTime = start });

            _archiveManager.Restore();

            var restored = Events().Single();
            var restoredFile = restored.record_file.Single();
            // Restore is expected to move the file to the generated name in the folder root, close
            // the row, and give the event that same stop time.
            Assert.Equal(Path.Combine(Folder, FileNamingHelper.GenerateFileName(start)), restoredFile.path);
            Assert.True(File.Exists(restoredFile.path));
            Assert.NotNull(restoredFile.stop_record);
            Assert.Equal(restoredFile.stop_record, restored.stop_time);
        }

        [Fact]
        public void ArchiveControllerQueries()
        {
            // Yesterday is used so the event lies wholly within one past day.
            var day = DateTime.Today.AddDays(-1);
            var external = Guid.NewGuid();
            var archiveEvent = new ArchiveEvent { ChannelId = _channel.Id, EventType = RecordEventType.AlarmInput, StartTime = day.AddHours(10), StopTime = day.AddHours(11), ExternalEvent = external };
            var file = new RecordFile { ChannelId = _channel.Id, FilePath = Path.Combine(Folder, "a"), StartRecord = day.AddHours(10), StopRecord = day.AddHours(11), VendorId = 1, EncodeMode = EncodeModes.Mjpeg };
            _repositoryManager.RecordFileRepository.Create(file);
            archiveEvent.RecordFiles.Add(file);
            _repositoryManager.ArchiveEventRepository.Create(archiveEvent);
            _repositoryManager.ArchiveEventRepository.Create(new ArchiveEvent { ChannelId = _channel.Id, EventType = RecordEventType.Manual, StartTime = day.AddDays(-2), StopTime = day.AddDays(-2).AddHours(1) });
            var controller = new ArchiveController(_repositoryManager);
            var channelId = (int)_channel.Id;

            Assert.Equal(archiveEvent.Id, controller.GetArchiveEvents(channelId, day).Single().Id);
            Assert.Equal(archiveEvent.Id, controller.GetArchiveEvents(channelId, day.AddHours(9), day.AddHours(12)).Single().Id);
            // The only event in the window is AlarmInput, so a Manual filter gives none.
            Assert.Empty(controller.GetArchiveEvents(channelId, day.AddHours(9), day.AddHours(12), RecordEventType.Manual));
            Assert.True(controller.HasEvents(channelId, day, day.AddDays(1)));
            Assert.Equal(new[] { day }, controller.GetEventsByDay(new List<long> { _channel.Id }, day.AddDays(-3), day.AddDays(1)).ToArray());
            var found = controller.GetArchiveEventByExtGuid(external);
            Assert.Equal(archiveEvent.Id, found.Id);
            Assert.Equal(external, found.ExternalEvent);
        }

        [Fact]
        public void FailedStartLeavesNoStartCounted()
        {
            Directory.CreateDirectory(Folder);
            var blocker = Path.Combine(Folder, _device.DeviceId);
            // A file where the device's record subfolder would go keeps that directory from being
            // made, so StartRecord fails and returns null.
            File.WriteAllText(blocker, "");
            Assert.Null(_recordService.StartRecord(_channel));
            Assert.False(_recordService.IsRecording(_channel.Id));
            File.Delete(blocker);

            _recordService.StartRecord(_channel);
            Assert.True(_recordService.IsRecording(_channel.Id));
            // One StopRecord ends the later start, so the failed start left nothing counted that
            // would keep the channel recording.
            _recordService.StopRecord(_channel);
            Assert.False(_recordService.IsRecording(_channel.Id));
        }

        [Fact]
        public void RecordThreadStoppedBeforeItRunsEnds()
        {
            var thread = new RecordThreadProvider().Create(_channel, _settings, _cleaner,
                new PackageRecordStrategyProvider(_settings, _repositoryManager).Create(_channel), _recordService);
            // Stop comes before Start, and the thread must still finish.
            thread.Stop();
            thread.Start();

            WaitFor(() => !thread.IsAlive);
        }

        [Fact]
        public void PartialReplanKeepsTheJobsOfOtherChannels()
        {
            // A second device with twelve channels gives enough ids to find a pair where the text
            // of one holds the other.
            var device = new StandInDevice(0, Guid.NewGuid(), "dvr", "192.168.1.11", 8000, "admin", "12345", Vendor.Hik,
                Enumerable.Range(1, 12).Select(n => (0L, Guid.NewGuid(), "ch" + n, n, StreamTypes.Main)).ToArray());
            SystemPerimeterTests.Add(_perimeter, device);
            var allIds = _perimeter.DeviceCollection.SelectMany(d => d.Channels).Select(c => c.Id).ToList();
            var first = allIds.Min();
            // The second id's decimal text contains the first's, for example 1 and 10. Job groups
            // are named by channel id, as the lookup below shows.
            var channelIds = new[] { first, allIds.First(id => id != first && id.ToString().Contains(first.ToString())) };
            // The interval is two minutes ahead, so no job fires while the test runs.
            var later = DateTime.Now.AddMinutes(2);
            foreach (var channelId in channelIds)
            {
                var day = new DailySchedule();
                day.Add(new ScheduleInterval(later.TimeOfDay, later.TimeOfDay + TimeSpan.FromMinutes(1)));
                var schedule = new Schedule { Name = "s" + channelId };
                schedule.AddOrUpdateDayOfWeekDailySchedule(later.DayOfWeek, day);
                _settings.ScheduleSettings.AddOrUpdate(channelId, schedule);
            }

            using (var planner = ServiceLocator.Current.GetInstance<IRecordPlanner>())
            {
                // Only the first channel is replanned, and the second channel's group must still
                // hold its two jobs.
                planner.InitializeDailySchedule(later, new[] { channelIds[0] });

                var scheduler = Quartz.Impl.StdSchedulerFactory.GetDefaultScheduler().GetAwaiter().GetResult();
                var jobs = scheduler.GetJobKeys(Quartz.Impl.Matchers.GroupMatcher<Quartz.JobKey>.GroupEquals(channelIds[1].ToString())).GetAwaiter().GetResult();
                Assert.Equal(2, jobs.Count);
            }
        }
    }
}
