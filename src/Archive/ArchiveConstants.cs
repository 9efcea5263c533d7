namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Вспомогательные константы по архивированию
    /// </summary>
    public class ArchiveConstants
    {
        #region Константы

        #region Идентификторы расписаний

        /// <summary>
        /// Идентификатор константного расписания (постоянная запись)
        /// </summary>
        public const int ConstantScheduleId = 1;

        /// <summary>
        /// Идентификатор расписания принудительной остановки записи
        /// </summary>
        public const int StopScheduleId = 2;

        #endregion

        #endregion
    }
}
