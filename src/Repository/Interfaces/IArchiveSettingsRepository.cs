/*
 * Adds writes for the channel-to-record-folder mapping and the default record folder to the
 * generic archive settings repository.
 */
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Common archive settings.
    /// </summary>
    public interface IArchiveSettingsRepository : IRepository<IArchiveSettings>
    {
        void UpdateChannelRecordFolderCorrespondence(IDictionary<long, IRecordFolder> channelRecordFoldersDict);

        /// <summary>
        /// Takes the folder's id, not the folder object.
        /// </summary>
        void UpdateDefaultRecordFolder(long folderId);

        void DeleteChannelRecordFolderCorrespondence(long channelId);
    }
}
