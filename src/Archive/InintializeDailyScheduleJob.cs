/*
 * Quartz job that, from the DateTime stored under "currentDate" in its job data, calls the archive
 * cleaner with the configured days limit when that limit is enabled, then builds the recording
 * plan for the following day. Its three services are resolved through the service locator when the
 * job object is created, so the locator must be set up before Quartz creates it.
 */
using CommonServiceLocator;
using Quartz;
using System;
using System.Threading.Tasks;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class InintializeDailyScheduleJob : IJob
    {
        private readonly IRecordPlanner _recordPlanner = ServiceLocator.Current.GetInstance<IRecordPlanner>();
        private readonly IArchiveSettings _archiveSettings = ServiceLocator.Current.GetInstance<IArchiveSettings>();
        private readonly IArchiveCleaner _archiveCleaner = ServiceLocator.Current.GetInstance<IArchiveCleaner>();


        public Task Execute(IJobExecutionContext context)
        {
            DateTime currentDate = (DateTime)context.JobDetail.JobDataMap["currentDate"];

            // Example: a currentDate of the 14th plans the 15th.
            var nextDate = currentDate.AddDays(1);

            // очиска
            if (_archiveSettings.FileStoreDaysLimitEnabled)
            {
                _archiveCleaner.Clean(_archiveSettings.FileStoreDaysLimit);
            }

            //устанавливаем новый план
            _recordPlanner.InitializeDailySchedule(nextDate);
            return Task.CompletedTask;
        }
    }
}
