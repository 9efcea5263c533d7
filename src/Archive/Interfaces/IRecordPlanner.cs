/*
 * Takes per-channel event start and stop calls, each with an optional time, and sets up a daily
 * schedule for a date and channels.
 */
using System;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    public interface IRecordPlanner:IDisposable
    {
        void ProcessEventStart(long channelId, DateTime? startTime = null);

        void ProcessEventStop(long channelId, DateTime? startTime = null);

        void InitializeDailySchedule(DateTime date, IEnumerable<long> channelsIds = null);
    }
}
