namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// System log storage.
    /// </summary>
    public interface ISystemLogRepository
    {
        /// <summary>
        /// Clears log entries by a day count; returns a bool result.
        /// </summary>
        bool Clear(int day);
    }
}
