namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Статус окна тревог, когда приходят новые тревожные сообщения
    /// </summary>
    public enum AlarmWindowStatusOnNewEvents
    {
        /// <summary>
        /// Показывать окно
        /// </summary>
        Show = 1,

        /// <summary>
        /// Не показывать окно
        /// </summary>
        NotShow = 2,

        /// <summary>
        /// Не показывать окно определенное время
        /// </summary>
        NotShowByTime = 3
    }
}
