/*
 * Factory that builds a new PackageRecordStrategy for a channel on each Create call. It passes
 * along the archive settings and repository manager given at construction, so every strategy it
 * creates shares those two objects.
 */
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class PackageRecordStrategyProvider : IPackageRecordStrategyProvider
    {
        public IArchiveSettings ArchiveSettings { get; private set; }
        public IRepositoryManager RepositoryManager { get; private set; }

        public PackageRecordStrategyProvider(IArchiveSettings archiveSettings, IRepositoryManager repositoryManager)
        {
            ArchiveSettings = archiveSettings;
            RepositoryManager = repositoryManager;
        }

        public IPackageRecordStrategy Create(IChannel channel)
        {
            return new PackageRecordStrategy(ArchiveSettings, channel, RepositoryManager);
        }
    }
}
