/*
 * Internal director that generates settings for a set of device or channel settings types and
 * returns them through GetResult.
 */
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using JALTEVIK.BusinessLogic.Settings.Enums;

namespace JALTEVIK.BusinessLogic.Settings.Builder
{
    internal interface IDeviceSettingsDirector
    {
        /// <summary>
        /// The HashSet keeps each requested type at most once.
        /// </summary>
        void GenerateSettings(HashSet<DeviceSettingsType> types);
        void GenerateSettings(HashSet<ChannelSettingsType> types);
        MarshalDeviceSettings GetResult();
    }
}
