namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Observer-клиент. Если захочет - сможет остановить ручную запись.
    /// </summary>
    public interface IManualRecordWatcher
    {
        /// <summary>
        /// Вызывается, когда ручная запись начинается.
        /// </summary>
        void OnRecordStarted();

        /// <summary>
        /// Вызывается, когда ручная запись прекращается.
        /// </summary>
        void OnRecordStopped();
    }
}
