namespace Entities.DeviceOriented
{
    /// <summary>
    /// Kind of a channel alarm.
    /// </summary>
    public enum ChannelAlarmTypes
    {
        VideoMotion
    }
}
