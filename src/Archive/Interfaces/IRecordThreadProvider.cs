using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.ChannelManagers;
using JALTEVIK.BusinessLogic.Archive.RecordThreads;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides methods to create <see cref="RecordThread"/> object.
    /// </summary>
    public interface IRecordThreadProvider
    {
        /// <summary>
        /// Create a <see cref="RecordThread"/> object. This object is created for a specified <paramref name="channel"/>, and uses the special packageUri 
        /// to choose a packageUri folder to save record.
        /// </summary>
        /// <param name="channel">Channle corresponding to an instance of <see cref="RecordThread"/> class.</param>
        /// <param name="archiveSettings">Archive settings.</param>
        /// <param name="archiveCleaner">Archive cleaner.</param>
        /// <param name="packageRecordStrategy">Object which uses record strategy.</param>
        /// <param name="recordService"></param>
        /// <returns></returns>
        IRecordThread Create(IChannel channel, IArchiveSettings archiveSettings, IArchiveCleaner archiveCleaner, IPackageRecordStrategy packageRecordStrategy, IRecordService recordService);
    }
}
