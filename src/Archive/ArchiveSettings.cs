using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// The archive settings: record folders and the folder of each channel, package size, space
    /// limits and the schedule settings. Built and stored by ArchiveSettingsRepository.
    /// </summary>
    public class ArchiveSettings : IArchiveSettings
    {
        private readonly IRepositoryManager _repositoryManager;

        /// <summary>
        /// Channel id to the channel's record folder.
        /// </summary>
        private readonly ConcurrentDictionary<long, IRecordFolder> _channelRecordFolders = new ConcurrentDictionary<long, IRecordFolder>();

        public ArchiveSettings(IRepositoryManager repositoryManager)
        {
            _repositoryManager = repositoryManager;
        }

        public long Id { get; set; }
        public bool IsParallelRecord { get; set; }
        public string RecordFormat { get; set; }
        public string FileNameFormat { get; set; }
        public long PackageSize { get; set; }
        public IScheduleSettings ScheduleSettings { get; set; }
        public long WarnThreshold { get; set; }
        public int WarnThresholdPercent { get; set; }
        public string SnapShotFolder { get; set; }
        public bool IsRecycleRecord { get; set; }
        public int FileStoreDaysLimit { get; set; }
        public bool FileStoreDaysLimitEnabled { get; set; }
        public ObservableCollection<IRecordFolder> RecordFolders { get; set; }
        public IRecordFolder DefaultRecordFolder { get; set; }
        public uint LiveSnapShotSecInterval { get; set; }
        public uint LiveSnapShotCount { get; set; }
        public uint LocalArchiveSnapShotCount { get; set; }
        public uint LocalArchiveSnapShotSecInterval { get; set; }
        public uint DeviceArchiveSnapShotCount { get; set; }
        public uint DeviceArchiveSnapShotInterval { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<RecordFolderEventArgs> RecordFolderToChannelLinkChanged;
        public event EventHandler<RecordFolderCollectionChangedEventArgs> RecordFolderCollectionChanged;

        /// <summary>
        /// The channel's own folder, or the default folder when the channel has none; never null.
        /// </summary>
        public IRecordFolder GetRecordFolder(long channelId)
        {
            IRecordFolder recordFolder;
            return _channelRecordFolders.TryGetValue(channelId, out recordFolder) ? recordFolder : DefaultRecordFolder;
        }

        public IEnumerable<long> GetChannelsIds(IRecordFolder recordFolder)
        {
            return _channelRecordFolders.Where(kvp => kvp.Value == recordFolder).Select(kvp => kvp.Key);
        }

        /// <summary>
        /// Links the folder to the channel, adding it to RecordFolders when it is not listed yet.
        /// </summary>
        public void AddOrUpdateRecordFolder(long channelId, IRecordFolder recordFolder)
        {
            if (!RecordFolders.Contains(recordFolder))
            {
                RecordFolders.Add(recordFolder);
            }

            _channelRecordFolders[channelId] = recordFolder;
        }

        /// <summary>
        /// Unlinks the channel; its folder leaves RecordFolders when no other channel uses it and
        /// it is not the default folder.
        /// </summary>
        public void RemoveRecordFolder(long channelId)
        {
            IRecordFolder recordFolder;
            if (!_channelRecordFolders.TryRemove(channelId, out recordFolder))
            {
                return;
            }

            if (recordFolder != DefaultRecordFolder && !_channelRecordFolders.Values.Contains(recordFolder))
            {
                RecordFolders.Remove(recordFolder);
            }
        }

        /// <summary>
        /// Takes the channel to folder links from the dictionary.
        /// </summary>
        public void CopyRecordFoldersSettingsFrom(Dictionary<long, IRecordFolder> channelRecordFoldersDictionary)
        {
            _channelRecordFolders.Clear();
            foreach (var channelRecordFolder in channelRecordFoldersDictionary)
            {
                _channelRecordFolders[channelRecordFolder.Key] = channelRecordFolder.Value;
            }
        }

        /// <summary>
        /// Stores the channel to folder links.
        /// </summary>
        public void UpdateChannelRecordFolderCorrespondence()
        {
            _repositoryManager.ArchiveSettingsRepository.UpdateChannelRecordFolderCorrespondence(_channelRecordFolders);
        }

        // Nothing in the library calls the members below.

        public IDictionary<RecordEventType, TimeSpan> RecordIntervals
        {
            get { throw new NotSupportedException(); }
        }

        [Obsolete]
        public long MaxSize
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        [Obsolete]
        public string RecordFolder
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public void CopyRecordFoldersSettingsTo(Dictionary<long, IRecordFolder> channelRecordFoldersDictionary)
        {
            throw new NotSupportedException();
        }

        public void RemoveRecordFolder(IRecordFolder recordFolder)
        {
            throw new NotSupportedException();
        }

        public void AddRecordFolder(IRecordFolder recordFolder)
        {
            throw new NotSupportedException();
        }

        public void Load()
        {
            throw new NotSupportedException();
        }

        public void Save()
        {
            throw new NotSupportedException();
        }
    }
}
