/*
 * Dahua IP cameras get their settings through a fresh Manager for each holder, bound to the device
 * and its Guid. The Manager reads the DhdevNetCfg, DhdevDnsCfg and DhdevRtspCfg structures into
 * the holder, and later sends each one back with the settings applied. SendForDevice depends on an
 * earlier Load, since a structure type missing from the holder is not sent.
 */
using System;
using JALTEVIK.BusinessLogic.Settings.Converter.Dahua;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Dahua;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// Settings manager of a Dahua IP camera: its network, DNS and RTSP configurations.
    /// </summary>
    public class IpcDahuaDeviceSettingsManager : DeviceSettingsManager
    {
        /// <summary>
        /// The key the holder files this camera's structures under, handed on to every Manager.
        /// </summary>
        private readonly Guid _deviceGuid;

        public IpcDahuaDeviceSettingsManager(IDevice device, Guid deviceGuid) : base(device)
        {
            _deviceGuid = deviceGuid;
        }

        /// <summary>
        /// Each call returns a new Manager bound to the given holder.
        /// </summary>
        public override IDeviceSettingsManager CreateManager(DeviceSettingsHolder holder)
        {
            return new Manager(Device, _deviceGuid, holder);
        }

        private class Manager : VendorDeviceSettingsManager
        {
            public Manager(IDevice device, Guid deviceGuid, DeviceSettingsHolder holder)
                : base(device, deviceGuid, holder)
            {
            }

            protected override void LoadStructures()
            {
                // Only called for the Network or Connections groups. IpcDahuaDeviceSettingsBuilder
                // reads these three types back from the holder by the same Guid.
                Holder.AddStructure(DeviceGuid, DahuaSdk.GetNetCfg(Device));
                Holder.AddStructure(DeviceGuid, DahuaSdk.GetDnsCfg(Device));
                Holder.AddStructure(DeviceGuid, DahuaSdk.GetRtspCfg(Device));
            }

            public override void SendForDevice(MarshalDeviceSettingCollection settings)
            {
                // Each send is independent: a structure that was never loaded is skipped, and the
                // others are still sent.
                Send<DhdevNetCfg>(settings.Update, DahuaSdk.SetNetCfg);
                Send<DhdevDnsCfg>(settings.Update, DahuaSdk.SetDnsCfg);
                Send<DhdevRtspCfg>(settings.Update, DahuaSdk.SetRtspCfg);
            }
        }
    }
}
