/*
 * Sunell devices get their settings through a fresh Manager for each holder, bound to the device
 * and its Guid. The Manager reads the HostNetworkParam and DevicePortParam structures from the
 * device into the holder, and later writes them back with the settings applied. Load must run
 * before SendForDevice, because a structure type missing from the holder is silently not sent.
 */
using System;
using JALTEVIK.BusinessLogic.Settings.Converter.Sunell;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Sunell;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// Settings manager of a Sunell device: its host network parameters and its port parameters.
    /// </summary>
    public class SunellDeviceSettingsManager : DeviceSettingsManager
    {
        /// <summary>
        /// The key the holder files this device's structures under, handed to every Manager.
        /// </summary>
        private readonly Guid _deviceGuid;

        public SunellDeviceSettingsManager(IDevice device, Guid deviceGuid) : base(device)
        {
            _deviceGuid = deviceGuid;
        }

        /// <summary>
        /// Each call returns a new Manager for the given holder.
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
                // Runs only for the Network or Connections groups. SunellDeviceSettingsBuilder
                // reads both types back by this Guid.
                Holder.AddStructure(DeviceGuid, SunellSdk.GetHostNetworkParam(Device));
                Holder.AddStructure(DeviceGuid, SunellSdk.GetDevicePortParam(Device));
            }

            public override void SendForDevice(MarshalDeviceSettingCollection settings)
            {
                // Each structure is updated and sent separately, and one that was never loaded is
                // skipped.
                Send<HostNetworkParam>(settings.Update, SunellSdk.SetHostNetworkParam);
                Send<DevicePortParam>(settings.Update, SunellSdk.SetDevicePortParam);
            }
        }
    }
}
