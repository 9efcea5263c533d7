using System;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// A record interval inside a day: StartTime and StopTime are offsets from midnight, below
    /// 24 hours. Identity is the reference, the planner keys dictionaries by it.
    /// </summary>
    public class ScheduleInterval : IScheduleInterval
    {
        private TimeSpan _startTime;
        private TimeSpan _stopTime;

        public ScheduleInterval(TimeSpan start, TimeSpan stop)
        {
            _startTime = start;
            _stopTime = stop;
            Guid = Guid.NewGuid();
        }

        public long Id { get; set; }

        public Guid Guid { get; private set; }

        public TimeSpan StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnScheduleIntervalChanged();
            }
        }

        public TimeSpan StopTime
        {
            get { return _stopTime; }
            set
            {
                _stopTime = value;
                OnScheduleIntervalChanged();
            }
        }

        public TimeSpan TotalInterval
        {
            get { return StopTime - StartTime; }
        }

        public ISchedule Schedule { get; set; }

        public TimeSpan DefaultValue
        {
            get { return TimeSpan.Zero; }
        }

        public event EventHandler ScheduleIntervalChanged;

        /// <summary>
        /// An interval must start before it stops and lie inside one day.
        /// </summary>
        public bool IsInErrorState
        {
            get { return StartTime < TimeSpan.Zero || StopTime >= TimeSpan.FromDays(1) || StartTime >= StopTime; }
        }

        public string Error
        {
            get { return IsInErrorState ? "The interval must start before it stops, within one day." : null; }
        }

        public string this[string columnName]
        {
            get { return columnName == "StartTime" || columnName == "StopTime" ? Error : null; }
        }

        /// <summary>
        /// A copy with the same Id and Guid and no subscribers.
        /// </summary>
        public object Clone()
        {
            var copy = (ScheduleInterval)MemberwiseClone();
            copy.ScheduleIntervalChanged = null;
            return copy;
        }

        private void OnScheduleIntervalChanged()
        {
            var handler = ScheduleIntervalChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
