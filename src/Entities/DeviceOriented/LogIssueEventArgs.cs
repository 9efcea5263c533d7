using System;

namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// Data of ISystemLog.LogEvent.
    /// </summary>
    public class LogIssueEventArgs : EventArgs
    {
    }
}
