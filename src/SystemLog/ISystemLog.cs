namespace JALTEVIK.BusinessLogic.SystemLog
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Entities.DeviceOriented;
    using JALTEVIK.Data;

    #endregion

    /// <summary>
    ///     The SystemLog interface.
    /// </summary>
    public interface ISystemLog
    {
        /// <summary>
        /// The log event.
        /// </summary>
        event EventHandler<LogIssueEventArgs> LogEvent;

        /// <summary>
        /// The search for log records.
        /// </summary>
        /// <param name="startDateTime">
        /// The start date time.
        /// </param>
        /// <param name="endDateTime">
        /// The end date time.
        /// </param>
        /// <returns>
        /// The results collection, <see cref="IEnumerable{system_log}"/>.
        /// </returns>
        IEnumerable<system_log> SearchForLogRecords(DateTime startDateTime, DateTime endDateTime);

        /// <summary>
        /// The add log record.
        /// </summary>
        /// <param name="dateTime">
        /// The date time.
        /// </param>
        /// <param name="systemLogEventType">
        /// The system log event type.
        /// </param>
        /// <param name="userName">
        /// The user name.
        /// </param>
        /// <param name="messageParameters">
        /// The message parameters.
        /// </param>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="channel">
        /// The channel.
        /// </param>
        void AddLogRecord(
            DateTime dateTime, SystemLogEventTypes systemLogEventType, string userName, string[] messageParameters = null, IDevice device = null, IChannel channel = null);
    }
}
