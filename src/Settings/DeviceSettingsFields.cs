using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Settings.Enums;

namespace JALTEVIK.BusinessLogic.Settings
{
    /// <summary>
    /// Обеспечивает контроль за използьзованием и доступом к определенным полям настроек устройств и каналов
    /// </summary>
    internal static class DeviceSettingsFields
    {
        #region Private static fields

        /// <summary>
        /// Словарь с полями для групп настроек устройства
        /// </summary>
        private static readonly Dictionary<DeviceSettingsType, List<Enum>> DeviceSettings;

        /// <summary>
        /// Словарь с полями для групп настроек каналов
        /// </summary>
        private static readonly Dictionary<ChannelSettingsType, List<Enum>> ChannelSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует статические поля класса
        /// </summary>
        static DeviceSettingsFields()
        {
            // Each group maps to the full list of fields it may contain; a field enum outside its
            // group's list fails validation.
            DeviceSettings = new Dictionary<DeviceSettingsType, List<Enum>>();

           
            var common = new List<Enum>
                {
                    CommonFieldType.Name
                };
            // Adding a new field to a group requires listing it here, or constructing its
            // description throws.
            DeviceSettings.Add(DeviceSettingsType.Common, common);

            var network = new List<Enum>
                {
                    NetworkFieldType.IpVer,
                    NetworkFieldType.Dhcp,
                    NetworkFieldType.Ip,
                    NetworkFieldType.SubnetMask,
                    NetworkFieldType.DefaultGateway,
                    NetworkFieldType.PrimaryDns,
                    NetworkFieldType.SecondaryDns
                };
            DeviceSettings.Add(DeviceSettingsType.Network, network);

            var connections = new List<Enum>
                {
                    ConnectionFieldType.MaxConnections,
                    ConnectionFieldType.TcpPort,
                    ConnectionFieldType.HttpPort,
                    ConnectionFieldType.RtspPort
                };
            DeviceSettings.Add(DeviceSettingsType.Connections, connections);

            // Left empty, so every channel group currently fails validation with
            // ArgumentOutOfRangeException.
            ChannelSettings = new Dictionary<ChannelSettingsType, List<Enum>>();

        }

        #endregion

        #region Internal and private static methods

        /// <summary>
        /// Обвякивает исключением усли данные аргументы относятся к разным группам настроек или нету ключей в словарях
        /// </summary>
        /// <param name="group"></param>
        /// <param name="field"></param>
        public static void ThrowIfCheckFailed(Enum group, Enum field)
        {
            // Dispatches on the runtime enum type; a null group or any other enum type falls
            // through to ArgumentException.
            if (group is DeviceSettingsType)
            {
                ThrowIfCheckFailed((DeviceSettingsType) group, field);
                return;
            }

            if (group is ChannelSettingsType)
            {
                ThrowIfCheckFailed((ChannelSettingsType)group, field);
                return;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Обвякивает исключением усли данные аргументы относятся к разным группам настроек устройства или нету ключей в словарях
        /// </summary>
        /// <param name="deviceSetting"></param>
        /// <param name="field"></param>
        private static void ThrowIfCheckFailed(DeviceSettingsType deviceSetting, Enum field)
        {
            // A group without a dictionary entry throws ArgumentOutOfRangeException rather than
            // ArgumentException.
            if (!DeviceSettings.ContainsKey(deviceSetting))
                throw new ArgumentOutOfRangeException("deviceSetting", "Для данного deviceSetting нету ключа в словаре");

            // Uses Equals so that boxed enum values match by type and value; a value from another
            // enum type never matches even if the number is the same.
            if (DeviceSettings[deviceSetting].Any(f => f.Equals(field))) return;

            throw new ArgumentException("Аргументу field соответствует другое значение в словаре", "field");
        }

        /// <summary>
        /// Обвякивает исключением усли данные аргументы относятся к разным группам настроек каналов или нету ключей в словарях
        /// </summary>
        /// <param name="channelSetting"></param>
        /// <param name="field"></param>
        private static void ThrowIfCheckFailed(ChannelSettingsType channelSetting, Enum field)
        {
            // Same rules as the device overload, applied to the channel dictionary.
            if (!ChannelSettings.ContainsKey(channelSetting))
                throw new ArgumentOutOfRangeException("channelSetting", "Для данного channelSetting нету ключа в словаре");

            if (ChannelSettings[channelSetting].Any(f => f.Equals(field))) return;

            throw new ArgumentException("Аргументу field соответствует другое значение в словаре", "field");
        }

        #endregion

    }
}
