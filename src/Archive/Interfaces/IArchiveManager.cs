using System;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// The archive manager provides methods to start and stop archive recording and to receive events about archive state.
    /// </summary>
    public interface IArchiveManager
    {
        /// <summary>
        /// Restores an archive information after application restarting.
        /// </summary>
        void Restore();

        /// <summary>
        /// Frees enough space to record data.
        /// </summary>
        void Reserve();

        /// <summary>
        /// Occurs when the space falls below the limit.
        /// </summary>
        event EventHandler<EventArgs> LowSpace;
            
        /// <summary>
        /// Occurs when the archive size is reached their limit.
        /// </summary>
        event EventHandler<EventArgs> ArchiveFilled;

        /// <summary>
        /// Occurs when recording stops.
        /// </summary>
        event EventHandler<RecordEventArgs> RecordStopped;

        /// <summary>
        /// Processes start event.
        /// </summary>
        /// <param name="archiveEvent"></param>
        void ProcessEventStart(IArchiveEvent archiveEvent);

        /// <summary>
        /// Processes stop event.
        /// </summary>
        /// <param name="archiveEvent"></param>
        void ProcessEventStop(IArchiveEvent archiveEvent);

        /// <summary>
        /// Stops all record threads.
        /// </summary>
        void StopAllRec();
    }
}
