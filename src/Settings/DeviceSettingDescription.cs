using System;
using JALTEVIK.BusinessLogic.Settings.Enums;


namespace JALTEVIK.BusinessLogic.Settings
{
    /// <summary>
    /// Обеспечивает информацией о том, какую группу настроек и какое конкретное поле она описывает
    /// </summary>
    public class DeviceSettingDescription
    {
        #region Private fields

        /// <summary>
        /// Тип группы настроек
        /// </summary>
        private readonly Enum _deviceSettingsType;

        /// <summary>
        /// Тип поля группы настроек
        /// </summary>
        private readonly Enum _fieldIdentificator;

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="deviceSettingsGroup">Тип группы настроек</param>
        /// <param name="fieldIdentificator">Тип поля группы настроек</param>
        public DeviceSettingDescription(Enum deviceSettingsGroup, Enum fieldIdentificator)
        {
            // Validation happens before assignment, so an instance never holds a field that does
            // not belong to its group.
            DeviceSettingsFields.ThrowIfCheckFailed(deviceSettingsGroup, fieldIdentificator);

            _deviceSettingsType = deviceSettingsGroup;
            _fieldIdentificator = fieldIdentificator;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Holds a DeviceSettingsType or ChannelSettingsType value; any other enum is rejected in
        /// the constructor.
        /// </summary>
        public Enum SettingsType
        {
            get { return _deviceSettingsType; }
        }

        public Enum FieldIdentificator
        {
            get { return _fieldIdentificator; }
        }

        #endregion

    }
}
