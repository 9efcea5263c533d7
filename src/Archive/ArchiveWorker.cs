/*
 * Holds the four archive services given to the constructor and exposes them as properties; it does
 * no work of its own.
 */
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Hands the archive manager the settings, cleaner, reserver and record service.
    /// </summary>
    public class ArchiveWorker : IArchiveWorker
    {
        /// <summary>
        /// Each argument is stored as given, with no null check, and the private setters keep the
        /// set fixed after construction.
        /// </summary>
        public ArchiveWorker(IArchiveSettings archiveSettings, IArchiveCleaner archiveCleaner, IArchiveReserver archiveReserver, IRecordService recordService)
        {
            ArchiveSettings = archiveSettings;
            ArchiveCleaner = archiveCleaner;
            ArchiveReserver = archiveReserver;
            RecordService = recordService;
        }

        public IArchiveSettings ArchiveSettings { get; private set; }

        public IArchiveCleaner ArchiveCleaner { get; private set; }

        public IArchiveReserver ArchiveReserver { get; private set; }

        public IRecordService RecordService { get; private set; }
    }
}
