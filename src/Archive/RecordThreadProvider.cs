/*
 * Builds record threads for callers that depend on IRecordThreadProvider. Each call returns a new,
 * unstarted RecordThread wired to the given collaborators.
 */
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class RecordThreadProvider : IRecordThreadProvider
    {
        public IRecordThread Create(IChannel channel, IArchiveSettings archiveSettings, IArchiveCleaner archiveCleaner, IPackageRecordStrategy packageRecordStrategy, IRecordService recordService)
        {
            return new RecordThread(channel, archiveSettings, archiveCleaner, packageRecordStrategy, recordService);
        }
    }
}
