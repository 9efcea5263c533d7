/*
 * Keeps a daily schedule per weekday in a dictionary, plus one holiday schedule and a list of
 * holiday dates. Each setter and mutator raises PropertyChanged and then ScheduleChanged.
 * CopyScheduleFields writes the backing fields directly and raises one change with a null property
 * name; Clone uses it to build a deep copy. Validation and merging are passed on to each daily
 * schedule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// A recording schedule: a daily schedule per day of week, and the holiday schedule that
    /// applies on the holiday dates.
    /// </summary>
    public class Schedule : ISchedule
    {
        /// <summary>
        /// A weekday with no entry has no schedule, and GetDailyScheduleByDayOfWeek returns null
        /// for it.
        /// </summary>
        private readonly Dictionary<DayOfWeek, IDailySchedule> _dailySchedules = new Dictionary<DayOfWeek, IDailySchedule>();
        private string _name;
        private bool _isPermanent;
        private IDailySchedule _holidaySchedule;

        public Schedule()
        {
            // A new schedule starts with an empty holiday schedule, so HolidaySchedule is not null
            // unless a caller sets it so.
            _holidaySchedule = new DailySchedule();
            HolidayDateCollection = new ObservableCollection<DateTime>();
        }

        public long Id { get; set; }

        public string Name
        {
            get { return _name; }
            // The change events fire even when the value is unchanged; IsPermanent and
            // HolidaySchedule behave the same way.
            set
            {
                _name = value;
                OnChanged("Name");
            }
        }

        public bool IsPermanent
        {
            get { return _isPermanent; }
            set
            {
                _isPermanent = value;
                OnChanged("IsPermanent");
            }
        }

        public IDailySchedule HolidaySchedule
        {
            get { return _holidaySchedule; }
            set
            {
                _holidaySchedule = value;
                OnChanged("HolidaySchedule");
            }
        }

        public IEnumerable<KeyValuePair<DayOfWeek, IDailySchedule>> DailyScheduleCollection
        {
            // The live dictionary is handed out, so enumerating it while a day is added or
            // replaced throws.
            get { return _dailySchedules; }
        }

        public ObservableCollection<DateTime> HolidayDateCollection { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler ScheduleChanged;

        /// <summary>
        /// The day's schedule, or null when the day has none.
        /// </summary>
        public IDailySchedule GetDailyScheduleByDayOfWeek(DayOfWeek dayOfWeek)
        {
            IDailySchedule result;
            return _dailySchedules.TryGetValue(dayOfWeek, out result) ? result : null;
        }

        public void AddOrUpdateDayOfWeekDailySchedule(DayOfWeek dayOfWeek, IDailySchedule dailySchedule)
        {
            _dailySchedules[dayOfWeek] = dailySchedule;
            OnChanged("DailyScheduleCollection");
        }

        /// <summary>
        /// Adds the date part once.
        /// </summary>
        public void AddHolidayDate(DateTime dateTime)
        {
            // Only midnight values are stored. Adding a day at 14:30 stores its midnight; adding
            // the same day at 09:00 afterwards finds it and raises no event.
            if (!HolidayDateCollection.Contains(dateTime.Date))
            {
                HolidayDateCollection.Add(dateTime.Date);
                OnChanged("HolidayDateCollection");
            }
        }

        public void RemoveHolidayDate(DateTime dateTime)
        {
            if (HolidayDateCollection.Remove(dateTime.Date))
                OnChanged("HolidayDateCollection");
        }

        /// <summary>
        /// Takes the fields of the given schedule, with copies of its days.
        /// </summary>
        public void CopyScheduleFields(ISchedule schedule)
        {
            Id = schedule.Id;
            _name = schedule.Name;
            _isPermanent = schedule.IsPermanent;
            // The source must have a holiday schedule. With DailySchedule copies, each copied day
            // still refers to the source's Schedule.
            _holidaySchedule = (IDailySchedule)schedule.HolidaySchedule.Clone();
            _dailySchedules.Clear();
            foreach (var pair in schedule.DailyScheduleCollection)
                _dailySchedules[pair.Key] = (IDailySchedule)pair.Value.Clone();
            // A new list, so later holiday edits on either schedule do not reach the other.
            HolidayDateCollection = new ObservableCollection<DateTime>(schedule.HolidayDateCollection);
            // A null property name tells PropertyChanged listeners that any property may have
            // changed.
            OnChanged(null);
        }

        public void MergeIntervals()
        {
            // Each daily schedule raises its own change event before this schedule raises one.
            HolidaySchedule.MergeIntersectedIntervals();
            foreach (var dailySchedule in _dailySchedules.Values)
                dailySchedule.MergeIntersectedIntervals();
            OnChanged(null);
        }

        public bool IsInErrorState
        {
            get { return HolidaySchedule.IsInErrorState || _dailySchedules.Values.Any(d => d.IsInErrorState); }
        }

        /// <summary>
        /// A deep copy with no subscribers.
        /// </summary>
        public object Clone()
        {
            // The constructor's fresh holiday schedule is replaced by the copied one.
            var copy = new Schedule();
            copy.CopyScheduleFields(this);
            return copy;
        }

        private void OnChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null) propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            // Both events go out on every change, PropertyChanged first.
            var scheduleChanged = ScheduleChanged;
            if (scheduleChanged != null) scheduleChanged(this, EventArgs.Empty);
        }
    }
}
