using System;
using System.ComponentModel;
using JALTEVIK.BusinessLogic.Archive.ViewModel;
namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Time interval inside a day; validation errors are reported through IDataErrorInfo.
    /// </summary>
    public interface IScheduleInterval: ICloneable, IDataErrorInfo
    {
        /// <summary>
        /// Identifier of the interval.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Read-only guid identifying the interval.
        /// </summary>
        Guid Guid { get; }
        /// <summary>
        /// StartTime and StopTime are offsets from the start of the day.
        /// </summary>
        TimeSpan StartTime { get; set; }
        TimeSpan StopTime { get; set; }
        /// <summary>
        /// Read-only length of the interval.
        /// </summary>
        TimeSpan TotalInterval { get; }
        ISchedule Schedule { get; set; }
        /// <summary>
        /// Read-only default value of the interval.
        /// </summary>
        TimeSpan DefaultValue { get; }
        /// <summary>
        /// Raised when the interval changes.
        /// </summary>
        event EventHandler ScheduleIntervalChanged;

        /// <summary>
        /// It retrieves a flag indicating whether schedule interval is in an error state.
        /// </summary>
        /// <returns>
        /// true, if schedule interval is in an error state; otherwise, false.
        /// </returns>
        bool IsInErrorState { get; }
    }
}
