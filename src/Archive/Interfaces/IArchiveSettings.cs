using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Archive settings shared by recording, cleaning and reserving; raises PropertyChanged so
    /// bound views follow edits.
    /// </summary>
    public interface IArchiveSettings : INotifyPropertyChanged
    {
        long Id { get; set; }

        /// <summary>
        /// Whether channels may be recorded in parallel.
        /// </summary>
        bool IsParallelRecord { get; set; }

        /// <summary>
        /// Record interval per record event type; read-only reference, so entries are changed in
        /// place.
        /// </summary>
        IDictionary<API.RecordEventType, TimeSpan> RecordIntervals { get; }

        string RecordFormat {get; set;}
        
        string FileNameFormat { get; set; }

        /// <summary>
        /// Size of one archive package.
        /// </summary>
        long PackageSize { get; set; }

        IScheduleSettings ScheduleSettings { get; set; }

        /// <summary>
        /// Free-space warning threshold as an absolute value; WarnThresholdPercent holds the same
        /// limit as a percentage.
        /// </summary>
        long WarnThreshold { get; set; }

        int WarnThresholdPercent { get; set; }

        string SnapShotFolder { get; set; }

        /// <summary>
        /// Whether old records are overwritten when space runs out.
        /// </summary>
        bool IsRecycleRecord { get; set; }

        /// <summary>
        /// The limit of storing files in days.
        /// </summary>
        int FileStoreDaysLimit { get; set; }

        /// <summary>
        /// FileStoreDaysLimit applies only while this flag is true.
        /// </summary>
        bool FileStoreDaysLimitEnabled { get; set; }

        /// <summary>
        /// Adds the record folder to record folder collection and links it to the specified channel (all the up events must be recordeed to 
        /// this record folder). If such record folder is already exists and isn't attached to any channel, adds channel to channel list for 
        /// such record folder.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="recordFolder"></param>
        void AddOrUpdateRecordFolder(long channelId, IRecordFolder recordFolder);

        /// <summary>
        /// Removes channel from channel list binded to the specified <paramref name="channelId"/>. If record folder was binded only to this channel, 
        /// removes record folder itself.
        /// </summary>
        /// <param name="channelId"></param>
        void RemoveRecordFolder(long channelId);

        /// <summary>
        /// Copy channel record folder correspondence settings to record folder channel list in the specified dictionary
        /// </summary>
        /// <param name="channelRecordFoldersDictionary"></param>
        void CopyRecordFoldersSettingsTo(Dictionary<long, IRecordFolder> channelRecordFoldersDictionary);

        /// <summary>
        /// Copy record folder channel list correspondence settings to channels in the specified dictionary
        /// </summary>
        /// <param name="channelRecordFoldersDictionary"></param>
        void CopyRecordFoldersSettingsFrom(Dictionary<long, IRecordFolder> channelRecordFoldersDictionary);

        /// <summary>
        /// Collection of record folders; changes are reported through
        /// RecordFolderCollectionChanged.
        /// </summary>
        ObservableCollection<IRecordFolder> RecordFolders { get; set; }

        /// <summary>
        /// Rebuilds the link between channels and record folders.
        /// </summary>
        void UpdateChannelRecordFolderCorrespondence();

        /// <summary>
        /// Load replaces the current values from storage; Save writes them back.
        /// </summary>
        void Load();

        void Save();

        #region Deprecated
        /// <summary>
        /// Kept only for compatibility; per-folder limits are held by IRecordFolder.MaxSize.
        /// </summary>
        [Obsolete]
        long MaxSize { get; set; }
        
        /// <summary>
        /// Kept only for compatibility; use RecordFolders and DefaultRecordFolder instead.
        /// </summary>
        [Obsolete]
        string RecordFolder { get; set; }
        #endregion

        /// <summary>
        /// Folder used for channels that have no record folder of their own.
        /// </summary>
        IRecordFolder DefaultRecordFolder { get; set; }

        /// <summary>
        /// SnapShot from live period
        /// </summary>
        uint LiveSnapShotSecInterval { get; set; }

        /// <summary>
        /// SnapShot from live count
        /// </summary>
        uint LiveSnapShotCount { get; set; }

        /// <summary>
        /// SnapShot from local archive count
        /// </summary>
        uint LocalArchiveSnapShotCount { get; set; }

        /// <summary>
        /// SnapShot from local archive period
        /// </summary>
        uint LocalArchiveSnapShotSecInterval { get; set; }

        /// <summary>
        /// SnapShot from device archive count
        /// </summary>
        uint DeviceArchiveSnapShotCount { get; set; }

        /// <summary>
        /// SnapShot from device archive period
        /// </summary>
        uint DeviceArchiveSnapShotInterval { get; set; }

        /// <summary>
        /// Gets record folder by channel id
        /// </summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        IRecordFolder GetRecordFolder(long channelId);

        /// <summary>
        /// Gets channel ids for specified record folder
        /// </summary>
        /// <param name="recordFolder"></param>
        /// <returns></returns>
        IEnumerable<long> GetChannelsIds(IRecordFolder recordFolder);

        /// <summary>
        /// Occurs when record folder with channel is changed.
        /// </summary>
        event EventHandler<RecordFolderEventArgs> RecordFolderToChannelLinkChanged;

        /// <summary>
        /// Occurs when a record folder is added to or removed from RecordFolders.
        /// </summary>
        event EventHandler<RecordFolderCollectionChangedEventArgs> RecordFolderCollectionChanged;

        /// <summary>
        /// Removes record folder from record folder collection by the specified record folder.
        /// </summary>
        /// <param name="recordFolder"></param>
        void RemoveRecordFolder(IRecordFolder recordFolder);

        /// <summary>
        /// Adds record folder into record folder collection.
        /// </summary>
        /// <param name="recordFolder"></param>
        void AddRecordFolder(IRecordFolder recordFolder);
    }
}
