using System;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;

namespace JALTEVIK.BusinessLogic.SystemMaintenance
{
    /// <summary>
    /// One run of the application: start, stop (null while running or after a crash) and the
    /// last time it was seen alive.
    /// </summary>
    public class SessionInfo : ISessionInfo
    {
        public long Id { get; set; }

        public DateTime LastLogTime { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? StopTime { get; set; }
    }
}
