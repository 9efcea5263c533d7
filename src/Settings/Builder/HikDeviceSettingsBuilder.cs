using System;
using JALTEVIK.BusinessLogic.Settings.Converter.Hik;
using JALTEVIK.BusinessLogic.Settings.Holder;
using SdkWrapper.Hik;

namespace JALTEVIK.BusinessLogic.Settings.Builder
{
    /// <summary>
    /// Builds the settings of a Hik device.
    /// </summary>
    public class HikDeviceSettingsBuilder : DeviceSettingsBuilder
    {
        public HikDeviceSettingsBuilder(Guid deviceGuid, DeviceSettingsHolder holder) : base(deviceGuid, holder) {}

        /// <summary>
        /// The RTSP port comes from its own structure; a structure that was not loaded adds nothing.
        /// </summary>
        public override void BuildDeviceNetworkSettings()
        {
            var netCfg = Holder.GetStructure(DeviceGuid, typeof(NetDvrNetCfgV30));
            if (netCfg != null)
                Settings.AddRange(((NetDvrNetCfgV30)netCfg).ConvertTo());

            var rtspCfg = Holder.GetStructure(DeviceGuid, typeof(NetDvrRtspCfg));
            if (rtspCfg != null)
                Settings.AddRange(((NetDvrRtspCfg)rtspCfg).ConvertTo());
        }
    }
}
