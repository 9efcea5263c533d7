using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using JALTEVIK.BusinessLogic.Settings.Enums;

namespace JALTEVIK.BusinessLogic.Settings.Facade
{
    /// <summary>
    /// Device and channel settings by guid. Get returns only the requested setting types; Save
    /// stores the given settings.
    /// </summary>
    public interface IDeviceSettingsFacade
    {
        /// <summary>
        /// Возвращает коллекция параметров для конкретных типов настроек устройства из текущих настроек на сервере 
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="types"></param>
        /// <returns></returns>
        MarshalDeviceSettings GetForDevice(Guid deviceGuid, HashSet<DeviceSettingsType> types);

        /// <summary>
        /// Сохраняет настройки для устройства
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="settings"></param>
        void SaveForDevice(Guid deviceGuid, MarshalDeviceSettings settings);

        /// <summary>
        /// Возвращает коллекция параметров для конкретных типов настроек текущих настроек устройства
        /// </summary>
        /// <param name="channelGuid"></param>
        /// <param name="types"></param>
        /// <returns></returns>
        MarshalDeviceSettings GetForChannel(Guid channelGuid, HashSet<ChannelSettingsType> types);

        /// <summary>
        /// Сохраняет настройки для канала устройства
        /// </summary>
        /// <param name="channelGuid"></param>
        /// <param name="settings"></param>
        void SaveForChannel(Guid channelGuid, MarshalDeviceSettings settings);
    }
}
