/*
 * Holds one day's intervals and raises DailyScheduleChanged after each change made through its
 * methods. MergeIntersectedIntervals folds overlapping or touching intervals into the earliest
 * one. IsInErrorState reports bad intervals or overlaps without changing anything. Clone and
 * CopyDailyScheduleFields build copies from cloned intervals.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// The record intervals of one day.
    /// </summary>
    public class DailySchedule : IDailySchedule
    {
        public DailySchedule()
        {
            Intervals = new ObservableCollection<IScheduleInterval>();
        }

        public long Id { get; set; }

        public ISchedule Schedule { get; set; }

        public ObservableCollection<IScheduleInterval> Intervals { get; set; }

        public event EventHandler DailyScheduleChanged;

        public void Add(IScheduleInterval scheduleInterval)
        {
            Intervals.Add(scheduleInterval);
            OnDailyScheduleChanged();
        }

        /// <summary>
        /// The event is raised even when the interval was not in the list.
        /// </summary>
        public void Remove(IScheduleInterval scheduleInterval)
        {
            Intervals.Remove(scheduleInterval);
            OnDailyScheduleChanged();
        }

        public void RemoveAll()
        {
            Intervals.Clear();
            OnDailyScheduleChanged();
        }

        /// <summary>
        /// Intervals that overlap or touch become one interval that keeps the first one's Id.
        /// </summary>
        public void MergeIntersectedIntervals()
        {
            var sorted = Intervals.OrderBy(i => i.StartTime).ToList();
            var merged = new ObservableCollection<IScheduleInterval>();
            foreach (var interval in sorted)
            {
                var last = merged.LastOrDefault();
                // Example: 08:00-10:00, 09:30-11:00 and 11:00-12:00 merge into one 08:00-12:00,
                // because a start equal to the last stop counts as touching.
                if (last != null && interval.StartTime <= last.StopTime)
                {
                    // The kept interval is changed in place, which raises its own
                    // ScheduleIntervalChanged; an interval that lies inside the last one changes
                    // nothing.
                    if (interval.StopTime > last.StopTime)
                        last.StopTime = interval.StopTime;
                }
                else
                {
                    merged.Add(interval);
                }
            }
            // A new collection replaces Intervals, so code still holding the old collection sees
            // the unmerged list.
            Intervals = merged;
            OnDailyScheduleChanged();
        }

        /// <summary>
        /// Takes the Id and copies of the intervals of the given day.
        /// </summary>
        public void CopyDailyScheduleFields(IDailySchedule dailySchedule)
        {
            Id = dailySchedule.Id;
            Intervals = new ObservableCollection<IScheduleInterval>(dailySchedule.Intervals.Select(i => (IScheduleInterval)i.Clone()));
            OnDailyScheduleChanged();
        }

        public bool IsInErrorState
        {
            get
            {
                var sorted = Intervals.OrderBy(i => i.StartTime).ToList();
                // Each sorted interval is compared with the one before it. A 09:00 start under a
                // previous stop of 10:00 is an error, while a 10:00 start after 08:00-10:00 is
                // not.
                return sorted.Any(i => i.IsInErrorState) || sorted.Skip(1).Where((i, n) => i.StartTime < sorted[n].StopTime).Any();
            }
        }

        /// <summary>
        /// A copy with copies of the intervals and no subscribers.
        /// </summary>
        public object Clone()
        {
            // The copy shares the Schedule reference, and the event raised in
            // CopyDailyScheduleFields has no subscribers yet.
            var copy = new DailySchedule { Schedule = Schedule };
            copy.CopyDailyScheduleFields(this);
            return copy;
        }

        private void OnDailyScheduleChanged()
        {
            var handler = DailyScheduleChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
