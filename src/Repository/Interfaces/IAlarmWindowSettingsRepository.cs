using JALTEVIK.BusinessLogic.RuleService;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Таймаут автоскрытия окна тревог, а также режим его показа в записи JALTEVIKSetting.
    /// </summary>
    public interface IAlarmWindowSettingsRepository
    {
        /// <summary>
        /// Загрузка объекта настроек окна тревог
        /// </summary>
        /// <returns>объект</returns>
        IAlarmWindowSettings Load();

        /// <summary>
        /// сохранение объекта настроек окна тревог
        /// </summary>
        /// <param name="data"></param>
        void Save(IAlarmWindowSettings data);
    }
}
