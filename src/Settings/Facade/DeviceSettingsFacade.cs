using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.Builder;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.Manager;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;

namespace JALTEVIK.BusinessLogic.Settings.Facade
{
    /// <summary>
    /// Представляет фасад управления для возможности обработки неформализованных и конкретных типов настроек устройств
    /// </summary>
    public class DeviceSettingsFacade : IDeviceSettingsFacade
    {
        #region Private fields

        /// <summary>
        /// Хелпер менеджера настроек
        /// </summary>
        private readonly DeviceSettingsManagerHelper _deviceSettingsManagerHelper;

        /// <summary>
        /// Хелпер строителя структуры настроек
        /// </summary>
        private readonly DeviceSettingsBuilderHelper _deviceSettingsBuilderHelper;
            
        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="deviceSettingsManagerHelper">Хелпер менеджера настроек</param>
        /// <param name="deviceSettingsBuilderHelper">Хелпер строителя структуры настроек</param>
        public DeviceSettingsFacade(DeviceSettingsManagerHelper deviceSettingsManagerHelper,
                                    DeviceSettingsBuilderHelper deviceSettingsBuilderHelper)
        {
            _deviceSettingsManagerHelper = deviceSettingsManagerHelper;
            _deviceSettingsBuilderHelper = deviceSettingsBuilderHelper;
        }

        #endregion

        #region Public interface implementation

        /// <summary>
        /// Load must run before the builder is created, because the builder reads the native
        /// structures that Load put into the shared holder. Guid.Empty as the channel means
        /// device-level settings.
        /// </summary>
        public MarshalDeviceSettings GetForDevice(Guid deviceGuid, HashSet<DeviceSettingsType> types)
        {
            // Инициалпизируем менеджера настроек
            var manager = _deviceSettingsManagerHelper.GenerateManager(deviceGuid);

            // Выгружаем в контейнер нативные структуры конкретному устройству определенного типа
            manager.Load(types, DeviceSettingsHolder.Instance);

            // инициализируем строителя
            var builder = _deviceSettingsBuilderHelper.GenerateBuilder(deviceGuid, Guid.Empty, DeviceSettingsHolder.Instance);

            // строим итоговую структуру
            IDeviceSettingsDirector director = new DeviceSettingsDirector(builder);
            // Only the requested groups are built, so the result holds only records whose
            // structures were loaded for these types.
            director.GenerateSettings(types);

            // возвращаем результат строительства
            return director.GetResult();
        }

        /// <summary>
        /// Writes go through the same shared holder, so the native structures loaded by an earlier
        /// GetForDevice are the base that edited values are applied to.
        /// </summary>
        public void SaveForDevice(Guid deviceGuid, MarshalDeviceSettings settings)
        {
            // Инициалпизируем менеджера настроек
            var manager = _deviceSettingsManagerHelper.GenerateManager(deviceGuid);

            // отправляем данные в устройство
            manager.SendForDevice(settings.Settings, DeviceSettingsHolder.Instance);
        }

        /// <summary>
        /// The manager is created for the owning device, since channel settings are read through
        /// that device.
        /// </summary>
        public MarshalDeviceSettings GetForChannel(Guid channelGuid, HashSet<ChannelSettingsType> types)
        {
            //Получаем ГУИД устройства, которому принадлежит данный канал
            Guid deviceGuid = _deviceSettingsManagerHelper.GetDeviceGuidByChannelGuid(channelGuid);

            // Инициалпизируем менеджера настроек
            var manager = _deviceSettingsManagerHelper.GenerateManager(deviceGuid);

            // Выгружаем в контейнер нативные структуры конкретного канала определенного типа
            manager.Load(channelGuid, types, DeviceSettingsHolder.Instance);

            // инициализируем строителя
            var builder = _deviceSettingsBuilderHelper.GenerateBuilder(deviceGuid, channelGuid, DeviceSettingsHolder.Instance);

            // строим итоговую структуру
            IDeviceSettingsDirector director = new DeviceSettingsDirector(builder);
            // Building uses the channel Guid passed to the builder so that channel structures are
            // looked up for this channel.
            director.GenerateSettings(types);

            // возвращаем результат строительства
            return director.GetResult();
        }

        /// <summary>
        /// The manager is created for the owning device and sends the settings for this channel.
        /// </summary>
        public void SaveForChannel(Guid channelGuid, MarshalDeviceSettings settings)
        {
            //Получаем ГУИД устройства, которому принадлежит данный канал
            Guid deviceGuid = _deviceSettingsManagerHelper.GetDeviceGuidByChannelGuid(channelGuid);

            // Инициалпизируем менеджера настроек
            var manager = _deviceSettingsManagerHelper.GenerateManager(deviceGuid);

            // отправляем данные в устройство
            manager.SendForChannel(channelGuid, settings.Settings, DeviceSettingsHolder.Instance);
        }

        #endregion


    }
}
