using System;
using JALTEVIK.BusinessLogic.Settings.Converter.Dahua;
using JALTEVIK.BusinessLogic.Settings.Holder;
using SdkWrapper.Dahua;

namespace JALTEVIK.BusinessLogic.Settings.Builder
{
    /// <summary>
    /// Builds the settings of a Dahua IP camera.
    /// </summary>
    public class IpcDahuaDeviceSettingsBuilder : DeviceSettingsBuilder
    {
        public IpcDahuaDeviceSettingsBuilder(Guid deviceGuid, DeviceSettingsHolder holder) : base(deviceGuid, holder) {}

        /// <summary>
        /// DNS and the RTSP port come from their own structures; a structure that was not loaded
        /// adds nothing.
        /// </summary>
        public override void BuildDeviceNetworkSettings()
        {
            var netCfg = Holder.GetStructure(DeviceGuid, typeof(DhdevNetCfg));
            if (netCfg != null)
                Settings.AddRange(((DhdevNetCfg)netCfg).ConvertTo());

            var dnsCfg = Holder.GetStructure(DeviceGuid, typeof(DhdevDnsCfg));
            if (dnsCfg != null)
                Settings.AddRange(((DhdevDnsCfg)dnsCfg).ConvertTo());

            var rtspCfg = Holder.GetStructure(DeviceGuid, typeof(DhdevRtspCfg));
            if (rtspCfg != null)
                Settings.AddRange(((DhdevRtspCfg)rtspCfg).ConvertTo());
        }
    }
}
