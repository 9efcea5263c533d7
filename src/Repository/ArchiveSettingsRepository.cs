/*
 * Loads and saves archive settings, moving them between the entity framework tables and
 * IArchiveSettings objects. Each read of Entities opens a new context and builds one
 * ArchiveSettings per archive_settings row. Missing snapshot values get defaults, and each object
 * gets the record folders, the default folder and a channel-to-folder map; the result is an
 * in-memory queryable. Create and Update write the scalar columns and pass schedule settings to a
 * ScheduleSettingsRepository, and Update then syncs record folders through the repository manager.
 * Every database access opens its own short-lived context, so only the static mapper configuration
 * is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;
using Microsoft.EntityFrameworkCore;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// ArchiveSettings entity framework repository.
    /// </summary>
    public class ArchiveSettingsRepository : IArchiveSettingsRepository, IRepository<IArchiveSettings>
    {
        /// <summary>
        /// Shared with every ArchiveSettings built while loading, and used to reach the schedule
        /// settings and record folder repositories.
        /// </summary>
        private readonly IRepositoryManager _repositoryManager;


        /// <summary>
        /// Creates ArchiveSettings entity framework repository.
        /// </summary>
        /// <param name="repositoryManager">Reference to the repository manager.</param>
        public ArchiveSettingsRepository(IRepositoryManager repositoryManager)
        {
            _repositoryManager = repositoryManager;
        }


        /// <summary>
        /// Static, so the static constructor builds it once and every instance and every ProjectTo
        /// call reuses the same maps.
        /// </summary>
        private static readonly MapperConfiguration Configuration;
        private static readonly IMapper Mapper;

        /// <summary>
        /// Registers the AutoMapper maps once, before the repository is first used. The
        /// ProjectTo&lt;RecordFolder&gt;() call when loading relies on the record_folder to
        /// RecordFolder map.
        /// </summary>
        static ArchiveSettingsRepository()
        {
            Configuration = new MapperConfiguration(cfg =>
            {
                // ProjectTo uses this map to select only id, path and max_size into each
                // RecordFolder as part of the query.
                cfg.CreateMap<record_folder, RecordFolder>()
                      .ForMember(rf => rf.Id, conf => conf.MapFrom(efrf => efrf.id))
                      .ForMember(rf => rf.Path, conf => conf.MapFrom(efrl => efrl.path))
                      .ForMember(rf => rf.MaxSize, conf => conf.MapFrom(efrl => efrl.max_size));

                cfg.CreateMap<RecordFolder, record_folder>()
                      .ForMember(efrf => efrf.id, conf => conf.MapFrom(rf => rf.Id))
                      .ForMember(efrf => efrf.path, conf => conf.MapFrom(rl => rl.Path))
                      .ForMember(efrf => efrf.max_size, conf => conf.MapFrom(rl => rl.MaxSize));
            });
            Mapper = Configuration.CreateMapper();
        }


        /// <summary>
        /// Gets all entities.
        /// </summary>
        public IQueryable<IArchiveSettings> Entities
        {
            get
            {
                // The context is disposed when the getter returns, so the query is fully run and
                // copied into a list first.
                using (var db = new JalteVikEntities())
                {
                    var archiveSettingsCollection = new List<IArchiveSettings>();
                    var scheduleSettingsRepository = _repositoryManager.ScheduleSettingsRepository;

                    // No row gives an empty list, and the getter returns an empty queryable.
                    foreach (archive_settings efArchiveSettings in db.archive_settings)
                    {
                        var archiveSettings = new ArchiveSettings(_repositoryManager);

                        archiveSettings.Id = efArchiveSettings.id;

                        archiveSettings.SnapShotFolder = efArchiveSettings.snap_shot_folder;

                        // Zero, negative or null counts fall back to 3. For example, a stored
                        // live_snap_cnt of 0 loads as 3, and a stored 5 loads as 5. The snapshot
                        // intervals below fall back to 1 the same way.
                        archiveSettings.LiveSnapShotCount = (uint) (efArchiveSettings.live_snap_cnt < 1 || efArchiveSettings.live_snap_cnt == null ? 3 : efArchiveSettings.live_snap_cnt);

                        archiveSettings.LiveSnapShotSecInterval = (uint) (efArchiveSettings.live_snap_itvl < 1 || efArchiveSettings.live_snap_itvl == null ? 1 : efArchiveSettings.live_snap_itvl);

                        archiveSettings.LocalArchiveSnapShotCount = (uint) (efArchiveSettings.arch_snap_cnt < 1 || efArchiveSettings.arch_snap_cnt == null ? 3 : efArchiveSettings.arch_snap_cnt);

                        archiveSettings.LocalArchiveSnapShotSecInterval = (uint) (efArchiveSettings.arch_snap_itvl < 1 || efArchiveSettings.arch_snap_itvl == null ? 1 : efArchiveSettings.arch_snap_itvl);

                        archiveSettings.DeviceArchiveSnapShotCount = (uint) (efArchiveSettings.dev_snap_cnt < 1 || efArchiveSettings.dev_snap_cnt == null ? 3 : efArchiveSettings.dev_snap_cnt);

                        archiveSettings.DeviceArchiveSnapShotInterval = (uint)(efArchiveSettings.dev_snap_itvl < 1 || efArchiveSettings.dev_snap_itvl == null ? 1 : efArchiveSettings.dev_snap_itvl);

                        archiveSettings.IsParallelRecord = efArchiveSettings.is_parallel_record;

                        archiveSettings.RecordFormat = efArchiveSettings.record_format;

                        archiveSettings.FileNameFormat = efArchiveSettings.file_name_format;

                        archiveSettings.PackageSize = efArchiveSettings.package_size;

                        archiveSettings.WarnThreshold = efArchiveSettings.warn_threshold;

                        archiveSettings.WarnThresholdPercent = (int) efArchiveSettings.warn_threshold_percent;

                        archiveSettings.IsRecycleRecord = efArchiveSettings.is_recycle_record;

                        archiveSettings.FileStoreDaysLimit = (int) efArchiveSettings.file_store_days_limit;

                        archiveSettings.FileStoreDaysLimitEnabled = efArchiveSettings.file_store_days_limit_enabled;

                        // Each row takes the first schedule settings entity. It gets null if that
                        // repository yields none.
                        archiveSettings.ScheduleSettings = scheduleSettingsRepository.Entities.FirstOrDefault();

                        // Every record_folder row is loaded for each settings row, not only
                        // folders tied to it.
                        archiveSettings.RecordFolders = new ObservableCollection<IRecordFolder>(db.record_folder.ProjectTo<RecordFolder>(Configuration).ToList());

                        // First throws InvalidOperationException if no loaded folder has the
                        // stored default id, so that folder row must exist.
                        archiveSettings.DefaultRecordFolder =
                            archiveSettings.RecordFolders.First(rf => rf.Id == efArchiveSettings.default_record_folder_id);

                        // Channels without their own folder are mapped to the default folder
                        // resolved just above, so that folder must be set first.
                        archiveSettings.CopyRecordFoldersSettingsFrom(GetChannelRecordFolderDicFromEf(db, archiveSettings.RecordFolders,
                                                                                                      archiveSettings.DefaultRecordFolder));

                        archiveSettingsCollection.Add(archiveSettings);
                    }

                    // AsQueryable wraps the finished list, so later LINQ over Entities runs in
                    // memory and does not hit the database again. Reading Entities again runs the
                    // whole load afresh.
                    return archiveSettingsCollection.AsQueryable();
                }
            }
        }


        /// <summary>
        /// Builds the map from channel id to folder. Its values are taken from the passed
        /// collection, not newly created, so they refer to the same objects as
        /// archiveSettings.RecordFolders.
        /// </summary>
        private Dictionary<long, IRecordFolder> GetChannelRecordFolderDicFromEf(JalteVikEntities db,
                                                                                ObservableCollection<IRecordFolder> recordFoldersCollection,
                                                                                IRecordFolder defaultRecordFolder)
        {
            var channelRecordFolderDict = new Dictionary<long, IRecordFolder>();

            // Only channels whose device has is_removed equal to 0 are included. Channels on
            // removed devices get no entry.
            foreach (channel channel in db.channels.Where(c => c.device.is_removed == 0))
            {
                if (channel.record_folder != null)
                {
                    // First throws if a channel points at a folder missing from the collection.
                    // Add throws if a channel id comes twice.
                    channelRecordFolderDict.Add(channel.id, recordFoldersCollection.First(rf => rf.Id == channel.record_folder.id));
                }
                else
                {
                    channelRecordFolderDict.Add(channel.id, defaultRecordFolder);
                }
            }

            return channelRecordFolderDict;
        }


        /// <summary>
        /// Creates new record in the underlying storage.
        /// </summary>
        /// <param name="entity">Entity that should be created.</param>
        public void Create(IArchiveSettings entity)
        {
            var scheduleSettingsRepository = new ScheduleSettingsRepository(_repositoryManager);
            // New rows get the same snapshot defaults that loading falls back to, 3 for counts and
            // 1 for intervals. The entity's own snapshot counts and intervals are not written here.
            var efArchiveSettings = new archive_settings
                                    {
                                        is_parallel_record = entity.IsParallelRecord,
                                        package_size = entity.PackageSize,
                                        record_format = entity.RecordFormat,
                                        default_record_folder_id = entity.DefaultRecordFolder.Id,
                                        snap_shot_folder = entity.SnapShotFolder,
                                        warn_threshold = entity.WarnThreshold,
                                        warn_threshold_percent = entity.WarnThresholdPercent,
                                        is_recycle_record = entity.IsRecycleRecord,
                                        file_store_days_limit = entity.FileStoreDaysLimit,
                                        file_store_days_limit_enabled = entity.FileStoreDaysLimitEnabled,
                                        live_snap_cnt = 3,
                                        live_snap_itvl = 1,
                                        arch_snap_cnt = 3,
                                        arch_snap_itvl = 1,
                                        dev_snap_cnt = 3,
                                        dev_snap_itvl = 1
                                    };

            using (var db = new JalteVikEntities())
            {
                db.archive_settings.Add(efArchiveSettings);
                // The schedule settings are created through their own repository before this
                // context saves the new row.
                scheduleSettingsRepository.Create(entity.ScheduleSettings);

                db.SaveChanges();
            }

            // Entity framework fills the generated key into efArchiveSettings on SaveChanges, so
            // the id is read only after the using block.
            entity.Id = efArchiveSettings.id;
        }


        /// <summary>
        /// Updates a record in the underlying storage.
        /// </summary>
        /// <param name="entity">Entity that should be updated.</param>
        public void Update(IArchiveSettings entity)
        {
            using (var db = new JalteVikEntities())
            {
                var scheduleSettingsRepository = new ScheduleSettingsRepository(_repositoryManager);
                // Find returns null for an unknown id, and the next assignment would then throw
                // NullReferenceException.
                var efArchiveSettings = db.archive_settings.Find(entity.Id);

                efArchiveSettings.default_record_folder_id = entity.DefaultRecordFolder.Id;
                efArchiveSettings.package_size = entity.PackageSize;
                efArchiveSettings.is_parallel_record = entity.IsParallelRecord;
                efArchiveSettings.record_format = entity.RecordFormat;
                efArchiveSettings.file_store_days_limit = entity.FileStoreDaysLimit;
                efArchiveSettings.file_store_days_limit_enabled = entity.FileStoreDaysLimitEnabled;
                efArchiveSettings.is_recycle_record = entity.IsRecycleRecord;
                efArchiveSettings.package_size = entity.PackageSize;
                efArchiveSettings.warn_threshold = entity.WarnThreshold;
                efArchiveSettings.warn_threshold_percent = entity.WarnThresholdPercent;

                efArchiveSettings.snap_shot_folder = entity.SnapShotFolder;
                // Casting a uint above int.MaxValue wraps to a negative value in an unchecked
                // context. Loading then turns any value below 1 back into the default, 3 for
                // counts and 1 for intervals.
                efArchiveSettings.live_snap_cnt = (int?) entity.LiveSnapShotCount;
                efArchiveSettings.live_snap_itvl = (int?)entity.LiveSnapShotSecInterval;
                efArchiveSettings.arch_snap_cnt = (int?)entity.LocalArchiveSnapShotCount;
                efArchiveSettings.arch_snap_itvl = (int?)entity.LocalArchiveSnapShotSecInterval;
                efArchiveSettings.dev_snap_cnt = (int?)entity.DeviceArchiveSnapShotCount;
                efArchiveSettings.dev_snap_itvl = (int?)entity.DeviceArchiveSnapShotInterval;

                scheduleSettingsRepository.Update(entity.ScheduleSettings);

                db.SaveChanges();
            }

            // Folder changes run after the settings row is saved and use separate contexts, so
            // they are not in the same save as the settings.
            UpdateEfRecordFolders(entity);
        }


        /// <summary>
        /// Makes the stored folder set match the entity. Folders with Id 0 are created, the rest
        /// are updated, and any stored folder not in the list is deleted.
        /// </summary>
        private void UpdateEfRecordFolders(IArchiveSettings archiveSettings)
        {
            var existFoldersIds = new List<long>();

            foreach (var recordFolder in archiveSettings.RecordFolders)
            {
                if (recordFolder.Id == 0)
                {
                    _repositoryManager.RecordFolderRepository.Create(recordFolder);
                }
                else
                {
                    _repositoryManager.RecordFolderRepository.Update(recordFolder);
                }

                // The id is read after Create. A new folder is kept only if Create left its
                // assigned id on the object; otherwise its row is not in the list and is removed
                // below.
                existFoldersIds.Add(recordFolder.Id);
            }

            using (var db = new JalteVikEntities())
            {
                IQueryable<record_folder> foldersToRemove;

                // The id list goes into the query as an IN filter. An empty RecordFolders list
                // removes every record_folder row.
                foldersToRemove = db.record_folder.Where(rf => !existFoldersIds.Contains(rf.id));
                db.record_folder.RemoveRange(foldersToRemove);
                // Runs after the removals are queued but before this context saves them.
                archiveSettings.UpdateChannelRecordFolderCorrespondence();

                db.SaveChanges();
            }
        }


        /// <summary>
        /// Deletes a record from the underlying storage.
        /// </summary>
        /// <param name="entity">Entity that should be deleted.</param>
        public void Delete(IArchiveSettings entity)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Gets entity by its primary key.
        /// </summary>
        /// <param name="id">Entity primary key.</param>
        /// <returns>Required entity of null.</returns>
        public IArchiveSettings GetById(long id)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Updates channel to record folder associations concerning the passed dictionaries.
        /// </summary>
        /// <param name="channelRecordFoldersDict">Channel to record folder associations dictionary.
        /// KEY -> Channel ID, VALUE -> Record Folder.</param>
        public void UpdateChannelRecordFolderCorrespondence(IDictionary<long, IRecordFolder> channelRecordFoldersDict)
        {
            // One context and one SaveChanges cover all pairs, so the changes are saved together.
            // An empty dictionary saves nothing.
            using (var db = new JalteVikEntities())
            {
                foreach (var correspondence in channelRecordFoldersDict)
                {
                    var channelId = correspondence.Key;
                    var recordFolder = correspondence.Value;

                    var efChannel = db.channels.Find(channelId);
                    var efRecordFolder = db.record_folder.Find(recordFolder.Id);

                    // A pair whose channel or folder is not found is skipped without error. The
                    // remaining pairs are still applied.
                    if (efChannel != null && efRecordFolder != null)
                    {
                        // The channel's folder navigation is set to the tracked folder, and
                        // SaveChanges writes it to the channel row.
                        efChannel.record_folder = efRecordFolder;
                    }
                }

                db.SaveChanges();
            }
        }

        public void UpdateDefaultRecordFolder(long folderId)
        {
            using (var db = new JalteVikEntities())
            {
                // Only the first archive_settings row is changed. First throws
                // InvalidOperationException if the table is empty.
                db.archive_settings.First().default_record_folder_id = folderId;
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes channel to record folder associations concerning the passed channel id.
        /// </summary>
        /// <param name="channelId">Channel ID that should be deleted.</param>
        public void DeleteChannelRecordFolderCorrespondence(long channelId)
        {
            // Every correspondence row for the channel is removed. A channel with no rows deletes
            // nothing and raises no error.
            using (var db = new JalteVikEntities())
            {
                // ExecuteSqlRaw sends {0} as a SQL parameter and runs the statement at once,
                // so no SaveChanges is needed.
                db.Database.ExecuteSqlRaw("DELETE FROM channel_record_folder_correspondence WHERE channel_id = {0}", channelId);
            }
        }
    }
}
