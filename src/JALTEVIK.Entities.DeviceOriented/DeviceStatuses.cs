namespace JALTEVIK.Entities.DeviceOriented
{
    /// <summary>
    /// Connection state of a device.
    /// </summary>
    public enum DeviceStatuses
    {
        Disconnected,
        Ready
    }
}
