using System;
using System.Collections.Generic;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// System log storage.
    /// </summary>
    public interface ISystemLogRepository
    {
        /// <summary>
        /// Clears log entries by a day count; returns a bool result.
        /// </summary>
        bool Clear(int day);

        /// <summary>
        /// Stores a log entry.
        /// </summary>
        void Add(system_log record);

        /// <summary>
        /// The log entries stamped from startDateTime to endDateTime (both included), oldest first.
        /// </summary>
        IEnumerable<system_log> Find(DateTime startDateTime, DateTime endDateTime);
    }
}
