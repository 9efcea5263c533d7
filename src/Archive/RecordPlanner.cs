/*
 * Plans ordinary recordings for each channel with a Quartz scheduler. Construction first drops
 * schedule settings for channels the system perimeter no longer has. It then starts the default
 * scheduler and builds today's jobs. Each day's build turns a channel's holiday or weekday
 * intervals into one-shot jobs grouped by channel id. It also schedules a single initializer job
 * just before midnight. ProcessEventStart and ProcessEventStop move matched events in and out of
 * the recording sets under one lock and pass them on to the archive manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Entities.DeviceOriented;
using NLog;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using API;
using JALTEVIK.VSS_Proxy;

namespace JALTEVIK.BusinessLogic.Archive
{
    public partial class RecordPlanner : IRecordPlanner, IDisposable
    {
        const API.RecordEventType OrdinaryType = API.RecordEventType.RecordOrdinary;
        private readonly JobKey _dailyInitJobKey = new JobKey("DailyInitializer");
        /// <summary>
        /// The byte values carry nothing; these two dictionaries serve as thread-safe sets of the
        /// events and intervals now being recorded.
        /// </summary>
        private readonly ConcurrentDictionary<IArchiveEvent, byte> _recEvents = new ConcurrentDictionary<IArchiveEvent, byte>();
        private readonly ConcurrentDictionary<IScheduleInterval, byte> _recIntervals = new ConcurrentDictionary<IScheduleInterval, byte>();
        /// <summary>
        /// Maps each known ordinary event to its schedule interval; ProcessEventStart ignores any
        /// event not in this map.
        /// </summary>
        private readonly ConcurrentDictionary<IArchiveEvent, IScheduleInterval> _eventIntervalMap = new ConcurrentDictionary<IArchiveEvent, IScheduleInterval>();
        IScheduler _scheduler;
        DateTime _currentDate;
        readonly IArchiveSettings _archiveSettings;
        readonly IRepositoryManager _repositoryManager;
        readonly IArchiveManager _archiveManager;
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly object _lock = new object();

        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public RecordPlanner(IRepositoryManager repositoryManager,
            IArchiveSettings archiveSettings,
            IArchiveManager archiveManager,
            ISystemPerimeter systemPerimeter)
        {
            _repositoryManager = repositoryManager;
            _archiveSettings = archiveSettings;
            _archiveManager = archiveManager;
            _systemPerimeter = systemPerimeter;

            Initialize();
        }

        public void InitializeDailySchedule(DateTime date, IEnumerable<long> channelsIds = null)
        {
            _currentDate = date;
            Logger.Debug("Initialize daily schedule. Date = " + date);

            IEnumerable<KeyValuePair<long, ISchedule>> schedules;

            // With no channel list the whole scheduler is cleared, daily initializer included, and
            // every channel is rebuilt. With a list, only the jobs in those channels' groups are
            // deleted.
            if (channelsIds == null)
            {
                _scheduler.Clear().GetAwaiter().GetResult();
                schedules = _archiveSettings.ScheduleSettings.Items;
            }
            else
            {
                schedules = _archiveSettings.ScheduleSettings.Items.Where(item => channelsIds.Contains(item.Key));

                foreach (long channelId in channelsIds)
                {
                    // Jobs are grouped by channel id; the group must match exactly, so channel 1
                    // leaves the jobs of groups "12" and "21" alone.
                    var groupMatcher = GroupMatcher<JobKey>.GroupEquals(channelId.ToString());
                    IReadOnlyCollection<JobKey> jobKeys = _scheduler.GetJobKeys(groupMatcher).GetAwaiter().GetResult();
                    _scheduler.DeleteJobs(jobKeys).GetAwaiter().GetResult();
                }
            }

            foreach (var schedulePair in schedules)
            {
                var key = schedulePair.Key;
                var schedule = _archiveSettings.ScheduleSettings[key];

                // A holiday date wins over the weekday plan. A channel with neither a matching
                // holiday nor a plan for this weekday gets no jobs for the day.
                if (IsHoliday(schedule, date))
                {
                    CreateStartAndStopOrdinaryRecordJobs(key, date, schedule.HolidaySchedule.Intervals);
                }
                else if (IsDateOfWeek(schedule, date))
                {
                    IDailySchedule dailySchedule = schedule.GetDailyScheduleByDayOfWeek(date.DayOfWeek);
                    CreateStartAndStopOrdinaryRecordJobs(key, date, dailySchedule.Intervals);
                }
            }

            // The initializer has one fixed key, so it is deleted before it is scheduled again;
            // scheduling a second job with that key would fail.
            if (_scheduler.CheckExists(_dailyInitJobKey).GetAwaiter().GetResult())
            {
                _scheduler.DeleteJob(_dailyInitJobKey).GetAwaiter().GetResult();
            }

            IJobDetail job = JobBuilder.Create<InintializeDailyScheduleJob>()
                .WithIdentity(_dailyInitJobKey)
                .SetJobData(new JobDataMap { { "currentDate", _currentDate } })
                .Build();

            // The trigger fires at 23:59:59.500 local time on the given date, using that date's
            // UTC offset.
            var dailyTrigger = TriggerBuilder.Create()
                .StartAt(new DateTimeOffset(date.Year, date.Month, date.Day, 23, 59, 59, 500, TimeZoneInfo.Local.GetUtcOffset(date)))
                .Build();

            _scheduler.ScheduleJob(job, dailyTrigger).GetAwaiter().GetResult();
        }

        public void ProcessEventStart(long channelId, DateTime? pStartTime = null)
        {
            // The lookup needs an exact start-time match, and it runs before the lock is taken. A
            // null pStartTime only matches events whose StartTime is also null.
            var activeEvent = _eventIntervalMap.Keys.FirstOrDefault(ev => ev.ChannelId == channelId && ev.EventType == OrdinaryType && ev.StartTime == pStartTime);
            if (activeEvent != null)
            {
                lock (_lock)
                {
                    _recEvents.TryAdd(activeEvent, 0);
                    _recIntervals.TryAdd(_eventIntervalMap[activeEvent], 0);

                    _archiveManager.ProcessEventStart(activeEvent);
                }
            }
        }

        public void ProcessEventStop(long channelId, DateTime? pStartTime = null)
        {
            IArchiveEvent activeEvent;
            byte recTmp;
            IScheduleInterval interval;

            // The lookup and all removals run under the same lock as ProcessEventStart, so no
            // event is half-added or half-removed while another thread looks at it.
            lock (_lock)
            {
                var dtNow = DateTime.Now;
                // A null pStartTime matches nothing. Otherwise any recording ordinary event of the
                // channel that started at or after pStartTime and before now qualifies, and the
                // first one found is taken.
                activeEvent = _recEvents.Keys.FirstOrDefault(e => e.ChannelId == channelId && e.EventType == OrdinaryType &&
                     (pStartTime != null && e.StartTime >= pStartTime && e.StartTime < dtNow));

                if (activeEvent != null)
                {
                    activeEvent.StopTime = dtNow;
                    // The map entry is read here and removed only at the end; the indexer would
                    // throw if the entry were gone.
                    _recIntervals.TryRemove(_eventIntervalMap[activeEvent], out recTmp);
                    _recEvents.TryRemove(activeEvent, out recTmp);
                    _archiveManager.ProcessEventStop(activeEvent);
                    _eventIntervalMap.TryRemove(activeEvent, out interval);
                }
            }

            //Если интервал записался, то надо его обновить
            if (activeEvent != null)
                _repositoryManager.ArchiveEventRepository.Update(activeEvent);
        }

        void Initialize()
        {
            VerifyChannelSchedules();

            _scheduler = StdSchedulerFactory.GetDefaultScheduler().GetAwaiter().GetResult();
            _scheduler.Start().GetAwaiter().GetResult();

            InitializeDailySchedule(DateTime.Now);
        }

        void VerifyChannelSchedules()
        {
            // Finds schedule entries whose channel id no device in the perimeter has, and removes
            // them from the settings.
            var schedulChIds = _archiveSettings.ScheduleSettings.Items.Select(pair => pair.Key);
            var channelIds = _systemPerimeter.DeviceCollection.SelectMany(device => device.Channels).Select(channel => channel.Id);
            var differens = schedulChIds.Except(channelIds);

            // ToList fixes the set of ids before any removal changes the collection the query
            // reads.
            foreach (long channelId in differens.ToList())
            {
                _archiveSettings.ScheduleSettings.RemoveChannelById(channelId);
            }
        }

        void CreateStartJob(long channelId, DateTime startTime)
        {
            // The random name keeps jobs unique. The group is the channel id as a string, which is
            // how InitializeDailySchedule finds a channel's jobs to delete.
            var startJobDetail = JobBuilder.Create<StartOrdinaryRecordJob>()
                .SetJobData(new JobDataMap
                                {
                                    {"channelId", channelId},
                                    {"startTime", startTime}
                                })
                .WithIdentity(Guid.NewGuid().ToString(), channelId.ToString())
                .Build();

            // One-shot trigger at startTime; converting the DateTime to DateTimeOffset follows its
            // Kind, so local and unspecified values take the local offset.
            var startTrigger = TriggerBuilder.Create()
                .ForJob(startJobDetail)
                .StartAt(new DateTimeOffset(startTime))
                .Build();

            _scheduler.ScheduleJob(startJobDetail, startTrigger).GetAwaiter().GetResult();
            Logger.Debug("StartTrigger added for channelId = " + channelId + " startRecTime = " + startTime + " job = " + startJobDetail.Key.Name);
        }

        void CreateStopJob(long channelId, DateTime startTime, DateTime stopTime)
        {
            // The stop job carries the start time too, not the stop time, so it can point to the
            // event that began at that start.
            var stopJobDetail = JobBuilder.Create<StopRecordJob>()
                .SetJobData(new JobDataMap
                                {
                                    {"channelId", channelId},
                                    {"startTime", startTime}
                                })              
                .WithIdentity(Guid.NewGuid().ToString(), channelId.ToString())
                .Build();

            var stopTrigger = TriggerBuilder.Create()
                .ForJob(stopJobDetail)
                .StartAt(new DateTimeOffset(stopTime))
                .Build();

            _scheduler.ScheduleJob(stopJobDetail, stopTrigger).GetAwaiter().GetResult();
            Logger.Debug("StopTrigger added for channelId = " + channelId + " startRecTime = " + startTime +
                " stopRecTime = " + stopTime + " stopjob = " + stopJobDetail.Key.Name);
        }

        /// <summary>
        /// Half-open check: for an interval 08:00 to 10:00, 08:00 is inside and 10:00 is not.
        /// </summary>
        bool timeInInterval(TimeSpan target, IScheduleInterval scheduleInterval)
        {
            return target >= scheduleInterval.StartTime && target < scheduleInterval.StopTime;
        }

        static bool IsHoliday(ISchedule schedule, DateTime dtParam)
        {
            // Only month and day are compared, so a holiday stored for one year also matches the
            // same day in every other year.
            return schedule.HolidayDateCollection.Any(d => d.Month == dtParam.Month && d.Day == dtParam.Day);
        }

        static bool IsDateOfWeek(ISchedule schedule, DateTime dtParam)
        {
            return schedule.DailyScheduleCollection.Any(d => d.Key == dtParam.DayOfWeek) && !schedule.HolidayDateCollection.Any(d => d.Month == dtParam.Month && d.Day == dtParam.Day);
        }

        public void Dispose()
        {
            // Passing true makes shutdown wait for jobs that are still running.
            _scheduler.Shutdown(true).GetAwaiter().GetResult();
        }
    }
}
