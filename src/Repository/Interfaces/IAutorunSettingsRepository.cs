namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Stores the autorun setting record.
    /// </summary>
    public interface IAutorunSettingsRepository
    {
        /// <summary>
        /// The parameter holds an autorun record.
        /// </summary>
        void Add(IAutorunRecord autorunRecord);
        /// <summary>
        /// The parameter here is also an autorun record.
        /// </summary>
        void Update(IAutorunRecord autorunRecord);
        /// <summary>
        /// The parameter here is also an autorun record.
        /// </summary>
        void Remove(IAutorunRecord autorunRecord);
        /// <summary>
        /// Returns the stored autorun settings.
        /// </summary>
        IAutorunRecord GetAutorunSettings();
    }
}
