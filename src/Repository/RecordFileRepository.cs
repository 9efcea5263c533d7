/*
 * Stores and reads record file entries through an Entity Framework context, converting between the
 * database row type record_file and Archive.RecordFile. A static AutoMapper configuration, built
 * once per process, maps both directions and also drives query projection in the read methods.
 * Every member creates and disposes its own context, so no tracked entities survive between calls.
 * Create, Update and Delete serialize on a per-instance lock, while the read methods take no lock.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

#endregion

namespace JALTEVIK.BusinessLogic.Repository
{
    public class RecordFileRepository : IRecordFileRepository
    {
        /// <summary>
        /// The lock is an instance field, so only writes made through the same repository instance
        /// are serialized; two instances can write at the same time.
        /// </summary>
        private readonly object _lock = new object();

        private static readonly MapperConfiguration Configuration;
        private static readonly IMapper Mapper;

        static RecordFileRepository()
        {
            // When reading, fps is narrowed to byte and encode_mode is cast to EncodeModes; the
            // reverse map widens both back to Int64.
            Configuration = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<record_file, Archive.RecordFile>()
                      .ForMember(rf => rf.Id, conf => conf.MapFrom(erf => erf.id))
                      .ForMember(rf => rf.FilePath, conf => conf.MapFrom(erf => erf.path))
                      .ForMember(rf => rf.StartRecord, conf => conf.MapFrom(erf => erf.start_record))
                      .ForMember(rf => rf.StopRecord, conf => conf.MapFrom(erf => erf.stop_record))
                      .ForMember(rf => rf.ChannelId, conf => conf.MapFrom(erf => erf.channel_id))
                      .ForMember(rf => rf.Fps, conf => conf.MapFrom(erf => (byte) erf.fps))
                      .ForMember(rf => rf.EncodeMode, conf => conf.MapFrom(erf => (EncodeModes) erf.encode_mode))
                      .ForMember(rf => rf.VendorId, conf => conf.MapFrom(erf => erf.vendor));

                // Unlike the forward map, which fills VendorId, the reverse map takes the vendor
                // column from the Id of the Vendor object.
                cfg.CreateMap<Archive.RecordFile, record_file>()
                      .ForMember(efrf => efrf.id, conf => conf.MapFrom(rf => rf.Id))
                      .ForMember(efrf => efrf.path, conf => conf.MapFrom(rf => rf.FilePath))
                      .ForMember(efrf => efrf.channel_id, conf => conf.MapFrom(rf => rf.ChannelId))
                      .ForMember(efrf => efrf.start_record, conf => conf.MapFrom(rf => rf.StartRecord))
                      .ForMember(efrf => efrf.stop_record, conf => conf.MapFrom(rf => rf.StopRecord))
                      .ForMember(efrf => efrf.encode_mode, conf => conf.MapFrom(rf => Convert.ToInt64(rf.EncodeMode)))
                      .ForMember(efrf => efrf.fps, conf => conf.MapFrom(rf => Convert.ToInt64(rf.Fps)))
                      .ForMember(efrf => efrf.vendor, conf => conf.MapFrom(rf => rf.Vendor.Id));
            });
            Mapper = Configuration.CreateMapper();
        }

        #region IRecordFileRepository Members

        #region Common

        public IQueryable<IRecordFile> Entities
        {
            get
            {
                // ToList loads the whole table before the context is disposed, so any further
                // query on the returned IQueryable runs in memory, not in the database.
                using (var context = new JalteVikEntities())
                    return context.record_file.ProjectTo<Archive.RecordFile>(Configuration).ToList().AsQueryable();
            }
        }

        public void Create(IRecordFile entity)
        {
            lock (_lock) {
                using (var context = new JalteVikEntities()) {
                    // The cast needs the concrete Archive.RecordFile; any other IRecordFile
                    // implementation throws InvalidCastException here.
                    var entityFramwRecordFile = Mapper.Map<Archive.RecordFile, record_file>((Archive.RecordFile) entity);
                    context.record_file.Add(entityFramwRecordFile);
                    context.SaveChanges();

                    // After SaveChanges the key generated by the store is copied back onto the
                    // caller's object, so that object can then be passed to Update or Delete.
                    entity.Id = entityFramwRecordFile.id;
                }
            }
        }

        public void Update(IRecordFile entity)
        {
            lock (_lock) {
                using (var context = new JalteVikEntities()) {
                    var efRecordFile = context.record_file.Find(entity.Id);
                    // If no row has this Id, nothing is written and no error is raised.
                    if (efRecordFile != null) {
                        efRecordFile.start_record = entity.StartRecord;
                        efRecordFile.stop_record = entity.StopRecord;
                        efRecordFile.path = entity.FilePath;
                        efRecordFile.channel_id = entity.ChannelId;
                        efRecordFile.fps = entity.Fps;
                        efRecordFile.encode_mode = (long) entity.EncodeMode;
                        // Vendor must be set on the entity, otherwise this throws
                        // NullReferenceException before anything is saved.
                        efRecordFile.vendor = entity.Vendor.Id;
                        context.SaveChanges();
                    }
                }
            }
        }

        public void Delete(IRecordFile entity)
        {
            lock (_lock) {
                using (var context = new JalteVikEntities()) {
                    var efRecordFile = context.record_file.Find(entity.Id);
                    // Deleting an Id that is not in the table does nothing.
                    if (efRecordFile != null) {
                        context.record_file.Remove(efRecordFile);
                        context.SaveChanges();
                    }
                }
            }
        }

        public IRecordFile FindByName(string name)
        {
            using (var context = new JalteVikEntities()) {
                // This is a substring match on path, not an exact one: for example "cam1" also
                // matches "cam12/a.mp4". Only the first matching row is returned, and no order is
                // given.
                var recordFile = context.record_file.FirstOrDefault(rf => rf.path.Contains(name));

                return recordFile != null ? new Archive.RecordFile(recordFile) : null;
            }
        }

        public IEnumerable<IRecordFile> GetFilesByFolder(string path)
        {
            using (var conext = new JalteVikEntities()) {

                var files = new List<IRecordFile>();
                // The same substring rule applies, so a folder path also matches longer sibling
                // folder names. The loop enumerates the query before the context is disposed.
                var entityFrameworkFiles = conext.record_file.Where(rf => rf.path.Contains(path));
                foreach (var file in entityFrameworkFiles) {
                    files.Add(new Archive.RecordFile(file));
                }
                return files;
            }
        }

        public IEnumerable<IRecordFile> GetEntitiesWithNullStopRecord()
        {
            using (var context = new JalteVikEntities()) {

                var entries = from file in context.record_file
                              where file.stop_record == null
                              select file;

                // The stop_record filter runs in SQL, and the results are loaded into a list
                // before the context closes.
                return entries.ProjectTo<Archive.RecordFile>(Configuration).ToList().AsQueryable();
            }
        }

        public IEnumerable<Archive.RecordFile> GetRecordFiles()
        {
            using (var context = new JalteVikEntities()) {
                // As an iterator, this method opens the context on the first MoveNext and disposes
                // it only when enumeration ends or the enumerator is disposed, so rows stream one
                // at a time.
                foreach (var recordFile in context.record_file)
                    yield return new Archive.RecordFile(recordFile);
            }
        }

        public int GetRecordFilesCount()
        {
            using (var context = new JalteVikEntities())
                return context.record_file.Count();
        }

        #endregion Common

        public IRecordFile GetById(Int64 id)
        {
            using (var context = new JalteVikEntities()) {
                // Find returns null when no row has this key, and the method then returns null
                // too.
                var recordFile = context.record_file.Find(id);

                return recordFile != null ? new Archive.RecordFile(recordFile) : null;
            }
        }

        #endregion IRecordFileRepository Members
    }
}
