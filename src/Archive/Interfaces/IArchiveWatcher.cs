using System;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Watches the archive directory and reports when it is deleted or renamed, so recording can
    /// react.
    /// </summary>
    public interface IArchiveWatcher
    {
        /// <summary>
        /// Start watch over the archive drive.
        /// </summary>
        void StartWatch();

        /// <summary>
        /// Stops watch over the archive drive.
        /// </summary>
        void StopWatch();

        /// <summary>
        /// Raised when the watched archive directory is deleted.
        /// </summary>
        event EventHandler ArchiveDirectoryDeleted;

        /// <summary>
        /// Raised when the watched archive directory is renamed.
        /// </summary>
        event EventHandler ArchiveDirectoryRenamed;
    }
}
