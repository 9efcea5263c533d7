/*
 * Exposes archive settings, cleaner, reserver and record service together, each through a
 * read-only getter.
 */
namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    public interface IArchiveWorker
    {
        IArchiveSettings ArchiveSettings { get; }

        IArchiveCleaner ArchiveCleaner { get; }

        IArchiveReserver ArchiveReserver { get; }

        IRecordService RecordService { get; }
    }
}
