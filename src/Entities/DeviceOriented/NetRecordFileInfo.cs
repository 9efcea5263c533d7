using System;

namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// Time span of a record held by a device.
    /// </summary>
    [Serializable]
    public class NetRecordFileInfo
    {
        public NetRecordFileInfo(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }
    }
}
