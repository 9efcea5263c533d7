namespace JALTEVIK.Entities.DeviceOriented
{
    /// <summary>
    /// Whether a channel may be shown.
    /// </summary>
    public enum ChannelStatuses
    {
        InUse,
        AccessDisabled,
        NotInUse
    }
}
