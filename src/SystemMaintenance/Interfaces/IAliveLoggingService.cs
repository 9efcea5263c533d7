namespace JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces
{
    /// <summary>
    /// The AliveLoggingService interface.
    /// </summary>
    public interface IAliveLoggingService
    {
        /// <summary>
        /// The process app start.
        /// </summary>
        void ProcessAppStart();

        /// <summary>
        /// The process app stop.
        /// </summary>
        void ProcessAppStop();
    }
}
