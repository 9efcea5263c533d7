using System;
namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// One day's set of record intervals; clonable so edits can be made on a copy.
    /// </summary>
    public interface IDailySchedule:ICloneable
    {
        long Id { get; set; }
        ISchedule Schedule { get; set; }
        System.Collections.ObjectModel.ObservableCollection<IScheduleInterval> Intervals { get; set; }
        void Add(IScheduleInterval scheduleInterval);
        void Remove(IScheduleInterval scheduleInterval);
        void RemoveAll();

        /// <summary>
        /// Raised when intervals of the day change.
        /// </summary>
        event EventHandler DailyScheduleChanged;
        /// <summary>
        /// Joins intervals that overlap into single intervals.
        /// </summary>
        void MergeIntersectedIntervals();

        /// <summary>
        /// Copies field values from the given daily schedule into this one.
        /// </summary>
        void CopyDailyScheduleFields(IDailySchedule dailySchedule);

        /// <summary>
        /// It retrieves a flag indicating whether schedule intervals are in an error state.
        /// </summary>
        /// <returns>
        /// true, if schedule intervals is in an error state; otherwise, false.
        /// </returns>
        bool IsInErrorState { get; }
    }
}
