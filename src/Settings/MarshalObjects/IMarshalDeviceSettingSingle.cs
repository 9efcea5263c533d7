namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    /// <summary>
    /// The IMarshalDeviceSettingSingle interface.
    /// </summary>
    public interface IMarshalDeviceSettingSingle<T> : IMarshalDeviceSetting
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        T Value { get; set; }
    }
}
