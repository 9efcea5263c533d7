/*
 * Keeps cached lists of three kinds of alarm rule (alarm input, motion detection and external) in
 * step with the database, and uses them to react to device alarm events. Load subscribes to device
 * removal, rebuilds the three lists from common_alarm_rule rows through RestoreRules, and then
 * attaches handlers to the three vendor alarm services. Incoming alarm-input and video-motion
 * events are matched against the cached lists and passed to the matching rule's
 * CheckAndPerformReactions together with a system-log callback, while external client input only
 * writes a log record. SaveRule and Delete each work through a fresh JalteVikEntities context,
 * update the lists, write system-log records and rebuild the RuleReactions snapshot, which
 * RestoreRules must already have created.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Globalization;
using System.Linq;
using Entities.DeviceOriented;
using NLog;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Properties;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using Channel = Entities.DeviceOriented.Channel;

namespace JALTEVIK.BusinessLogic.RuleService
{
    public class RuleService : IRuleService
    {
        /// <summary>
        /// Cache of alarm-input rules; the AlarmInputRules property returns this same list object,
        /// so changes made here are visible to every caller holding it.
        /// </summary>
        private readonly List<AlarmInputRule> _alarmInputRules = new List<AlarmInputRule>();
        private readonly IArchiveSettings _archiveSettings;
        /// <summary>
        /// Cache of motion-detection rules, exposed as the same list object through
        /// MotionDetectionRules.
        /// </summary>
        private readonly List<MotionDetectionRule> _motionDetectionRules = new List<MotionDetectionRule>();
        /// <summary>
        /// Cache of external rules, exposed as the same list object through AlarmExternalRules.
        /// </summary>
        private readonly List<AlarmExternalRule> _alarmExternalRules = new List<AlarmExternalRule>();
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly ISystemLog _systemLog;
        /// <summary>
        /// Guards Load so that the device-removal subscription, the restore and the alarm-service
        /// subscriptions happen once per instance.
        /// </summary>
        private bool _isLoaded;

        protected static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only stores dependencies; no events are subscribed and no rules are read until Load
        /// runs.
        /// </summary>
        public RuleService(IArchiveSettings archiveSettings, ISystemPerimeter systemPerimeter, ISystemLog systemLog,
            IAlarmWindowMessageService alarmWindowMessageService)
        {
            _archiveSettings = archiveSettings;
            _systemPerimeter = systemPerimeter;
            _systemLog = systemLog;
        }

        /// <summary>
        /// Subscribed in Load and raised by the system perimeter when a device starts being
        /// removed.
        /// </summary>
        private void SystemPerimeterOnDeviceRemovalStarted(object sender, DeviceRemovalEventArgs deviceRemovalEventArgs)
        {
            RemoveRulesForDevice(deviceRemovalEventArgs.Device);
        }

        /// <summary>
        /// For every rule in the list, drops each recorded-channel setting whose channel belongs to
        /// the removed device, and saves only the rules that actually lost a setting. For example,
        /// a rule recording channels on devices A and B, with B removed, keeps only A's setting and
        /// is saved once.
        /// </summary>
        private void RemoveDeletedDeviceFromRecordeableRules<TRecordeableRule>(
            List<TRecordeableRule> recordeableRules, IDevice removedDevice) where TRecordeableRule : RecordeableRule
        {
            foreach (var rule in recordeableRules)
            {
                var settings = rule.ReactionWithRecord.ChannelRecordSettings.Where(
                    settings1 => settings1.Channel.CoupledDevice == removedDevice);
                var isModified = false;
                // ToList snapshots the matches, so the removal loop works over a fixed copy rather
                // than the live filtered query.
                foreach (var settingsRemoved in settings.ToList())
                {
                    rule.ReactionWithRecord.RemoveRecordedChannelSetting(settingsRemoved);
                    isModified = true;
                }
                // SaveRule also rebuilds RuleReactions, once for each rule saved here.
                if (isModified)
                    SaveRule(rule);
            }
        }

        /// <summary>
        /// Deletes the rows of each given rule in one shared context and commits once at the end.
        /// The sequence is enumerated here, so a lazy Where over the cache lists must be passed
        /// before those lists change.
        /// </summary>
        private void RemoveUnusedRules<TRecordeableRule>(IEnumerable<TRecordeableRule> recordeableRules)
            where TRecordeableRule : RecordeableRule
        {
            using (var context = new JalteVikEntities())
            {
                foreach (var rule in recordeableRules)
                {
                    rule.DeleteRuleFromDb(context);
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Order matters: recorded channels pointing at the device are first stripped from all
        /// three rule kinds and saved. Then the input and motion rules bound to the device are
        /// deleted from the database, and only after that are they removed from the cache and their
        /// reactions aborted. External rules are only stripped of recorded channels.
        /// </summary>
        private void RemoveRulesForDevice(IDevice removedDevice)
        {
            RemoveDeletedDeviceFromRecordeableRules(MotionDetectionRules, removedDevice);
            RemoveDeletedDeviceFromRecordeableRules(AlarmInputRules, removedDevice);
            RemoveDeletedDeviceFromRecordeableRules(AlarmExternalRules, removedDevice);
            RemoveUnusedRules(MotionDetectionRules.Where(rule => rule.Channel.CoupledDevice == removedDevice));
            RemoveUnusedRules(AlarmInputRules.Where(rule => rule.Device == removedDevice));
            // ToList snapshots the matches so that removing from _alarmInputRules inside the loop
            // does not break the enumeration.
            foreach (
                var rule in AlarmInputRules.Where(rule => rule.Device == removedDevice).ToList())
            {
                _alarmInputRules.Remove(rule);
                rule.AbortReactions();
            }
            // Same snapshot pattern for motion rules, matched through the device that the rule's
            // channel is coupled to.
            foreach (
                var rule in MotionDetectionRules.Where(rule => rule.Channel.CoupledDevice == removedDevice).ToList())
            {
                _motionDetectionRules.Remove(rule);
                rule.AbortReactions();
            }
        }

        /// <summary>
        /// A second call returns at once. The flag is set before RestoreRules runs, so a call made
        /// after an exception during the restore also returns at once.
        /// </summary>
        public void Load()
        {
            if (_isLoaded)
                return;

            // Subscribed before the rules are restored, so device removal is tracked from the
            // start of loading.
            _systemPerimeter.DeviceRemovalStarted += SystemPerimeterOnDeviceRemovalStarted;

            _isLoaded = true;
            RestoreRules();
            SubscribeToAlarmServiceEvents();
        }

        public bool IsScheduleUsedInRules(long scheduleId)
        {
            // Alarm-input, motion-detection and external rules are checked.
            return _alarmInputRules.Any(rule => rule.Schedule != null && rule.Schedule.Id == scheduleId) ||
                   _motionDetectionRules.Any(rule => rule.Schedule != null && rule.Schedule.Id == scheduleId) ||
                   _alarmExternalRules.Any(rule => rule.Schedule != null && rule.Schedule.Id == scheduleId);
        }

        /// <summary>
        /// Rebuilds all three caches from the database, discarding the existing entries, and then
        /// sets RuleReactions. It does not subscribe to any events, so it can be called again after
        /// Load to reload. Each common_alarm_rule row may produce one rule of each kind, built only
        /// from the first child entity of that kind.
        /// </summary>
        public void RestoreRules()
        {
            _alarmInputRules.Clear();
            _motionDetectionRules.Clear();
            _alarmExternalRules.Clear();
            using (var context = new JalteVikEntities())
            {
                foreach (var commonAlarmRule in context.common_alarm_rule)
                {
                    // Looked up once per row and shared by every rule kind built from that row.
                    var schedule = _archiveSettings.ScheduleSettings.GetScheduleById(commonAlarmRule.schedule_id);
                    if (commonAlarmRule.alarm_input_rule.Any())
                    {
                        var alarmInputRuleEntity = commonAlarmRule.alarm_input_rule.First();
                        // Matches the device by device_id, but only when the device navigation
                        // property is loaded; otherwise no device is found.
                        var device = _systemPerimeter.DeviceCollection.FirstOrDefault(
                            device1 => alarmInputRuleEntity.device != null && device1.Id == alarmInputRuleEntity.device_id);
                        // continue skips the rest of this row, so when the device is missing, a
                        // motion or external part of the same common_alarm_rule is not loaded
                        // either.
                        if (device == null) continue;
                        // Status defaults to Disable; otherwise it is the stored status id cast to
                        // RuleStatus, so stored ids must line up with the enum values.
                        var status = RuleStatus.Disable;
                        if (alarmInputRuleEntity.common_alarm_rule != null)
                            status = (RuleStatus) alarmInputRuleEntity.common_alarm_rule.common_alarm_rule_status_id;

                        // Only an is_register_event of 1 counts as registering events; 0 or any
                        // other number gives false.
                        _alarmInputRules.Add(new AlarmInputRule(
                            commonAlarmRule.name,
                            schedule,
                            status,
                            (commonAlarmRule.is_register_event == 1),
                            device,
                            alarmInputRuleEntity.alarm_input_no,
                            commonAlarmRule.id,
                            GetReactionWithRecord(commonAlarmRule)));
                    }
                    if (commonAlarmRule.motion_detection_rule.Any())
                    {
                        var motionDetectionRuleEntity = commonAlarmRule.motion_detection_rule.First();
                        // The device is found through the channel's device_id, and then the
                        // channel within that device's Channels through channel_id; a miss at
                        // either step skips the row.
                        var device = _systemPerimeter.DeviceCollection.FirstOrDefault(
                            device1 => motionDetectionRuleEntity.channel != null && device1.Id == motionDetectionRuleEntity.channel.device_id);
                        if (device == null) continue;
                        var channel = device.Channels.FirstOrDefault(
                            channel1 => channel1.Id == motionDetectionRuleEntity.channel_id);
                        if (channel == null) continue;
                        var status = RuleStatus.Disable;
                        if (motionDetectionRuleEntity.common_alarm_rule != null)
                            status = (RuleStatus) motionDetectionRuleEntity.common_alarm_rule.common_alarm_rule_status_id;

                        _motionDetectionRules.Add(new MotionDetectionRule(
                            commonAlarmRule.name,
                            schedule,
                            status,
                            (commonAlarmRule.is_register_event == 1),
                            channel,
                            commonAlarmRule.id,
                            GetReactionWithRecord(commonAlarmRule)));
                    }

                    if (commonAlarmRule.alarm_external.Any())
                    {
                        var alarmExternalRuleEntity = commonAlarmRule.alarm_external.First();
                        var status = RuleStatus.Disable;
                        if (alarmExternalRuleEntity.common_alarm_rule != null)
                            status = (RuleStatus) alarmExternalRuleEntity.common_alarm_rule.common_alarm_rule_status_id;

                        // External rules need no device lookup. Their guid and user_id strings go
                        // through Guid.Parse, which throws on a null or malformed value and so
                        // ends the whole restore.
                        _alarmExternalRules.Add(new AlarmExternalRule(
                            commonAlarmRule.name,
                            schedule,
                            status,
                            (commonAlarmRule.is_register_event == 1),
                            Guid.Parse(alarmExternalRuleEntity.guid),
                            Guid.Parse(alarmExternalRuleEntity.user_id),
                            GetReactionWithRecord(commonAlarmRule),
                            commonAlarmRule.id));
                    }
                }
            }
            // Set here for the first time; RefreshReactionRules depends on this because it calls
            // Clear on the current list.
            RuleReactions = GetRuleReactions();
        }
        
        /// <summary>
        /// Builds the recording reaction from the row's rule_reaction_with_record entries. It keeps
        /// only entries whose channel is loaded and whose device and channel still exist in the
        /// perimeter; all other entries are dropped without notice.
        /// </summary>
        private ReactionWithRecord GetReactionWithRecord(common_alarm_rule commonAlarmRule)
        {
            var reactionWithRecord = new ReactionWithRecord();
            foreach (var reaction in commonAlarmRule.rule_reaction_with_record.Where(reaction => reaction.channel != null))
            {
                var device =
                    _systemPerimeter.DeviceCollection.FirstOrDefault(
                        device1 => device1.Id == reaction.channel.device_id);
                if (device != null)
                {
                    var channel = device.Channels.FirstOrDefault(channel1 => channel1.Id == reaction.channel_id);
                    // An is_recording of 1 means true. IsShowWindow is true only when
                    // show_in_alarm_window is 1, so null and 0 both give false.
                    if (channel != null)
                        reactionWithRecord.AddRecordedChannel(new ChannelRecordSettings
                                                                  {
                                                                      Id = reaction.id,
                                                                      Channel = channel,
                                                                      IsRecording = (reaction.is_recording == 1),
                                                                      Duration = reaction.duration,
                                                                      IsShowWindow =
                                                                          (reaction.show_in_alarm_window == 1) &&
                                                                          (reaction.show_in_alarm_window.HasValue)
                                                                  });
                }
            }
            return reactionWithRecord;
        }

        /// <summary>
        /// Attaches the same three handlers to each vendor service singleton. It is called only
        /// from Load, so reloading through RestoreRules does not attach the handlers twice.
        /// </summary>
        private void SubscribeToAlarmServiceEvents()
        {
            var alarmServices = new[]
                                    {
                                        DahuaAlarmService.Instance, HikAlarmService.Instance, SunellAlarmService.Instance
                                    };

            foreach (var alarmService in alarmServices)
            {
                alarmService.ChannelAlarm += AlarmServiceOnChannelAlarm;
                alarmService.DeviceAlarm += AlarmServiceOnDeviceAlarm;
                alarmService.DeviceAlarmInput += AlarmServiceOnDeviceAlarmInput;
            }
        }

        /// <summary>
        /// Passes a fresh context to rule.Save, which reports through two flags whether the rule is
        /// new or whether its content changed. A new rule is added to the cache for its kind and
        /// logged as created; otherwise, a content change is logged for input and motion rules
        /// only. The context is committed after the logging, and RuleReactions is rebuilt
        /// afterwards, so RestoreRules must have run first.
        /// </summary>
        public void SaveRule(Rule rule)
        {
            using (var context = new JalteVikEntities())
            {
                bool isAddedRule, isChangedRuleContent;
                rule.Save(context, out isAddedRule, out isChangedRuleContent);
                // A new rule takes precedence, so it never also produces a change record.
                if (isAddedRule)
                {
                    if (rule is AlarmInputRule)
                    {
                        var alarmInputRule = rule as AlarmInputRule;
                        _alarmInputRules.Add(alarmInputRule);
                        _systemLog.AddLogRecord(DateTime.Now,
                                                SystemLogEventTypes.CreatingAlarmRules,
                                                string.Empty,
                                                new[] {rule.Name},
                                                alarmInputRule.Device,
                                                null);
                    }
                    if (rule is MotionDetectionRule)
                    {
                        var motionDetectionRule = rule as MotionDetectionRule;
                        _motionDetectionRules.Add(motionDetectionRule);
                        _systemLog.AddLogRecord(DateTime.Now,
                                                SystemLogEventTypes.CreatingAlarmRules,
                                                string.Empty,
                                                new[] {rule.Name},
                                                motionDetectionRule.Channel.CoupledDevice,
                                                motionDetectionRule.Channel);
                    }
                    if (rule is AlarmExternalRule)
                    {
                        // External rules are logged without a device or channel.
                        _alarmExternalRules.Add(rule as AlarmExternalRule);
                        _systemLog.AddLogRecord(DateTime.Now,
                                                SystemLogEventTypes.CreatingAlarmRules,
                                                string.Empty,
                                                new[] { rule.Name },
                                                null,
                                                null);
                    }
                }
                else if (isChangedRuleContent)
                {
                    var alarmInputRule = rule as AlarmInputRule;
                    if (alarmInputRule != null)
                    {
                        // The change record carries the alarm input number as invariant-culture
                        // text; for example, input 3 becomes "3".
                        _systemLog.AddLogRecord(DateTime.Now,
                                                SystemLogEventTypes.AlarmRuleAlarmInputRuleChange,
                                                string.Empty,
                                                new[] {alarmInputRule.AlarmInputNumber.ToString(CultureInfo.InvariantCulture)},
                                                alarmInputRule.Device, 
                                                null);

                    }
                    var motionDetectionRule = rule as MotionDetectionRule;
                    if (motionDetectionRule != null)
                    {
                        _systemLog.AddLogRecord(DateTime.Now,
                                                SystemLogEventTypes.AlarmRuleMotionDetectionRuleChange,
                                                string.Empty,
                                                null,
                                                motionDetectionRule.Channel.CoupledDevice,
                                                motionDetectionRule.Channel);
                    }
                }
                
                context.SaveChanges();
                RefreshReactionRules();
            }
        }

        /// <summary>
        /// A null rule is ignored. Any other rule must be a RecordeableRule with a
        /// ReactionWithRecord, or the cast or the null check throws. Reactions are aborted first,
        /// then all recorded channels are removed and saved through SaveRule, which uses its own
        /// context, before the rule rows are deleted in this context.
        /// </summary>
        public void Delete(Rule rule)
        {
            if (rule == null) return;

            using (var context = new JalteVikEntities())
            {
                rule.AbortReactions();
                var isModified = false;
                // Copies the settings so that removal works over a fixed list rather than the live
                // collection.
                var channelRecordSettings = new List<ChannelRecordSettings>();
                var reactionWithRecord = ((RecordeableRule) rule).ReactionWithRecord;
                if (reactionWithRecord == null) throw new ArgumentNullException("reactionWithRecord");
                channelRecordSettings.AddRange(reactionWithRecord.ChannelRecordSettings);
                foreach (var settingsRemoved in channelRecordSettings)
                {
                    reactionWithRecord.RemoveRecordedChannelSetting(settingsRemoved);
                    isModified = true;
                }
                if (isModified)
                    SaveRule(rule);

                rule.DeleteRuleFromDb(context);
                context.SaveChanges();
            }

            // Cache removal and logging happen after the database commit; external rules are
            // removed from the cache without a log record.
            if (rule is MotionDetectionRule)
            {
                var motionDetectionRule = rule as MotionDetectionRule;
                _motionDetectionRules.Remove(motionDetectionRule);
                _systemLog.AddLogRecord(DateTime.Now,
                                        SystemLogEventTypes.DeletingAlarmRules,
                                        string.Empty,
                                        new[] {rule.Name},
                                        motionDetectionRule.Channel.CoupledDevice,
                                        motionDetectionRule.Channel);
            }
            else if (rule is AlarmInputRule)
            {
                var alarmInputRule = rule as AlarmInputRule;
                _alarmInputRules.Remove(alarmInputRule);
                _systemLog.AddLogRecord(DateTime.Now,
                                        SystemLogEventTypes.DeletingAlarmRules,
                                        string.Empty,
                                        new[] {rule.Name},
                                        alarmInputRule.Device,
                                        null);
            }
            else if (rule is AlarmExternalRule)
            {
                _alarmExternalRules.Remove((AlarmExternalRule) rule);
            }
            RefreshReactionRules();
        }

        /// <summary>
        /// Returns the live cache list, not a copy.
        /// </summary>
        public List<AlarmInputRule> AlarmInputRules
        {
            get { return _alarmInputRules; }
        }

        public List<MotionDetectionRule> MotionDetectionRules
        {
            get { return _motionDetectionRules; }
        }

        public List<AlarmExternalRule> AlarmExternalRules
        {
            get { return _alarmExternalRules; }
        }

        /// <summary>
        /// Snapshot of every rule_reaction_with_record row in the database, not only the rows of
        /// cached rules; it stays null until RestoreRules runs.
        /// </summary>
        public List<rule_reaction_with_record> RuleReactions { get; private set; }

        /// <summary>
        /// Takes the first input rule whose device and alarm input number both match; if none
        /// matches, the event is ignored. The rule id is written into the event args before
        /// CheckAndPerformReactions receives them, together with a log callback whose event type
        /// depends on IsActive: signal when active, signal end otherwise.
        /// </summary>
        private void AlarmServiceOnDeviceAlarmInput(object sender,
                                                    DeviceAlarmInputEventArgs deviceAlarmInputEventArgs)
        {
            var alarmInputRule = _alarmInputRules.FirstOrDefault(rule => rule.Device == deviceAlarmInputEventArgs.Device
                                                                         &&
                                                                         (rule.AlarmInputNumber ==
                                                                          deviceAlarmInputEventArgs.AlarmInputNumber));
            if (alarmInputRule != null)
            {
                deviceAlarmInputEventArgs.Id = alarmInputRule.Id;
                alarmInputRule.CheckAndPerformReactions(deviceAlarmInputEventArgs, RecordEventType.AlarmInput,
                    () => _systemLog.AddLogRecord(deviceAlarmInputEventArgs.DateTime,
                        deviceAlarmInputEventArgs.IsActive ? SystemLogEventTypes.AlarmInputSignal : SystemLogEventTypes.AlarmInputSignalEnd,
                        AccountHelper.CurrentUserIdentityName,
                        new[]
                            {
                                deviceAlarmInputEventArgs.AlarmInputNumber.
                                    ToString(CultureInfo.InvariantCulture)
                            },
                        deviceAlarmInputEventArgs.Device,
                        null));
            }
        }

        private void AlarmServiceOnDeviceAlarm(object sender,
                                               DeviceAlarmEventArgs deviceAlarmEventArgs)
        {
        }

        /// <summary>
        /// Only VideoMotion alarms are handled. The first motion rule on the same channel instance
        /// receives the event, with its id copied into the args and a begin or end log callback
        /// chosen by IsActive.
        /// </summary>
        private void AlarmServiceOnChannelAlarm(object sender,
                                                ChannelAlarmEventArgs
                                                    channelAlarmEventArgs)
        {
            if (channelAlarmEventArgs.ChannelAlarmType == ChannelAlarmTypes.VideoMotion)
            {
                var motionDetectionRule =
                    _motionDetectionRules.FirstOrDefault(rule => rule.Channel == channelAlarmEventArgs.Channel);
                if (motionDetectionRule != null)
                {
                    channelAlarmEventArgs.Id = motionDetectionRule.Id;
                    motionDetectionRule.CheckAndPerformReactions(channelAlarmEventArgs, RecordEventType.MotionDetection,
                    () => _systemLog.AddLogRecord(channelAlarmEventArgs.DateTime,
                        channelAlarmEventArgs.IsActive ? SystemLogEventTypes.VideoMotionBegin : SystemLogEventTypes.VideoMotionEnd,
                        AccountHelper.CurrentUserIdentityName,
                        null,
                        channelAlarmEventArgs.Channel.CoupledDevice,
                        channelAlarmEventArgs.Channel));
                }
            }
        }

        /// <summary>
        /// Finds the external rule by its Guid and writes the rule id into the args. A log record
        /// is written only when the rule is not disabled, registers events, and integration is
        /// enabled in the application settings. For example, a rule whose Status is Disable is
        /// matched but never logged.
        /// </summary>
        public void AlarmServiceOnExternalClientInput(ExternalClientAlarmEventArgs e)
        {
            var alarmExternalRule =
                AlarmExternalRules.FirstOrDefault(r => r.Guid == e.AlarmRuleGuid);
            if (alarmExternalRule != null)
            {
                e.Id = alarmExternalRule.Id;
                if (alarmExternalRule.Status != RuleStatus.Disable && alarmExternalRule.IsRegisterEvent && ApplicationSettings.EnableIntegration)
                {
                    _systemLog.AddLogRecord(e.DateTime,
                        SystemLogEventTypes.ExternalClientExecuteAlarmRule,
                        AccountHelper.CurrentUserIdentityName,
                        new[] { e.Client, alarmExternalRule.Name },
                        null, null);
                }
            }
        }

        /// <summary>
        /// Looks up a cached rule by kind and id; an unknown kind, or an id that is not in the
        /// cache, gives null.
        /// </summary>
        public RecordeableRule GetRule(RuleType ruleType, long idRule)
        {
            switch (ruleType)
            {
                case RuleType.AlarmInputRule:
                    return AlarmInputRules.FirstOrDefault(alarm => alarm.Id == idRule);
                case RuleType.MotionDetectionRule:
                    return MotionDetectionRules.FirstOrDefault(alarm => alarm.Id == idRule);
                case RuleType.AlarmExternalRule:
                    return AlarmExternalRules.FirstOrDefault(alarm => alarm.Id == idRule);
            }
            return null;
        }

        /// <summary>
        /// Copies all rows into a new list inside a short-lived context, so the list is filled
        /// before the context is disposed.
        /// </summary>
        private List<rule_reaction_with_record> GetRuleReactions()
        {
            var list = new List<rule_reaction_with_record>();
            using (var context = new JalteVikEntities())
            {
                list.AddRange(context.rule_reaction_with_record);
            }
            return list;
        }

        /// <summary>
        /// Empties the old list before replacing it, so a caller still holding the earlier
        /// reference sees an empty list rather than stale rows. It throws if RuleReactions has
        /// never been set.
        /// </summary>
        private void RefreshReactionRules()
        {
            RuleReactions.Clear();
            RuleReactions = GetRuleReactions();
        }
    }
}
