using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;

namespace JALTEVIK.BusinessLogic.Settings.Builder
{
    /// <summary>
    /// Runs the builder steps for the requested groups of settings.
    /// </summary>
    /// <remarks>Паттерн Строитель</remarks>
    internal class DeviceSettingsDirector : IDeviceSettingsDirector
    {
        private readonly IDeviceSettingsBuilder _builder;

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="builder">Строитель настроек устройства определенного типа</param>
        public DeviceSettingsDirector(IDeviceSettingsBuilder builder)
        {
            _builder = builder;
        }

        /// <summary>
        /// The converters give the network and the connection records from the same structures,
        /// so one network step serves both groups; the records of a group not asked for are then
        /// dropped from the result.
        /// </summary>
        public void GenerateSettings(HashSet<DeviceSettingsType> types)
        {
            if (types.Contains(DeviceSettingsType.Common))
                _builder.BuildDeviceCommonSettings();

            if (types.Contains(DeviceSettingsType.Network) || types.Contains(DeviceSettingsType.Connections))
                _builder.BuildDeviceNetworkSettings();

            _builder.GetResult().Settings.RemoveAll(s => !types.Contains((DeviceSettingsType)s.DeviceSettingDescription.SettingsType));
        }

        /// <summary>
        /// Masking has no builder step.
        /// </summary>
        public void GenerateSettings(HashSet<ChannelSettingsType> types)
        {
            if (types.Contains(ChannelSettingsType.Encoder))
                _builder.BuildChannelEncodingSettings();

            if (types.Contains(ChannelSettingsType.WaterMark))
                _builder.BuildChannelWaterMarkSettings();
        }

        public MarshalDeviceSettings GetResult()
        {
            return _builder.GetResult();
        }
    }
}
