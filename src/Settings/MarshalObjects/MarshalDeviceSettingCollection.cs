using System;
using System.Collections.Generic;
using System.Linq;

namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    /// <summary>
    /// Records of device settings; a builder merges the collections of its converters into one.
    /// </summary>
    public class MarshalDeviceSettingCollection : List<IMarshalDeviceSetting>
    {
        /// <summary>
        /// Returns the first record of the given group and field, or null when there is none.
        /// </summary>
        /// <param name="settingsType">Group of settings (DeviceSettingsType or ChannelSettingsType)</param>
        /// <param name="fieldIdentificator">Field of the group</param>
        public IMarshalDeviceSetting Get(Enum settingsType, Enum fieldIdentificator)
        {
            return this.FirstOrDefault(s => s.DeviceSettingDescription.SettingsType.Equals(settingsType) &&
                                            s.DeviceSettingDescription.FieldIdentificator.Equals(fieldIdentificator));
        }
    }
}
