using JALTEVIK.BusinessLogic.SystemLog;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Storage of the single session log setting record, loaded and saved as a whole.
    /// </summary>
    public interface ISessionLogSettingRepository
    {
        /// <summary>
        /// Loads session log setting information.
        /// </summary>
        /// <returns>Returns SessionLogSetting entity.</returns>
        ISessionLogSetting Load();

        /// <summary>
        /// Saves session log setting information.
        /// </summary>
        /// <param name="data">SessionLogSetting entity.</param>
        void Save(ISessionLogSetting data);
    }
}
