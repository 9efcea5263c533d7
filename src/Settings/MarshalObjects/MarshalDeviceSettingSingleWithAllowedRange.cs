using System;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    /// <summary>
    /// A setting holding a selected value within the range a converter allows.
    /// </summary>
    public class MarshalDeviceSettingSingleWithAllowedRange<T> : IMarshalDeviceSettingSingleWithAllowedRange<T>
    {
        private T _selectedValue;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="deviceSettingDescription">Group and field of the setting</param>
        /// <param name="textDescription">Label shown to the user</param>
        /// <param name="isReadOnly">The setting is shown but never written back to the device</param>
        public MarshalDeviceSettingSingleWithAllowedRange(DeviceSettingDescription deviceSettingDescription, string textDescription, bool isReadOnly = false)
        {
            DeviceSettingDescription = deviceSettingDescription;
            TextDescription = textDescription;
            IsReadOnly = isReadOnly;
        }

        public DeviceSettingDescription DeviceSettingDescription { get; private set; }

        public string TextDescription { get; private set; }

        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// A value outside MinAllowedValue..MaxAllowedValue is refused with
        /// ArgumentOutOfRangeException. No range is set while both bounds hold their default (the
        /// converters set the value read from the device before the bounds, and give Dahua's
        /// maximum connections no range), so then any value is taken.
        /// </summary>
        public T SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                var comparer = Comparer<T>.Default;
                bool hasRange = comparer.Compare(MinAllowedValue, default(T)) != 0 ||
                                comparer.Compare(MaxAllowedValue, default(T)) != 0;
                if (hasRange && (comparer.Compare(value, MinAllowedValue) < 0 || comparer.Compare(value, MaxAllowedValue) > 0))
                    throw new ArgumentOutOfRangeException("value", value, TextDescription);
                _selectedValue = value;
            }
        }

        public T MinAllowedValue { get; set; }

        public T MaxAllowedValue { get; set; }
    }
}
