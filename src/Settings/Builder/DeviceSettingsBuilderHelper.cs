using System;
using JALTEVIK.BusinessLogic.Settings.Holder;

namespace JALTEVIK.BusinessLogic.Settings.Builder
{
    /// <summary>
    /// Creates the settings builder of a device by its vendor; the device is found on the system
    /// perimeter.
    /// </summary>
    public class DeviceSettingsBuilderHelper
    {
        private readonly ISystemPerimeter _systemPerimeter;

        public DeviceSettingsBuilderHelper(ISystemPerimeter systemPerimeter)
        {
            _systemPerimeter = systemPerimeter;
        }

        /// <summary>
        /// The builders build device settings only, so channelGuid is not used.
        /// </summary>
        /// <exception cref="NotSupportedException">The device's vendor has no settings builder.</exception>
        public IDeviceSettingsBuilder GenerateBuilder(Guid deviceGuid, Guid channelGuid, DeviceSettingsHolder holder)
        {
            Vendor vendor = _systemPerimeter.GetDevice(deviceGuid).Vendor;
            if (vendor == Vendor.Hik)
                return new HikDeviceSettingsBuilder(deviceGuid, holder);
            if (vendor == Vendor.Dahua)
                return new IpcDahuaDeviceSettingsBuilder(deviceGuid, holder);
            if (vendor == Vendor.Sunell)
                return new SunellDeviceSettingsBuilder(deviceGuid, holder);
            throw new NotSupportedException("No settings builder for vendor " + vendor.Id);
        }
    }
}
