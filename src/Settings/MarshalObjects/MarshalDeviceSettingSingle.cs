namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    /// <summary>
    /// A setting holding one value.
    /// </summary>
    public class MarshalDeviceSettingSingle<T> : IMarshalDeviceSettingSingle<T>
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="deviceSettingDescription">Group and field of the setting</param>
        /// <param name="textDescription">Label shown to the user</param>
        /// <param name="isReadOnly">The setting is shown but never written back to the device</param>
        public MarshalDeviceSettingSingle(DeviceSettingDescription deviceSettingDescription, string textDescription, bool isReadOnly = false)
        {
            DeviceSettingDescription = deviceSettingDescription;
            TextDescription = textDescription;
            IsReadOnly = isReadOnly;
        }

        public DeviceSettingDescription DeviceSettingDescription { get; private set; }

        public string TextDescription { get; private set; }

        public bool IsReadOnly { get; private set; }

        public T Value { get; set; }
    }
}
