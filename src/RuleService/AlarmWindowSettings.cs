using System;
using System.Windows;

using JALTEVIK.BusinessLogic.Attributes;

namespace JALTEVIK.BusinessLogic.RuleService
{
    [Serializable]
    public class AlarmWindowSettings : BaseObject, IAlarmWindowSettings
    {
        /// <summary>
        /// Статус окна тревог при получении сообщений о новых событиях по умолчанию
        /// </summary>
        public const AlarmWindowStatusOnNewEvents Constant_AlarmWindowStatusOnNewEvents = AlarmWindowStatusOnNewEvents.Show;

        /// <summary>
        /// Длительность статуса окна тревог при получении сообщений о новых событиях по умолчанию (в сек.)
        /// </summary>
        public const long Constant_SecondOnNewEvents = 10L;

        [SettingForSave("StatusFinishEvents")]
        public AlarmWindowStatusFinishEvents StatusFinishEvents { get; set; }

        [SettingForSave("StatusOnNewEvents")]
        public AlarmWindowStatusOnNewEvents StatusOnNewEvents { get; set; }

        [SettingForSave("SecondFinishEvents")]
        public long SecondFinishEvents { get; set; }

        [SettingForSave("SecondOnNewEvents")]
        public long SecondOnNewEvents { get; set; }

        /// <summary>
        /// Создание объекта <see cref="AlarmWindowSettings"/> с настройками для окна тревог
        /// </summary>
        public AlarmWindowSettings()
            : this(AlarmWindowStatusFinishEvents.Minimized, 10L, Constant_AlarmWindowStatusOnNewEvents, Constant_SecondOnNewEvents)
        {
        }

        /// <summary>
        /// Values are stored as given, with no range check on the second counts.
        /// </summary>
        public AlarmWindowSettings(AlarmWindowStatusFinishEvents statusFinishEvents, long secondFinishEvents,
                                        AlarmWindowStatusOnNewEvents statusOnNewEvents, long secondOnNewEvents)
        {
            StatusFinishEvents = statusFinishEvents;
            SecondFinishEvents = secondFinishEvents;
            StatusOnNewEvents = statusOnNewEvents;
            SecondOnNewEvents = secondOnNewEvents;
        }
    }
}
