/*
 * A Quartz job that reads a channel id and a start time from its job data and passes them to the
 * record planner's ProcessEventStop.
 */
using CommonServiceLocator;
using NLog;
using Quartz;
using System.Threading.Tasks;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Stops the ordinary record that the start job of the same interval began.
    /// </summary>
    public class StopRecordJob : IJob
    {
        /// <summary>
        /// Resolved when the job object is created, so the service locator must be set up before
        /// Quartz builds the job.
        /// </summary>
        private readonly IRecordPlanner _recordPlanner = ServiceLocator.Current.GetInstance<IRecordPlanner>();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string ChannelId = "channelId";
        private const string StartTime = "startTime";

        public Task Execute(IJobExecutionContext context)
        {
            // The values must be a boxed long and a boxed DateTime; any other type makes the cast
            // throw.
            var channelId = (long)context.JobDetail.JobDataMap[ChannelId];
            var startTime = (System.DateTime)context.JobDetail.JobDataMap[StartTime];

            Logger.Debug("StopRecordJob executed. ChannelId = " + channelId + " StartTime = " + startTime);
            _recordPlanner.ProcessEventStop(channelId, startTime);
            return Task.CompletedTask;
        }
    }
}
