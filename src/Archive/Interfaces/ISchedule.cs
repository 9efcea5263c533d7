using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Recording schedule made of a daily schedule per day of week plus a holiday schedule used on
    /// listed holiday dates.
    /// </summary>
    public interface ISchedule:ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifier of the schedule.
        /// </summary>
        long Id { get; set; }
        /// <summary>
        /// Display name of the schedule.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Schedule used on dates listed in HolidayDateCollection.
        /// </summary>
        IDailySchedule HolidaySchedule { get; set; }

        /// <summary>
        /// Daily schedule for each day of week.
        /// </summary>
        IEnumerable<KeyValuePair<DayOfWeek, IDailySchedule>> DailyScheduleCollection { get; }

        /// <summary>
        /// Holiday dates; on these dates HolidaySchedule applies.
        /// </summary>
        ObservableCollection<DateTime> HolidayDateCollection { get; set; }

        /// <summary>
        /// Whether the schedule is permanent.
        /// </summary>
        bool IsPermanent { get; set; }

        /// <summary>
        /// Returns day of week schedule for a specific day of week. 
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <returns></returns>
        IDailySchedule GetDailyScheduleByDayOfWeek(DayOfWeek dayOfWeek);

        /// <summary>
        /// Adds or updates day of week schedule
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <param name="dailySchedule"></param>
        void AddOrUpdateDayOfWeekDailySchedule(DayOfWeek dayOfWeek, IDailySchedule dailySchedule);

        /// <summary>
        /// Adds holiday to a collection
        /// </summary>
        /// <param name="dateTime"></param>
        void AddHolidayDate(DateTime dateTime);

        /// <summary>
        /// Deletes holiday form a collection.
        /// </summary>
        /// <param name="dateTime"></param>
        void RemoveHolidayDate(DateTime dateTime);
        /// <summary>
        /// Raised when the schedule or one of its parts changes.
        /// </summary>
        event EventHandler ScheduleChanged;
        /// <summary>
        /// Copies field values from the given schedule into this one.
        /// </summary>
        void CopyScheduleFields(ISchedule schedule);

        /// <summary>
        /// Merges overlapping intervals in the daily schedules.
        /// </summary>
        void MergeIntervals();

        /// <summary>
        /// It retrieves a flag indicating whether the schedule is in an error state.
        /// </summary>
        bool IsInErrorState { get; }
   }
}
