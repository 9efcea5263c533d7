/*
 * Keeps in memory which schedule each channel uses and the set of known schedules. It writes
 * creations, updates and deletions through the repository manager, and tells whether edited
 * schedules differ from the repository's stored entities. AddOrUpdate and AddSchedule create a
 * schedule in the repository first when its Id is 0, then look it up by Id in the observable
 * collection. Channel bindings, channel removals and schedule edits surface through
 * ScheduleSettingsChangedEvent. The change checks compare against the query taken at construction
 * or by RefreshCopiedSchedules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class ScheduleSettings : IScheduleSettings
    {
        private readonly IRepositoryManager _repositoryManager;
        /// <summary>
        /// Baseline the change checks compare against; set from the repository's Entities in the
        /// constructor and again only by RefreshCopiedSchedules.
        /// </summary>
        private IQueryable<ISchedule> _copiedSchedules; 

        /// <summary>
        /// Maps a channel Id to its schedule; several channels can share one instance.
        /// </summary>
        private readonly IDictionary<long, ISchedule> _channelsSchedules = new Dictionary<long, ISchedule>();
        /// <summary>
        /// AddOrUpdate and AddSchedule add a schedule here only when no entry with its Id exists
        /// yet.
        /// </summary>
        private readonly ObservableCollection<ISchedule> _schedules = new ObservableCollection<ISchedule>();

        public IEnumerable<KeyValuePair<long, ISchedule>> Items
        {
            get { return _channelsSchedules; }
        }

        public ObservableCollection<ISchedule> Schedules
        {
            get { return _schedules; }
        }

        public ScheduleSettings(IRepositoryManager repositoryManager)
        {
            _repositoryManager = repositoryManager;
            _copiedSchedules = _repositoryManager.ScheduleRepository.Entities;
        }

        /// <summary>
        /// Binds a channel to a schedule, replacing any earlier binding. If the collection already
        /// holds a schedule with the same Id, the channel gets that held instance rather than the
        /// argument, and the handler is attached to it.
        /// </summary>
        public void AddOrUpdate(long channelId, ISchedule pSchedule)
        {
            if (pSchedule == null)
            {
                throw new NullReferenceException("pSchedule");
            }

            // Creation comes before the lookup below, so the lookup sees the schedule's Id as it
            // stands after Create.
            if (pSchedule.Id == 0)
            {
                _repositoryManager.ScheduleRepository.Create(pSchedule);
            }

            var schedule = _schedules.FirstOrDefault(s => s.Id == pSchedule.Id);
            if (schedule == null)
            {
                _schedules.Add(pSchedule);
                schedule = pSchedule;
            }

            if (_channelsSchedules.ContainsKey(channelId))
            {
                _channelsSchedules[channelId] = schedule;
            }
            else
            {
                _channelsSchedules.Add(channelId, schedule);
            }

            // Raised before the handler is attached. The handler is detached first, so a schedule
            // bound again or to several channels raises the event once per edit.
            OnScheduleSettingsChanged(this, EventArgs.Empty);
            schedule.ScheduleChanged -= OnScheduleSettingsChanged;
            schedule.ScheduleChanged += OnScheduleSettingsChanged;
        }

        /// <summary>
        /// Like AddOrUpdate without a channel: no binding, no event and no handler attached, so
        /// edits to this schedule raise nothing here until it is bound.
        /// </summary>
        public void AddSchedule(ISchedule pSchedule)
        {
            if (pSchedule.Id == 0)
            {
                _repositoryManager.ScheduleRepository.Create(pSchedule);
            }

            var schedule = _schedules.FirstOrDefault(s => s.Id == pSchedule.Id);
            if (schedule == null)
            {
                Schedules.Add(pSchedule);
            }
        }

        /// <summary>
        /// Writes to the repository only and leaves the in-memory collections as they are; Id 0
        /// means create, any other Id update, and null is ignored.
        /// </summary>
        public void SaveSchedule(ISchedule pSchedule)
        {
            if (pSchedule == null)
            {
                return;
            }

            if (pSchedule.Id == 0)
            {
                _repositoryManager.ScheduleRepository.Create(pSchedule);
            }
            else
            {
                _repositoryManager.ScheduleRepository.Update(pSchedule);
            }            
        }

        /// <summary>
        /// An unknown Id does nothing. Channel bindings to the removed schedule stay in place and
        /// no event is raised.
        /// </summary>
        public void RemoveScheduleById(long id)
        {
            var schedule = Schedules.FirstOrDefault(s => s.Id == id);
            if (schedule != null)
            {
                Schedules.Remove(schedule);
                _repositoryManager.ScheduleRepository.Delete(schedule);
            }
        }

        public ISchedule GetScheduleById(long id)
        {
            return _schedules.FirstOrDefault(s => s.Id == id);
        }

        /// <summary>
        /// A channel with no binding returns early, touching neither the settings repository nor
        /// the event.
        /// </summary>
        public void RemoveChannelById(long channelId)
        {
            if (!_channelsSchedules.ContainsKey(channelId))
            {
                return;
            }

            _channelsSchedules.Remove(channelId);
            _repositoryManager.ScheduleSettingsRepository.DeleteChannelById(channelId);
            OnScheduleSettingsChanged(this, EventArgs.Empty);
        }

        public bool ContainsChannelId(long channelId)
        {
            return _channelsSchedules.ContainsKey(channelId);
        }

        public ISchedule GetScheduleByChannelId(long channelId)
        {
            // Returns null for an unbound channel, where the indexer would throw.
            return !_channelsSchedules.ContainsKey(channelId) ? null : _channelsSchedules[channelId];
        }

        public IEnumerable<long> GetChannelsIdsForScheduleId(long scheduleId)
        {
            // ToList takes the result at once, so a caller may remove these channels from the map
            // while walking it.
            return _channelsSchedules.Where(kvp => kvp.Value.Id == scheduleId).Select(cs => cs.Key).ToList();
        }

        /// <summary>
        /// True if the name differs, a daily schedule with a stored counterpart has changed
        /// intervals, the holiday intervals changed, or the holiday dates differ; the checks run in
        /// that order and the first difference ends them.
        /// </summary>
        public bool CheckScheduleChanges(ISchedule schedule)
        {
            var efSchedule = _copiedSchedules.FirstOrDefault(x => x.Id == schedule.Id);
            if (efSchedule == null)
            {
                return false;
            }

            if (schedule.Name.Equals(efSchedule.Name))
                if (!CheckDailySchedule(schedule.DailyScheduleCollection.Select(x => x.Value), efSchedule.DailyScheduleCollection.Select(x => x.Value)))
                    if (!CheckHolidaySchedule(schedule.HolidaySchedule, efSchedule.HolidaySchedule))
                        return CheckHolidayDates(schedule.HolidayDateCollection, efSchedule.HolidayDateCollection);
                    else
                        return true;
                else
                    return true;
            else
                return true;
        }

        /// <summary>
        /// True if at least one schedule passes the same test as the single-schedule overload; Any
        /// stops at the first changed one, and each schedule runs its own FirstOrDefault over the
        /// baseline query.
        /// </summary>
        public bool CheckScheduleChanges(IEnumerable<ISchedule> schedules)
        {
            var efSchedules = _copiedSchedules;
            return schedules.Select(schedule => new { schedule, efSchedule = efSchedules.FirstOrDefault(x => x.Id == schedule.Id) }).Where(    
                       c =>
                       { 
                           // As in the single-schedule check, one with no stored copy counts as
                           // unchanged.
                           if (c.efSchedule == null)
                               return false;
                           if (c.schedule.Name.Equals(c.efSchedule.Name))
                               if (!CheckDailySchedule(c.schedule.DailyScheduleCollection.Select(x => x.Value), c.efSchedule.DailyScheduleCollection.Select(x => x.Value)))
                                   if (!CheckHolidaySchedule(c.schedule.HolidaySchedule, c.efSchedule.HolidaySchedule))
                                       return CheckHolidayDates(c.schedule.HolidayDateCollection, c.efSchedule.HolidayDateCollection);
                                   else return true;
                               else return true;
                           else return true;
                       }).Select(c => c.schedule).Any();
        }

        /// <summary>
        /// Daily schedules are matched by Id; one with no stored counterpart is skipped rather than
        /// counted as a change, and stored ones missing from the current list are not looked at.
        /// </summary>
        private bool CheckDailySchedule(IEnumerable<IDailySchedule> dailySchedules, IEnumerable<IDailySchedule> efDailySchedules)
        {
            return dailySchedules.Select(dailySchedule => new { dailySchedule, efDailySchedule = efDailySchedules.FirstOrDefault(x => x.Id == dailySchedule.Id) })
                                                          .Where(c => c.efDailySchedule != null && CheckIntervals(c.dailySchedule.Intervals, c.efDailySchedule.Intervals))
                                                          .Select(c => c.dailySchedule).Any();
        }

        private bool CheckHolidaySchedule(IDailySchedule holidaySchedule, IDailySchedule efHolidaySchedule)
        {
            return CheckIntervals(holidaySchedule.Intervals, efHolidaySchedule.Intervals);
        }

        /// <summary>
        /// A change is a current interval Id missing from the stored list, a matched interval whose
        /// start or stop differs, or a different count. Example: current Ids 1 and 2 against stored
        /// 1, 2 and 3 with equal times pass the loop, but 2 against 3 returns true.
        /// </summary>
        private bool CheckIntervals(IEnumerable<IScheduleInterval> intervals, IEnumerable<IScheduleInterval> efIntervals)
        {
            var efIntervalsList = efIntervals.ToList();
            var intervalsList = intervals.ToList();
            foreach (var interval in intervalsList)
            {
                if (efIntervalsList.All(x => x.Id != interval.Id)) return true;
                var expectedInterval = efIntervalsList.FirstOrDefault(x => x.Id == interval.Id);

                if (expectedInterval != null)
                    if ((TimeSpan.Compare(interval.StartTime, expectedInterval.StartTime) != 0) || (TimeSpan.Compare(interval.StopTime, expectedInterval.StopTime) != 0))
                        return true;
            }

            return efIntervalsList.Count() != intervalsList.Count();
        }

        /// <summary>
        /// Dates are compared by Ticks, so DateTimeKind plays no part; a change is a current date
        /// absent from the stored ones or a different count, so listing the same dates twice
        /// against once still reports a change.
        /// </summary>
        private bool CheckHolidayDates(IEnumerable<DateTime> holidayDates, IEnumerable<DateTime> efHolidayDates)
        {
            var holidaysList = holidayDates.ToList();
            return holidaysList.Any(holidayDate => efHolidayDates.All(x => x.Ticks != holidayDate.Ticks)) || holidaysList.Count() != efHolidayDates.Count();
        }

        /// <summary>
        /// Until this runs, checks keep using the query taken earlier.
        /// </summary>
        public void RefreshCopiedSchedules()
        {
            _copiedSchedules = _repositoryManager.ScheduleRepository.Entities;
        }

        public event EventHandler ScheduleSettingsChangedEvent;

        /// <summary>
        /// Also handles each bound schedule's ScheduleChanged, always passing this object as sender
        /// rather than the schedule. The local copy keeps the null check and the call on the same
        /// delegate if a subscriber leaves in between.
        /// </summary>
        protected virtual void OnScheduleSettingsChanged(object sender, EventArgs e)
        {
            EventHandler handler = ScheduleSettingsChangedEvent;
            if (handler != null) handler(this, e);
        }

        public ISchedule this[long channelId]
        {
            // Throws KeyNotFoundException for an unbound channel.
            get { return _channelsSchedules[channelId]; }
            // Adds or replaces the binding and raises the event, but unlike AddOrUpdate neither
            // adds the schedule to Schedules nor attaches its ScheduleChanged handler.
            set
            {
                _channelsSchedules[channelId] = value;
                OnScheduleSettingsChanged(this, EventArgs.Empty);
            }
        }
    }
}
