/*
 * Drives alarm rules end to end through a RuleService wired to a real RecordService,
 * ArchiveManager and SystemPerimeter. Alarms are raised through StandInDevice methods, and the
 * results are read from the recording state, the events table, the alarm window messages and the
 * system log. The constructor builds the object graph in dependency order, registers three
 * services with a SingletonServiceLocator set as the global ServiceLocator, and loads the rules.
 * Dispose stops recordings, disposes the record service and closes every perimeter made through
 * NewPerimeter before deleting the database. Tests that depend on stop timers poll the database
 * for a stop time within a deadline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CommonServiceLocator;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.API;
using JALTEVIK.Data;
using JALTEVIK.Entities.DeviceOriented;
using JALTEVIK.Utils;
using StandIn.Device;
using Xunit;
using Perimeter = JALTEVIK.BusinessLogic.SystemPerimeter.SystemPerimeter;
using Rules = JALTEVIK.BusinessLogic.RuleService.RuleService;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// Alarm rules through the real RuleService, ArchiveManager and SystemPerimeter on a fresh
    /// SQLite file, with alarms raised by stand-in devices. The vendor alarm services are
    /// process-wide and RuleService has no way to unsubscribe from them, so every test uses devices
    /// of its own: rules of earlier tests match devices by reference and never react.
    /// </summary>
    [Collection("Database")]
    public class RuleServiceTests : IDisposable
    {
        /// <summary>
        /// Initialized before the constructor body, so the repositories built there read the fresh
        /// database.
        /// </summary>
        private readonly TestDatabase _db = new TestDatabase();
        private readonly List<Perimeter> _perimeters = new List<Perimeter>();
        private readonly IArchiveSettings _archiveSettings;
        private readonly SystemLog.SystemLog _systemLog = new SystemLog.SystemLog(new SystemLogRepository());
        private readonly AlarmWindowMessageService _alarmWindow = new AlarmWindowMessageService();
        /// <summary>
        /// Collects every alarm window message; the tests check it with Assert.Single or
        /// Assert.Empty.
        /// </summary>
        private readonly List<AlarmEventArgs> _messages = new List<AlarmEventArgs>();
        private readonly RecordService _recordService;
        private readonly ArchiveManager _archiveManager;
        private readonly Perimeter _perimeter;
        private readonly StandInDevice _device;
        private readonly Rules _rules;

        public RuleServiceTests()
        {
            var repositoryManager = new RepositoryManager();
            // The first stored archive settings, which also provide the schedules that Schedule
            // looks up by id.
            _archiveSettings = repositoryManager.ArchiveSettingsRepository.Entities.First();
            _perimeter = NewPerimeter();
            _device = SystemPerimeterTests.NewDevice(Guid.NewGuid(), Vendor.Dahua);
            SystemPerimeterTests.Add(_perimeter, _device);

            // The same cleaner serves the record service and fills two parameters of the
            // ArchiveWorker.
            var archiveCleaner = new ArchiveCleaner(_archiveSettings, repositoryManager, _systemLog);
            _recordService = new RecordService(_archiveSettings, new PackageRecordStrategyProvider(_archiveSettings, repositoryManager),
                new RecordThreadProvider(), archiveCleaner, _systemLog);
            _archiveManager = new ArchiveManager(repositoryManager,
                new ArchiveWorker(_archiveSettings, archiveCleaner, archiveCleaner, _recordService), _perimeter);
            var serviceLocator = new SingletonServiceLocator();
            serviceLocator.Register<IAlarmWindowMessageService>(_alarmWindow);
            serviceLocator.Register<IArchiveManager>(_archiveManager);
            serviceLocator.Register<ISystemPerimeter>(_perimeter);
            // The locator is process-wide, so the one set by the latest constructor is used; the
            // shared xUnit collection keeps these tests from running in parallel.
            ServiceLocator.SetLocatorProvider(() => serviceLocator);

            // Subscribed before Load, so messages from any reaction are captured.
            _alarmWindow.NewMessage += (sender, e) => _messages.Add(e);
            _rules = new Rules(_archiveSettings, _perimeter, _systemLog, _alarmWindow);
            _rules.Load();
        }

        public void Dispose()
        {
            // Recordings stop before the record service is disposed, and both before the
            // connections and the database go.
            _archiveManager.StopAllRec();
            _recordService.Dispose();
            _perimeters.ForEach(perimeter => perimeter.CloseAllConnections());
            _db.Dispose();
        }

        private Perimeter NewPerimeter()
        {
            // Kept in the list so that Dispose closes its connections.
            var perimeter = SystemPerimeterTests.NewPerimeter();
            _perimeters.Add(perimeter);
            return perimeter;
        }

        private ISchedule Schedule(long id)
        {
            return _archiveSettings.ScheduleSettings.GetScheduleById(id);
        }

        /// <summary>
        /// One recorded channel with a window shown; the tests' waits treat duration as seconds.
        /// </summary>
        private static ReactionWithRecord Record(IChannel channel, int duration)
        {
            var reaction = new ReactionWithRecord();
            reaction.AddRecordedChannel(new ChannelRecordSettings { Channel = channel, IsRecording = true, Duration = duration, IsShowWindow = true });
            return reaction;
        }

        private AlarmInputRule SaveInputRule(IDevice device, int input, RuleStatus status, IChannel channel, int duration)
        {
            // A null name is passed, and the true flag is the one the reloaded rule reports as
            // IsRegisterEvent.
            var rule = new AlarmInputRule(null, true, device, input, Record(channel, duration)) { Status = status };
            _rules.SaveRule(rule);
            return rule;
        }

        private List<@event> Events(long channelId)
        {
            using (var context = new JalteVikEntities())
            {
                // A new context for each call, so each poll queries the database again.
                return context.events.Where(e => e.channel_id == channelId).ToList();
            }
        }

        private long[] LoggedEvents()
        {
            // Keeps entries from an hour before to an hour after now whose type lies between
            // MotionDetectionStart and AlarmInputStop, so only the alarm start and stop records
            // are compared, in order.
            return _systemLog.SearchForLogRecords(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1))
                .Select(record => record.event_type_id).Where(id => id >= (long)SystemLogEventTypes.MotionDetectionStart && id <= (long)SystemLogEventTypes.AlarmInputStop).ToArray();
        }

        /// <summary>
        /// Waits until the channel's archive event has its stop time stored.
        /// </summary>
        private void WaitUntilStopped(IChannel channel, int seconds)
        {
            // Polls every 100 ms until no event of the channel lacks a stop time or the deadline
            // passes; on timeout it returns quietly and the asserts that follow fail.
            var until = DateTime.Now.AddSeconds(seconds);
            while (Events(channel.Id).Any(e => e.stop_time == null) && DateTime.Now < until)
            {
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void SavedRulesAreFoundAfterReload()
        {
            var inputChannel = _device.Channels.First();
            var motionChannel = _device.Channels.Last();
            var inputRule = SaveInputRule(_device, 3, RuleStatus.Active, inputChannel, 2);
            var motionRule = new MotionDetectionRule("motion", Schedule(1), RuleStatus.Schedule, false, motionChannel, Record(motionChannel, 1));
            _rules.SaveRule(motionRule);

            // A second service on a new perimeter reads the rules back from the database, not from
            // the first service's memory.
            var reloaded = new Rules(_archiveSettings, NewPerimeter(), _systemLog, _alarmWindow);
            reloaded.Load();
            var input = Assert.Single(reloaded.AlarmInputRules);
            // The rule saved with a null name comes back with a generated name ending in its input
            // number, 3.
            Assert.Equal(new object[] { inputRule.Id, "cam: Тревожный вход 3", 3, _device.Id, RuleStatus.Active, true },
                new object[] { input.Id, input.Name, input.AlarmInputNumber, input.Device.Id, input.Status, input.IsRegisterEvent });
            var inputSettings = Assert.Single(input.ReactionWithRecord.ChannelRecordSettings);
            Assert.Equal(new object[] { inputChannel.Id, 2, true, true },
                new object[] { inputSettings.Channel.Id, inputSettings.Duration, inputSettings.IsRecording, inputSettings.IsShowWindow });
            var motion = Assert.Single(reloaded.MotionDetectionRules);
            Assert.Same(motion, reloaded.GetRule(RuleType.MotionDetectionRule, motionRule.Id));
            Assert.Equal(new object[] { "motion", motionChannel.Id, RuleStatus.Schedule, 1L, false },
                new object[] { motion.Name, motion.Channel.Id, motion.Status, motion.Schedule.Id, motion.IsRegisterEvent });
            Assert.Equal(motionChannel.Id, Assert.Single(motion.ReactionWithRecord.ChannelRecordSettings).Channel.Id);
            // Two rules give two reactions.
            Assert.Equal(2, reloaded.RuleReactions.Count);
            // Only the motion rule uses schedule 1, and no rule uses schedule 2 yet.
            Assert.True(reloaded.IsScheduleUsedInRules(1));
            Assert.False(reloaded.IsScheduleUsedInRules(2));

            // A schedule that only an external rule uses is in use too.
            _rules.SaveRule(new AlarmExternalRule("external", Schedule(2), RuleStatus.Schedule, false, Guid.NewGuid(), Guid.NewGuid(), Record(motionChannel, 1)));
            Assert.True(_rules.IsScheduleUsedInRules(2));
        }

        [Fact]
        public void AlarmInputRecordsShowsWindowAndLogsUntilDurationAfterItsEnd()
        {
            var channel = _device.Channels.Last();
            var rule = SaveInputRule(_device, 2, RuleStatus.Active, channel, 1);

            // Input 1 has no rule, so it shows nothing.
            _device.RaiseAlarmInput(1, true);
            Assert.Empty(_messages);
            _device.RaiseAlarmInput(2, true);
            // Recording starts at once and writes an alarm-input event that has no stop time yet.
            Assert.True(_recordService.IsRecording(channel.Id));
            var started = Assert.Single(Events(channel.Id));
            Assert.Equal((long)RecordEventType.AlarmInput, started.event_type_id);
            Assert.Null(started.stop_time);
            var message = Assert.IsType<DeviceAlarmInputEventArgs>(Assert.Single(_messages));
            Assert.Equal(rule.Id, message.Id);

            _device.RaiseAlarmInput(2, false);
            // The end of the alarm does not stop recording at once; it goes on for the rule's
            // duration of 1.
            Assert.True(_recordService.IsRecording(channel.Id));
            WaitUntilStopped(channel, 5);
            Assert.False(_recordService.IsRecording(channel.Id));
            Assert.NotNull(Assert.Single(Events(channel.Id)).stop_time);
            // The log holds one start and one stop entry for the alarm input.
            Assert.Equal(new[] { (long)SystemLogEventTypes.AlarmInputStart, (long)SystemLogEventTypes.AlarmInputStop }, LoggedEvents());
        }

        [Fact]
        public void MotionRecordsShowsWindowAndLogsUntilDurationAfterItsEnd()
        {
            var channel = _device.Channels.First();
            // Active with a null name and no schedule, and with event registration on.
            _rules.SaveRule(new MotionDetectionRule(null, null, RuleStatus.Active, true, channel, Record(channel, 1)));

            _device.RaiseMotionAlarm(channel, true);
            Assert.True(_recordService.IsRecording(channel.Id));
            Assert.Equal((long)RecordEventType.MotionDetection, Assert.Single(Events(channel.Id)).event_type_id);
            Assert.IsType<ChannelAlarmEventArgs>(Assert.Single(_messages));

            _device.RaiseMotionAlarm(channel, false);
            WaitUntilStopped(channel, 5);
            Assert.False(_recordService.IsRecording(channel.Id));
            Assert.NotNull(Assert.Single(Events(channel.Id)).stop_time);
            // Motion writes its own pair of log types.
            Assert.Equal(new[] { (long)SystemLogEventTypes.VideoMotionBegin, (long)SystemLogEventTypes.VideoMotionEnd }, LoggedEvents());
        }

        [Fact]
        public void ScheduledRuleReactsOnlyInsideItsIntervalAndDisabledRuleNever()
        {
            var channel = _device.Channels.First();
            // Saved disabled with duration 0.
            var disabled = SaveInputRule(_device, 1, RuleStatus.Disable, channel, 0);
            // Put on schedule before a schedule is chosen: it is saved and never in an interval.
            disabled.Status = RuleStatus.Schedule;
            _rules.SaveRule(disabled);
            // Schedule 2 does not cover the time the test runs, as the empty asserts below
            // require, while schedule 1 does.
            var rule = new AlarmInputRule(null, true, _device, 2, Record(channel, 0)) { Status = RuleStatus.Schedule, Schedule = Schedule(2) };
            _rules.SaveRule(rule);

            _device.RaiseAlarmInput(1, true);
            _device.RaiseAlarmInput(2, true);
            _device.RaiseAlarmInput(2, false);
            Assert.Empty(Events(channel.Id));
            Assert.Empty(_messages);

            rule.Schedule = Schedule(1);
            _rules.SaveRule(rule);
            // With duration 0, recording stops as soon as the alarm ends.
            _device.RaiseAlarmInput(2, true);
            Assert.True(_recordService.IsRecording(channel.Id));
            _device.RaiseAlarmInput(2, false);
            Assert.False(_recordService.IsRecording(channel.Id));
            Assert.Single(Events(channel.Id));
        }

        [Fact]
        public void AlarmEndInsideScheduleDoesNotSwallowTheNextAlarm()
        {
            var channel = _device.Channels.First();
            // An alarm end that arrives with no alarm in progress must leave the next start free
            // to record.
            var rule = new AlarmInputRule(null, false, _device, 1, Record(channel, 0)) { Status = RuleStatus.Schedule, Schedule = Schedule(1) };
            _rules.SaveRule(rule);

            _device.RaiseAlarmInput(1, false);
            _device.RaiseAlarmInput(1, true);
            Assert.True(_recordService.IsRecording(channel.Id));
        }

        [Fact]
        public void StopTimerOfAnAbortedRecordingDoesNotStopTheNextOne()
        {
            var channel = _device.Channels.First();
            // Duration 3: the alarm end arms a stop timer of 3 seconds.
            var rule = SaveInputRule(_device, 1, RuleStatus.Active, channel, 3);
            _device.RaiseAlarmInput(1, true);
            _device.RaiseAlarmInput(1, false);
            // Disabling the rule stops the recording at once, before that timer fires.
            rule.Status = RuleStatus.Disable;
            _rules.SaveRule(rule);
            Assert.False(_recordService.IsRecording(channel.Id));

            rule.Status = RuleStatus.Active;
            _rules.SaveRule(rule);
            _device.RaiseAlarmInput(1, true);
            // 3.5 s is past the first timer's 3 s; recording still running shows that the old
            // timer did not stop the new alarm, which has not ended.
            Thread.Sleep(3500);
            Assert.True(_recordService.IsRecording(channel.Id));
        }

        [Fact]
        public void RepeatedAutoStopAlarmRearmsTheStopTimer()
        {
            var channel = _device.Channels.First();
            var guid = Guid.NewGuid();
            // Matched by the first Guid, the one passed in the alarm arguments below.
            var rule = new AlarmExternalRule("external", null, RuleStatus.Active, false, guid, Guid.NewGuid(), Record(channel, 1));
            _rules.SaveRule(rule);

            // Called directly on the rule with its Guid; two starts in a row must restart the
            // 1-second stop timer, and the recording still has to end within the wait.
            rule.CheckAndPerformReactions(new ExternalClientAlarmEventArgs(guid, Guid.NewGuid(), "client", true), RecordEventType.AlarmInput);
            rule.CheckAndPerformReactions(new ExternalClientAlarmEventArgs(guid, Guid.NewGuid(), "client", true), RecordEventType.AlarmInput);
            Assert.True(_recordService.IsRecording(channel.Id));
            WaitUntilStopped(channel, 5);
            Assert.False(_recordService.IsRecording(channel.Id));
        }

        [Fact]
        public void DeletedRuleIsGoneAndNoLongerReacts()
        {
            var channel = _device.Channels.First();
            var rule = SaveInputRule(_device, 1, RuleStatus.Active, channel, 0);

            // Deleting removes the rule from memory, from its reaction and from both rule tables.
            _rules.Delete(rule);
            Assert.Empty(_rules.AlarmInputRules);
            Assert.Empty(_rules.RuleReactions);
            using (var context = new JalteVikEntities())
            {
                Assert.Empty(context.common_alarm_rule);
                Assert.Empty(context.alarm_input_rule);
            }
            // A deleted rule writes no event on a later alarm.
            _device.RaiseAlarmInput(1, true);
            Assert.Empty(Events(channel.Id));
        }

        [Fact]
        public void RemovingADeviceDropsItsRules()
        {
            // A second device, of another vendor, whose rules should go when it is removed.
            var other = SystemPerimeterTests.NewDevice(Guid.NewGuid(), Vendor.Sunell, "gate");
            SystemPerimeterTests.Add(_perimeter, other);
            var otherChannel = other.Channels.First();
            var kept = new AlarmInputRule(null, true, _device, 1, Record(_device.Channels.First(), 0)) { Status = RuleStatus.Active };
            // The kept rule records channels of both devices.
            kept.ReactionWithRecord.AddRecordedChannel(new ChannelRecordSettings { Channel = otherChannel, IsRecording = true });
            _rules.SaveRule(kept);
            SaveInputRule(other, 1, RuleStatus.Active, otherChannel, 0);
            _rules.SaveRule(new MotionDetectionRule(null, null, RuleStatus.Active, true, otherChannel, Record(otherChannel, 0)));

            // Removing the device deletes the rules bound to it and takes its channel out of the
            // kept rule's reaction, in memory and in the database.
            Assert.True(_perimeter.RemoveDevice(other));
            Assert.Same(kept, Assert.Single(_rules.AlarmInputRules));
            Assert.Empty(_rules.MotionDetectionRules);
            Assert.Equal(_device.Channels.First(), Assert.Single(kept.ReactionWithRecord.ChannelRecordSettings).Channel);
            using (var context = new JalteVikEntities())
            {
                Assert.Equal(kept.Id, Assert.Single(context.common_alarm_rule).id);
                Assert.Equal(_device.Channels.First().Id, Assert.Single(context.rule_reaction_with_record).channel_id);
            }
        }
    }
}
