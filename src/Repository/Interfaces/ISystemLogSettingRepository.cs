using JALTEVIK.BusinessLogic.SystemLog;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Storage of the single system log setting record, loaded and saved as a whole.
    /// </summary>
    public interface ISystemLogSettingRepository
    {
        /// <summary>
        /// Loads an system log setting information
        /// </summary>
        /// <returns>Returns SystemLogSetting entity with number of days.</returns>
        ISystemLogSetting Load();

        /// <summary>
        /// Saves system log setting.
        /// </summary>
        /// <param name="data">SystemLogSetting entity with number of days.</param>
        void Save(ISystemLogSetting data);
    }
}
