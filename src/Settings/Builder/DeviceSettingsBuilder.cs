using System;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;

namespace JALTEVIK.BusinessLogic.Settings.Builder
{
    /// <summary>
    /// Builds the settings of one device from the native structures its manager loaded into the
    /// holder; each vendor's builder merges the records its converters give.
    /// </summary>
    public abstract class DeviceSettingsBuilder : IDeviceSettingsBuilder
    {
        /// <summary>
        /// Устройство, настройки которого строятся
        /// </summary>
        protected readonly Guid DeviceGuid;

        /// <summary>
        /// Хранилище нативных структур
        /// </summary>
        protected readonly DeviceSettingsHolder Holder;

        /// <summary>
        /// Records built so far.
        /// </summary>
        protected readonly MarshalDeviceSettingCollection Settings = new MarshalDeviceSettingCollection();

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="deviceGuid">Устройство</param>
        /// <param name="holder">Хранилище нативных структур</param>
        protected DeviceSettingsBuilder(Guid deviceGuid, DeviceSettingsHolder holder)
        {
            DeviceGuid = deviceGuid;
            Holder = holder;
        }

        /// <summary>
        /// No converter gives common settings, so the step adds nothing.
        /// </summary>
        public void BuildDeviceCommonSettings()
        {
        }

        /// <summary>
        /// Adds the network and connection records of the structures held for the device.
        /// </summary>
        public abstract void BuildDeviceNetworkSettings();

        /// <summary>
        /// No converter gives channel settings, so the step adds nothing.
        /// </summary>
        public void BuildChannelEncodingSettings()
        {
        }

        /// <summary>
        /// No converter gives channel settings, so the step adds nothing.
        /// </summary>
        public void BuildChannelWaterMarkSettings()
        {
        }

        public MarshalDeviceSettings GetResult()
        {
            return new MarshalDeviceSettings { Settings = Settings };
        }
    }
}
