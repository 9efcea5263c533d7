namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Stores the autorun setting record.
    /// </summary>
    public interface IAutorunSettingsRepository
    {
        /// <summary>
        /// The parameter is named userHistoryRecord but holds an autorun record.
        /// </summary>
        void Add(IAutorunRecord userHistoryRecord);
        /// <summary>
        /// The parameter here is also an autorun record.
        /// </summary>
        void Update(IAutorunRecord userHistoryRecord);
        /// <summary>
        /// The parameter here is also an autorun record.
        /// </summary>
        void Remove(IAutorunRecord userHistoryRecord);
        /// <summary>
        /// Returns the stored autorun settings.
        /// </summary>
        IAutorunRecord GetAutorunSettings();
    }
}
