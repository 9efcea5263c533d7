namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Управляет началом/остановом ручной записи.
    /// </summary>
    public interface IManualRecordController
    {
        /// <summary>
        /// Начать ручную запись.
        /// </summary>
        void StartRecord(IManualRecordWatcher watcher);

        /// <summary>
        /// Остановить ручную запись для переданного наблюдателя.
        /// </summary>
        void StopRecordRequest(IManualRecordWatcher watcher, bool removeWatcher = true);

        /// <summary>
        /// Остановить ручную запись для всех.
        /// </summary>
        void ForceStopRecord(IManualRecordWatcher watcher);

        /// <summary>
        /// Проверить, идет ли запись.
        /// </summary>
        bool IsRecorded();

        /// <summary>
        /// Takes the same watcher as the stop methods. StopRecordRequest removes the watcher by
        /// default, and passing removeWatcher as false keeps it registered.
        /// </summary>
        void StopWatch(IManualRecordWatcher watcher);
    }
}
