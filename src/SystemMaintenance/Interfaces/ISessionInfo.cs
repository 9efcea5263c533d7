namespace JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces
{
    using System;

    /// <summary>
    ///     The SessionInfo interface.
    /// </summary>
    public interface ISessionInfo
    {
        /// <summary>
        ///     Gets or sets the id.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        ///     Gets or sets the last log time.
        /// </summary>
        DateTime LastLogTime { get; set; }

        /// <summary>
        ///     Gets or sets the start time.
        /// </summary>
        DateTime StartTime { get; set; }

        /// <summary>
        ///     Gets or sets the stop time.
        /// </summary>
        DateTime? StopTime { get; set; }
    }
}
