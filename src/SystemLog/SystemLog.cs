namespace JALTEVIK.BusinessLogic.SystemLog
{
    using System;
    using System.Collections.Generic;
    using Entities.DeviceOriented;
    using JALTEVIK.BusinessLogic.Repository.Interfaces;
    using JALTEVIK.Data;
    using NLog;

    /// <summary>
    /// The system log: each record is a row of system_log, written and read through the system
    /// log store.
    /// </summary>
    public class SystemLog : ISystemLog
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISystemLogRepository _systemLogRepository;

        public SystemLog(ISystemLogRepository systemLogRepository)
        {
            _systemLogRepository = systemLogRepository;
        }

        public event EventHandler<LogIssueEventArgs> LogEvent;

        public IEnumerable<system_log> SearchForLogRecords(DateTime startDateTime, DateTime endDateTime)
        {
            return _systemLogRepository.Find(startDateTime, endDateTime);
        }

        /// <summary>
        /// Stores the record, its message parameters joined by ", ", with the ids of the device
        /// and channel when given, then raises LogEvent.
        /// </summary>
        public void AddLogRecord(
            DateTime dateTime, SystemLogEventTypes systemLogEventType, string userName, string[] messageParameters = null, IDevice device = null, IChannel channel = null)
        {
            var record = new system_log
            {
                datetime = dateTime,
                event_type_id = (long)systemLogEventType,
                user_name = userName,
                message = messageParameters == null ? null : string.Join(", ", messageParameters),
                device_id = device == null ? (long?)null : device.Id,
                channel_id = channel == null ? (long?)null : channel.Id
            };
            _systemLogRepository.Add(record);
            Logger.Debug("{0} {1} {2}", dateTime, systemLogEventType, record.message);

            var handler = LogEvent;
            if (handler != null)
            {
                handler(this, new LogIssueEventArgs());
            }
        }
    }
}
