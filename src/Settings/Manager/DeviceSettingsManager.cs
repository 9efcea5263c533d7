using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// Представляет менеджер настроек устройства, которые генерируется по типу устройства
    /// </summary>
    /// <remarks>Паттерн Абстрактная Фабрика</remarks>
    public abstract class DeviceSettingsManager
    {
        #region Protected fields

        /// <summary>
        /// Устройство к которому относятся настройки
        /// </summary>
        protected readonly IDevice Device;

        #endregion

        #region Abstract methods

        /// <summary>
        /// Создает экзепляр конкретного менеджера
        /// </summary>
        /// <param name="holder"></param>
        public abstract IDeviceSettingsManager CreateManager(DeviceSettingsHolder holder);


        #endregion

        #region Constructors

        /// <summary>
        ///  Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="device">Устройство</param>
        protected DeviceSettingsManager(IDevice device)
        {
            // The device is kept for concrete managers created by CreateManager.
            Device = device;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Загружает настройки устройства типа device с Id aDeviceId в хранилище holder
        /// </summary>
        /// <param name="types">Типы групп настроек</param>
        /// <param name="holder">Хранилище</param>
        public void Load(HashSet<DeviceSettingsType> types, DeviceSettingsHolder holder)
        {
            // A new concrete manager is created on every call; state between calls lives only in
            // the holder.
            var manager = CreateManager(holder);
            manager.Load(types);
        }

        /// <summary>
        /// Отправляет настройки в устройства device с Id aDeviceId из преобразованного из структуры  settings в нативную структуру 
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="holder"></param>
        public void SendForDevice(MarshalDeviceSettingCollection settings, DeviceSettingsHolder holder)
        {
            // Relies on structures already present in the holder from an earlier Load for this
            // device.
            var manager = CreateManager(holder);
            manager.SendForDevice(settings);
        }

        /// <summary>
        /// Загружает настройки канала устройства типа device с Id aDeviceId в хранилище holder
        /// </summary>
        /// <param name="channelGuid"></param>
        /// <param name="types"></param>
        /// <param name="holder"></param>
        public void Load(Guid channelGuid, HashSet<ChannelSettingsType> types, DeviceSettingsHolder holder)
        {
            // Channel load uses the same holder, so channel structures share the device's cache
            // entry rules.
            var manager = CreateManager(holder);
            manager.Load(channelGuid, types);
        }

        /// <summary>
        /// Отправляет настройки канала в устройства device с Id aDeviceId из преобразованного из структуры  settings в нативную структуру 
        /// </summary>
        /// <param name="channelGuid"></param>
        /// <param name="settings"></param>
        /// <param name="holder"></param>
        public void SendForChannel(Guid channelGuid, MarshalDeviceSettingCollection settings, DeviceSettingsHolder holder)
        {
            // Each send builds a fresh manager bound to the given holder.
            var manager = CreateManager(holder);
            manager.SendForChannel(channelGuid, settings);
        }




        #endregion
    }
}
