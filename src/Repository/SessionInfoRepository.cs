/*
 * Maps session records between the database entity session_info and the SessionInfo business
 * object, and offers list, create, update, delete and lookup by id. A static constructor builds
 * one two-way mapping configuration that every instance shares. Each method opens its own
 * JalteVikEntities context and disposes it before returning, so no tracked entity outlives a call.
 */
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemMaintenance;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.Data;
using AutoMapper;
using AutoMapper.QueryableExtensions;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class SessionInfoRepository : IRepository<ISessionInfo>
    {
        private static readonly MapperConfiguration Configuration;
        private static readonly IMapper Mapper;

        static SessionInfoRepository()
        {
            // Runs once per process; both directions map the same four fields by explicit name.
            Configuration = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<session_info, SessionInfo>()
                    .ForMember(si => si.Id, conf => conf.MapFrom(efsi => efsi.id))
                    .ForMember(si => si.StartTime, conf => conf.MapFrom(efsi => efsi.start_time))
                    .ForMember(si => si.StopTime, conf => conf.MapFrom(efsi => efsi.stop_time))
                    .ForMember(si => si.LastLogTime, conf => conf.MapFrom(efsi => efsi.last_log_time));
                cfg.CreateMap<SessionInfo, session_info>()
                    .ForMember(efsi => efsi.id, conf => conf.MapFrom(si => si.Id))
                    .ForMember(efsi => efsi.start_time, conf => conf.MapFrom(si => si.StartTime))
                    .ForMember(efsi => efsi.stop_time, conf => conf.MapFrom(si => si.StopTime))
                    .ForMember(efsi => efsi.last_log_time, conf => conf.MapFrom(si => si.LastLogTime));
            });
            Mapper = Configuration.CreateMapper();
        }

        public IQueryable<ISessionInfo> Entities
        {
            get
            {
                using (JalteVikEntities db = new JalteVikEntities())
                {
                    // ToList runs the query while the context is still open, so the returned
                    // IQueryable filters in memory and never queries the database again.
                    return db.session_info.ProjectTo<SessionInfo>(Configuration).ToList().AsQueryable();
                }
            }
        }

        public void Create(ISessionInfo entity)
        {
            using (JalteVikEntities db = new JalteVikEntities())
            {
                // The cast throws InvalidCastException if the caller passes another ISessionInfo
                // implementation.
                var efsessionInfo = Mapper.Map<SessionInfo, session_info>(((SessionInfo)entity));
                db.session_info.Add(efsessionInfo); 
                db.SaveChanges();
                // Copies the id the entity holds after SaveChanges back onto the caller's object.
                entity.Id = efsessionInfo.id;
            }
        }

        public void Update(ISessionInfo entity)
        {
            using (JalteVikEntities db = new JalteVikEntities())
            {
                // If no row has this id, the method returns without saving or reporting anything.
                var efsessionInfo = db.session_info.Find(entity.Id);
                if (efsessionInfo != null)
                {
                    // Only these three fields are written; the id is never changed.
                    efsessionInfo.start_time = entity.StartTime;
                    efsessionInfo.stop_time = entity.StopTime;
                    efsessionInfo.last_log_time = entity.LastLogTime;

                    db.SaveChanges();
                }
            }
        }

        public void Delete(ISessionInfo entity)
        {
            using (JalteVikEntities db = new JalteVikEntities())
            {
                var efsessionInfo = db.session_info.Find(entity.Id);
                if (efsessionInfo != null)
                {
                    db.session_info.Remove(efsessionInfo);
                }
                // Runs even when no row was found, in which case nothing is saved.
                db.SaveChanges();
            }
        }

        public ISessionInfo GetById(long id)
        {
            using (JalteVikEntities db = new JalteVikEntities())
            {
                var efsessionInfo = db.session_info.Find(id);
                // Returns null rather than throwing when the id is unknown.
                return efsessionInfo != null ? Mapper.Map<session_info, SessionInfo>(efsessionInfo) : null;
            }
        }
    }
}
