namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// The SystemLogSetting interface.
    /// </summary>
    public interface ISystemLogSetting : IBaseObject
    {
        /// <summary>
        /// Gets or sets the keeping day.
        /// </summary>
        int KeepingDay { get; set; }

        /// <summary>
        /// Gets or sets the number records.
        /// </summary>
        int NumberRecords { get; set; }
    }
}
