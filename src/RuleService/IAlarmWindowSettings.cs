namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// Alarm window display mode and timeout, both for new events and for finished events.
    /// </summary>
    public interface IAlarmWindowSettings : IBaseObject
    {
        /// <summary>
        /// Отображать чтобы только закончилось
        /// </summary>
        AlarmWindowStatusFinishEvents StatusFinishEvents { get; set; }
        /// <summary>
        /// Отображать всегда
        /// </summary>
        AlarmWindowStatusOnNewEvents StatusOnNewEvents { get; set; }
        /// <summary>
        /// Отображать чтобы только закончилось
        /// </summary>
        long SecondFinishEvents { get; set; }
        /// <summary>
        /// Отображать всегда
        /// </summary>
        long SecondOnNewEvents { get; set; }
    }
}
