namespace Entities.DeviceOriented
{
    /// <summary>
    /// Kind of an alarm event.
    /// </summary>
    public enum AlarmEventType
    {
        ChannelAlarm,
        DeviceAlarm,
        DeviceAlarmInput,
        ExternalAlarm
    }
}
