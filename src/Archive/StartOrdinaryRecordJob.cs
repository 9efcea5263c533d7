/*
 * Quartz job that reads a channel Id and start time from its job data map, logs them and passes
 * them to the record planner taken from the service locator.
 */
using CommonServiceLocator;
using NLog;
using Quartz;
using System.Threading.Tasks;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class StartOrdinaryRecordJob : IJob
    {
        private readonly IRecordPlanner _recordPlanner = ServiceLocator.Current.GetInstance<IRecordPlanner>();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string ChannelId = "channelId";
        private const string StartTime = "startTime";

        public Task Execute(IJobExecutionContext context)
        {
            // The casts unbox, so the map must hold a long and a DateTime under these keys; any
            // other type throws InvalidCastException.
            var channelId = (long)context.JobDetail.JobDataMap[ChannelId];
            var startTime = (System.DateTime)context.JobDetail.JobDataMap[StartTime];

            Logger.Debug("StartOrdinaryJob executed. ChannelId = " + channelId + " StartTime = " + startTime);
            _recordPlanner.ProcessEventStart(channelId, startTime);
            return Task.CompletedTask;
        }
    }
}
