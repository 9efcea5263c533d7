/*
 * Keeps archive record-folder and schedule settings in line with disk availability and device
 * changes. A caller first refreshes each folder's accessibility flag from the file system, then
 * processes errors. If no folder is accessible, every channel and alarm rule is switched to the
 * stop schedule and saved. Otherwise a new default folder may be chosen and channels on missing
 * folders are moved to it, with log entries. Event handlers, once attached, drop a removed
 * device's channel mappings and give the default folder to each channel of a successfully added
 * device.
 */
using System;
using System.IO;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using System.Linq;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class ArchiveSettingsManager : IArchiveSettingsManager
    {
        private readonly IArchiveSettings _archiveSettings;
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly IRepositoryManager _repositoryManager;
        private readonly IRuleService _ruleService;
        private readonly ISystemLog _systemLog;

        public ArchiveSettingsManager(IArchiveSettings archiveSettings, ISystemPerimeter systemPerimeter, IRepositoryManager repositoryManager, IRuleService ruleService, ISystemLog systemLog)
        {
            _archiveSettings = archiveSettings;
            _systemPerimeter = systemPerimeter;
            _repositoryManager = repositoryManager;
            _ruleService = ruleService;
            _systemLog = systemLog;
        }

        /// <summary>
        /// The constructor does not subscribe, so the device add and removal handlers below run
        /// only after this is called.
        /// </summary>
        public void AddManagerHandlers()
        {
            _systemPerimeter.DeviceRemovalStarted += ProcessRemoveDevice;
            _systemPerimeter.AddCompletedEvent += SystemPerimeterOnAddCompletedEvent;
        }

        /// <summary>
        /// IsAccessible is refreshed only here, so AreAllRecordFoldersAvailable and
        /// ProcessRecordFoldersAvailabilityErrors read stale flags unless this runs first.
        /// </summary>
        public void UpdateRecordFoldersAvailability()
        {
            foreach (IRecordFolder recordFolder in _archiveSettings.RecordFolders)
            {
                recordFolder.IsAccessible = Directory.Exists(recordFolder.Path);
            }
        }

        /// <summary>
        /// With an empty folder list All returns true.
        /// </summary>
        public bool AreAllRecordFoldersAvailable()
        {
            return _archiveSettings.RecordFolders.All(rf => rf.IsAccessible);
        }

        public void ProcessRecordFoldersAvailabilityErrors()
        {
            // This branch is also taken when there are no record folders at all.
            if (!_archiveSettings.RecordFolders.Any(rf => rf.IsAccessible)) // no one record folder is available
            {
                SetStopScheduleForAllChannels(_archiveSettings.ScheduleSettings);
                _repositoryManager.ScheduleSettingsRepository.Update(_archiveSettings.ScheduleSettings);

                SetStopScheduleForAlarmRules(_ruleService.AlarmInputRules, _archiveSettings);
                
                _systemLog.AddLogRecord(
                    DateTime.Now,
                    SystemLogEventTypes.ArchiveErrorNoAccessibleRecordFolders,
                    AccountHelper.CurrentUserIdentityName);

                // Returning here matters, because the First call below would throw when no folder
                // is accessible.
                return;
            }

            if (!_archiveSettings.DefaultRecordFolder.IsAccessible)
            {
                // The Any check above ensures First finds at least one accessible folder.
                _archiveSettings.DefaultRecordFolder = _archiveSettings.RecordFolders.First(rf => rf.IsAccessible); // get new default record folder
                _repositoryManager.ArchiveSettingsRepository.UpdateDefaultRecordFolder(_archiveSettings.DefaultRecordFolder.Id);
            }

            foreach (IRecordFolder recordFolder in _archiveSettings.RecordFolders.Where(rf => !rf.IsAccessible))
            {
                // ToList snapshots the ids before AddOrUpdateRecordFolder changes the
                // channel-to-folder mapping that GetChannelsIds reads.
                List<long> channelIds = _archiveSettings.GetChannelsIds(recordFolder).ToList();
                foreach (long channelId in channelIds)
                {
                    _archiveSettings.AddOrUpdateRecordFolder(channelId, _archiveSettings.DefaultRecordFolder);
                }

                _systemLog.AddLogRecord(
                    DateTime.Now,
                    SystemLogEventTypes.ArchiveErrorRecordFolderNotAccessible,
                    AccountHelper.CurrentUserIdentityName,
                    new[] { recordFolder.Path });

                _systemLog.AddLogRecord(
                    DateTime.Now,
                    SystemLogEventTypes.ArchiveErrorChangeChannelRecordFolder,
                    AccountHelper.CurrentUserIdentityName,
                    new[] { recordFolder.Path, _archiveSettings.DefaultRecordFolder.Path });
            }

            // Called once, after every channel has been moved, rather than once per folder.
            _archiveSettings.UpdateChannelRecordFolderCorrespondence();
        }

        private static void SetStopScheduleForAlarmRules(IEnumerable<AlarmInputRule> alarmInputRules, IArchiveSettings archiveSettings)
        {
            // The same stop schedule instance is assigned to every rule.
            ISchedule stopSchedule = archiveSettings.ScheduleSettings.GetScheduleById(ArchiveConstants.StopScheduleId);
            foreach (AlarmInputRule alarmInputRule in alarmInputRules)
            {
                alarmInputRule.Schedule = stopSchedule;
                
                // Each rule gets its own context and SaveChanges call, so if one rule fails, the
                // rules before it stay saved.
                using (var entities = new JalteVikEntities())
                {
                    bool ruleAdded;
                    bool ruleUpdated;
                    alarmInputRule.Save(entities, out ruleAdded, out ruleUpdated);
                    entities.SaveChanges();
                }
            }
        }

        private static void SetStopScheduleForAllChannels(IScheduleSettings scheduleSettings)
        {
            ISchedule stopSchedule = scheduleSettings.GetScheduleById(ArchiveConstants.StopScheduleId);
            // ToList snapshots the pairs because AddOrUpdate changes Items inside the loop. The !=
            // on interfaces compares references, so only channels not already holding the stop
            // schedule object are changed.
            List<KeyValuePair<long, ISchedule>> notStopSchedulesList = scheduleSettings.Items.Where(kvp => kvp.Value != stopSchedule).ToList();
            foreach (var keyValuePair in notStopSchedulesList)
            {
                scheduleSettings.AddOrUpdate(keyValuePair.Key, stopSchedule);
            }
        }

        private void ProcessRemoveDevice(object sender, DeviceRemovalEventArgs eventArgs)
        {
            IDevice device = eventArgs.Device;

            // A removal event without a device leaves the settings untouched.
            if (device == null)
                return;

            foreach (IChannel channel in device.Channels)
            {
                _archiveSettings.ScheduleSettings.RemoveChannelById(channel.Id);
                _archiveSettings.RemoveRecordFolder(channel.Id);

                // The mapping is removed both in memory and in the repository for each channel.
                _repositoryManager.ArchiveSettingsRepository.DeleteChannelRecordFolderCorrespondence(channel.Id);
            }
        }

        private void SystemPerimeterOnAddCompletedEvent(object sender, AddCompletedEventEventArgs addCompletedEventEventArgs)
        {
            // A failed addition leaves the settings unchanged.
            if (!addCompletedEventEventArgs.Sucessful)
                return;

            var device = addCompletedEventEventArgs.Device;

            foreach (IChannel channel in device.Channels)
            {
                // This only updates the in-memory mapping, because no repository call is made
                // here.
                _archiveSettings.AddOrUpdateRecordFolder(channel.Id, _archiveSettings.DefaultRecordFolder);
            }
        }
    }
}
