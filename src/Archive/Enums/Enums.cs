namespace JALTEVIK.BusinessLogic.Archive.Enums
{
    /// <summary>
    /// Тип дня
    /// </summary>
    public enum DayType
    {
        /// <summary>
        /// Sunday through Saturday match System.DayOfWeek values 0 to 6, so a cast works between
        /// the two.
        /// </summary>
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        /// <summary>
        /// Has no DayOfWeek counterpart, so casting it to DayOfWeek gives an undefined value.
        /// </summary>
        Holiday = 7
    }

    /// <summary>
    /// Тип интервала задачи
    /// </summary>
    public enum ScheduleIntervalType
    {
        /// <summary>
        /// Тревожная запись
        /// </summary>
        Alarm = 1,

        /// <summary>
        /// Запись по детектору движения
        /// </summary>
        Move = 2,

        /// <summary>
        /// обычная запись
        /// </summary>
        Ordinary = 3
    }
}
