using System;
using JALTEVIK.BusinessLogic.Settings.Converter.Sunell;
using JALTEVIK.BusinessLogic.Settings.Holder;
using SdkWrapper.Sunell;

namespace JALTEVIK.BusinessLogic.Settings.Builder
{
    /// <summary>
    /// Builds the settings of a Sunell device.
    /// </summary>
    public class SunellDeviceSettingsBuilder : DeviceSettingsBuilder
    {
        public SunellDeviceSettingsBuilder(Guid deviceGuid, DeviceSettingsHolder holder) : base(deviceGuid, holder) {}

        /// <summary>
        /// The ports come from their own structure; a structure that was not loaded adds nothing.
        /// </summary>
        public override void BuildDeviceNetworkSettings()
        {
            var networkParam = Holder.GetStructure(DeviceGuid, typeof(HostNetworkParam));
            if (networkParam != null)
                Settings.AddRange(((HostNetworkParam)networkParam).ConvertTo());

            var portParam = Holder.GetStructure(DeviceGuid, typeof(DevicePortParam));
            if (portParam != null)
                Settings.AddRange(((DevicePortParam)portParam).ConvertTo());
        }
    }
}
