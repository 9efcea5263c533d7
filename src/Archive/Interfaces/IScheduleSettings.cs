using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.ViewModel;
namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides methods to deal with schedule settings.
    /// </summary>
    public interface IScheduleSettings
    {
        /// <summary>
        /// Pairs of channel id and the schedule assigned to that channel.
        /// </summary>
        IEnumerable<KeyValuePair<long, ISchedule>> Items { get; }
        /// <summary>
        /// Assigns a schedule to a channel or replaces the existing one.
        /// </summary>
        void AddOrUpdate(long channelId, ISchedule schedule);

        /// <summary>
        /// Removes the channel's schedule assignment.
        /// </summary>
        void RemoveChannelById(long channelId);

        /// <summary>
        /// Whether the channel has a schedule assigned.
        /// </summary>
        bool ContainsChannelId(long channelId);
        /// <summary>
        /// Raised when schedule settings change.
        /// </summary>
        event EventHandler ScheduleSettingsChangedEvent;

        /// <summary>
        /// Schedule of a channel, indexed by channel id.
        /// </summary>
        ISchedule this[long channelId] { get; set; }

        /// <summary>
        /// Looks up a schedule by its own id, not by channel id.
        /// </summary>
        ISchedule GetScheduleById(long id);

        /// <summary>
        /// Collection of all schedules.
        /// </summary>
        ObservableCollection<ISchedule> Schedules { get; }

        /// <summary>
        /// Adds a schedule to Schedules.
        /// </summary>
        void AddSchedule(ISchedule pSchedule);

        /// <summary>
        /// Removes a schedule by its own id.
        /// </summary>
        void RemoveScheduleById(long id);

        /// <summary>
        /// Stores the schedule.
        /// </summary>
        void SaveSchedule(ISchedule pSchedule);

        /// <summary>
        /// Looks up the schedule assigned to a channel.
        /// </summary>
        ISchedule GetScheduleByChannelId(long channelId);

        /// <summary>
        /// Ids of channels that use the given schedule.
        /// </summary>
        IEnumerable<long> GetChannelsIdsForScheduleId(long scheduleId);

        /// <summary>
        /// Checks modifications of constant and temporary schedules by comparing current schedules and schedules from the repository.
        /// </summary>
        /// <param name="schedules">Collection of schedules.</param>
        /// <returns>Result of checking.</returns>
        bool CheckScheduleChanges(IEnumerable<ISchedule> schedules);

        /// <summary>
        /// Same check for a single schedule.
        /// </summary>
        bool CheckScheduleChanges(ISchedule schedule);

        /// <summary>
        /// Refreshes the copies of schedules.
        /// </summary>
        void RefreshCopiedSchedules();
    }
}
