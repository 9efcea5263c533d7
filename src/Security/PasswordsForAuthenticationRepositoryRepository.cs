/*
 * Converts rows of the passwords_for_authentication table to and from PasswordsRecord objects and
 * runs create, read, update and delete on them. A static constructor builds one two-way mapping,
 * shared by every instance. Each method opens its own JalteVikEntities context and disposes it
 * before returning, so no tracked data entity outlives a call. Reads hand back newly mapped
 * records, not the data entities.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Security
{
    public class PasswordsForAuthenticationRepositoryRepository : IPasswordsForAuthenticationRepository
    {
        /// <summary>
        /// Kept alongside Mapper because ProjectTo in GetEntities takes the configuration itself.
        /// </summary>
        private static readonly MapperConfiguration Configuration;
        private static readonly IMapper Mapper;

        static PasswordsForAuthenticationRepositoryRepository()
        {
            Configuration = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<passwords_for_authentication, PasswordsRecord>()
                    .ForMember(us => us.Id, conf => conf.MapFrom(eus => eus.id))
                    .ForMember(us => us.Login, conf => conf.MapFrom(eus => eus.login))
                    .ForMember(us => us.Password, conf => conf.MapFrom(eus => eus.password));
                cfg.CreateMap<PasswordsRecord, passwords_for_authentication>()
                    .ForMember(eus => eus.id, conf => conf.MapFrom(us => us.Id))
                    .ForMember(eus => eus.login, conf => conf.MapFrom(us => us.Login))
                    .ForMember(eus => eus.password, conf => conf.MapFrom(us => us.Password));
            });
            Mapper = Configuration.CreateMapper();
        }

        public void Create(Interfaces.IPasswordsRecord entity)
        {
            using (var context = new JalteVikEntities())
            {
                // The entity must be a concrete PasswordsRecord; any other IPasswordsRecord
                // implementation makes this cast throw.
                var dataEntity = Mapper.Map<PasswordsRecord, passwords_for_authentication>((PasswordsRecord)entity);
                context.passwords_for_authentication.Add(dataEntity);
                context.SaveChanges();
            }
        }

        public void Update(Interfaces.IPasswordsRecord entity)
        {
            using (var context = new JalteVikEntities())
            {
                // Find looks the row up by primary key; an unknown Id makes the whole call a
                // silent no-op.
                var dataEntity = context.passwords_for_authentication.Find(entity.Id);
                if (dataEntity != null)
                {
                    // A null login or password is stored as an empty string; the Id is never
                    // changed.
                    dataEntity.login = entity.Login == null ? string.Empty : entity.Login;
                    dataEntity.password = entity.Password == null ? string.Empty : entity.Password;

                    context.SaveChanges();
                }
            }
        }

        public void Delete(Interfaces.IPasswordsRecord entity)
        {
            using (var context = new JalteVikEntities())
            {
                // As in Update, a missing row means nothing is removed and no error is raised.
                var dataEntity = context.passwords_for_authentication.Find(entity.Id);
                if (dataEntity != null)
                {
                    context.passwords_for_authentication.Remove(dataEntity);
                    context.SaveChanges();
                }
            }
        }

        public Interfaces.IPasswordsRecord GetById(long id)
        {
            Interfaces.IPasswordsRecord result = null;
            using (var context = new JalteVikEntities())
            {
                var dataEntity = context.passwords_for_authentication.Find(id);
                // Returns null when no row has this id.
                result = dataEntity == null ? null : Mapper.Map<passwords_for_authentication, PasswordsRecord>(dataEntity);
            }
            return result;
        }

        public IEnumerable<Interfaces.IPasswordsRecord> GetEntities()
        {
            using (var context = new JalteVikEntities())
            {
                // ProjectTo turns the mapping into the query's select, and ToList runs it before
                // the context is disposed; returning the lazy query instead would fail when
                // enumerated.
                return context.passwords_for_authentication.ProjectTo<PasswordsRecord>(Configuration).ToList();
            }
        }
    }
}
