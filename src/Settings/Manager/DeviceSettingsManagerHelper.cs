using System;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// Creates the settings manager of a device by its vendor; the device is found on the system
    /// perimeter.
    /// </summary>
    public class DeviceSettingsManagerHelper
    {
        private readonly ISystemPerimeter _systemPerimeter;

        public DeviceSettingsManagerHelper(ISystemPerimeter systemPerimeter)
        {
            _systemPerimeter = systemPerimeter;
        }

        /// <exception cref="NotSupportedException">The device's vendor has no settings manager.</exception>
        public DeviceSettingsManager GenerateManager(Guid deviceGuid)
        {
            IDevice device = _systemPerimeter.GetDevice(deviceGuid);
            if (device.Vendor == Vendor.Hik)
                return new HikDeviceSettingsManager(device, deviceGuid);
            if (device.Vendor == Vendor.Dahua)
                return new IpcDahuaDeviceSettingsManager(device, deviceGuid);
            if (device.Vendor == Vendor.Sunell)
                return new SunellDeviceSettingsManager(device, deviceGuid);
            throw new NotSupportedException("No settings manager for vendor " + device.Vendor.Id);
        }

        /// <summary>
        /// The Guid of the channel's device, whose DeviceId is that Guid as text.
        /// </summary>
        public Guid GetDeviceGuidByChannelGuid(Guid channelGuid)
        {
            return Guid.Parse(_systemPerimeter.GetChannelByGuid(channelGuid).CoupledDevice.DeviceId);
        }
    }
}
