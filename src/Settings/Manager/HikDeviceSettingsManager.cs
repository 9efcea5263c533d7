/*
 * Hik devices get their settings through a fresh Manager for each holder, bound to the device and
 * its Guid. The Manager reads the NetDvrNetCfgV30 and NetDvrRtspCfg structures from the device
 * into the holder, and writes them back once the settings are applied. Load has to come first,
 * because SendForDevice skips any structure type the holder lacks.
 */
using System;
using JALTEVIK.BusinessLogic.Settings.Converter.Hik;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Hik;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// Settings manager of a Hik device: its network configuration and its RTSP configuration.
    /// </summary>
    public class HikDeviceSettingsManager : DeviceSettingsManager
    {
        /// <summary>
        /// The key the holder files this device's structures under, passed to every Manager.
        /// </summary>
        private readonly Guid _deviceGuid;

        public HikDeviceSettingsManager(IDevice device, Guid deviceGuid) : base(device)
        {
            _deviceGuid = deviceGuid;
        }

        /// <summary>
        /// Each call makes a new Manager for the given holder; this object keeps no holder of its
        /// own.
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
                // The base Load runs this only for the Network or Connections groups.
                // HikDeviceSettingsBuilder looks the same two types up again.
                Holder.AddStructure(DeviceGuid, HikSdk.GetNetCfgV30(Device));
                Holder.AddStructure(DeviceGuid, HikSdk.GetRtspCfg(Device));
            }

            public override void SendForDevice(MarshalDeviceSettingCollection settings)
            {
                // The two sends are independent: each applies settings.Update to its own held
                // structure and skips it if it was never loaded.
                Send<NetDvrNetCfgV30>(settings.Update, HikSdk.SetNetCfgV30);
                Send<NetDvrRtspCfg>(settings.Update, HikSdk.SetRtspCfg);
            }
        }
    }
}
