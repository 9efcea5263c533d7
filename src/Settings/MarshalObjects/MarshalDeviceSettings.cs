namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    /// <summary>
    /// Vendor-neutral settings of a device or channel, as built by a settings builder.
    /// </summary>
    public class MarshalDeviceSettings
    {
        /// <summary>
        /// The editable records.
        /// </summary>
        public MarshalDeviceSettingCollection Settings { get; set; }
    }
}
