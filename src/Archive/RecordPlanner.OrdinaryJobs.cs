using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public partial class RecordPlanner
    {
        /// <summary>
        /// Plans the ordinary record of each interval of the date: an event in _eventIntervalMap
        /// with a start job and a stop job. Intervals already over are skipped; the interval that
        /// holds now starts now. The channel's jobs were just deleted, so an event that is
        /// recording gets its stop job again and its interval gets no second event.
        /// </summary>
        void CreateStartAndStopOrdinaryRecordJobs(long channelId, DateTime date, IEnumerable<IScheduleInterval> intervals)
        {
            var now = DateTime.Now;

            var recordingEvents = _recEvents.Keys.Where(ev => ev.ChannelId == channelId).ToList();
            foreach (var recordingEvent in recordingEvents)
            {
                IScheduleInterval recordingInterval;
                if (_eventIntervalMap.TryGetValue(recordingEvent, out recordingInterval))
                {
                    CreateStopJob(channelId, recordingEvent.StartTime, recordingEvent.StartTime.Date + recordingInterval.StopTime);
                }
            }

            // Events planned before whose start jobs are gone.
            foreach (var plannedEvent in _eventIntervalMap.Keys.Where(ev => ev.ChannelId == channelId && !_recEvents.ContainsKey(ev)).ToList())
            {
                IScheduleInterval removed;
                _eventIntervalMap.TryRemove(plannedEvent, out removed);
            }

            foreach (var interval in intervals)
            {
                var startTime = date.Date + interval.StartTime;
                var stopTime = date.Date + interval.StopTime;

                if (stopTime <= now)
                    continue;

                if (startTime <= now)
                {
                    if (recordingEvents.Any())
                        continue;

                    if (date.Date == now.Date && timeInInterval(now.TimeOfDay, interval))
                        startTime = now;
                }

                var archiveEvent = new ArchiveEvent
                {
                    ChannelId = channelId,
                    EventType = OrdinaryType,
                    StartTime = startTime,
                    StopTime = null
                };
                _eventIntervalMap.TryAdd(archiveEvent, interval);

                CreateStartJob(channelId, startTime);
                CreateStopJob(channelId, startTime, stopTime);
            }
        }
    }
}
