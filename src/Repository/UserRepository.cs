/*
 * Stores users and their role memberships through Entity Framework. A static AutoMapper
 * configuration, built once by the static constructor, converts between the user entity and the
 * User model. Each public method opens a new context, finds the row by Id or by name, then either
 * applies its change and saves or maps the row and returns it. Create and Update cast the IUser
 * they receive to User, so any other implementation throws an InvalidCastException. A missing user
 * or role turns the writes into silent no-ops, and the reads return null or false.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.Data;

using NLog;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// Each method opens and disposes its own JalteVikEntities, so no tracked entities or open
    /// connections carry over between calls.
    /// </summary>
    public class UserRepository : IUserRepository<IUser>
    {
        /// <summary>
        /// Shared by all instances. GetUsers passes it to ProjectTo, so the query projection uses
        /// the same member mappings as Mapper.
        /// </summary>
        private static MapperConfiguration Configuration;
        private static IMapper Mapper;

        /// <summary>
        /// Pairs each entity column with its model property explicitly, in both directions, so the
        /// two maps stay symmetric.
        /// </summary>
        static void ConfigureMapping()
        {
            Configuration = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<user, User>()
                    .ForMember(us => us.Id, conf => conf.MapFrom(eus => eus.id))
                    .ForMember(us => us.PasswordHash, conf => conf.MapFrom(eus => eus.password_hash))
                    .ForMember(us => us.CreationDate, conf => conf.MapFrom(eus => eus.creation_date))
                    .ForMember(us => us.Username, conf => conf.MapFrom(eus => eus.username))
                    .ForMember(us => us.Comment, conf => conf.MapFrom(eus => eus.comment));

                cfg.CreateMap<User, user>()
                    .ForMember(eus => eus.id, conf => conf.MapFrom(us => us.Id))
                    .ForMember(eus => eus.password_hash, conf => conf.MapFrom(us => us.PasswordHash))
                    .ForMember(eus => eus.creation_date, conf => conf.MapFrom(us => us.CreationDate))
                    .ForMember(eus => eus.username, conf => conf.MapFrom(us => us.Username))
                    .ForMember(eus => eus.comment, conf => conf.MapFrom(us => us.Comment));
            });
            Mapper = Configuration.CreateMapper();
        }

        public UserRepository()
        {
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        static UserRepository()
        {
            // ConfigureMapping builds the class's mapper. Running it from the static constructor
            // does this once, before any instance method maps.
            ConfigureMapping();
        }

        public void Create(IUser user)
        {
            using (var context = new JalteVikEntities())
            {
                // A new GUID string replaces any Id already on the caller's object. The assignment
                // changes the passed object, so the caller can read the generated Id after the
                // call returns.
                user.Id = System.Guid.NewGuid().ToString();
                var entity = Mapper.Map<User, user>((User) user);
                context.users.Add(entity);
                context.SaveChanges();
            }
        }

        public void Update(IUser user)
        {
            using (var context = new JalteVikEntities())
            {
                // Find looks the row up by primary key. If no row has this Id, nothing is written
                // and no error is raised.
                var entity = context.users.Find(user.Id);
                if (entity != null)
                {
                    // Copies the fields onto the tracked entity instead of attaching a mapped
                    // copy. Id is never overwritten, and SaveChanges updates the existing row.
                    entity.creation_date = user.CreationDate;
                    entity.password_hash = ((User) user).PasswordHash;
                    entity.username = user.Username;
                    entity.comment = user.Comment;
                    context.SaveChanges();
                }
            }
        }

        public void Delete(IUser user)
        {
            using (var context = new JalteVikEntities())
            {
                // Deleting an unknown Id does nothing.
                var entity = context.users.Find(user.Id);
                if (entity != null)
                {
                    context.users.Remove(entity);
                    context.SaveChanges();
                }
            }
        }

        public IUser FindById(string id)
        {
            using (var context = new JalteVikEntities())
            {
                var us = context.users.Find(id);
                // Returns null instead of throwing when no row matches the key.
                return us != null ? Mapper.Map<user, User>(us) : null;
            }
        }

        public IUser FindByName(string username)
        {
            using (var context = new JalteVikEntities())
            {
                // FirstOrDefault takes the first match. If several rows share a username, the
                // database's ordering decides which one is returned.
                var us = context.users.FirstOrDefault(u => u.username == username);
                return us != null ? Mapper.Map<user, User>(us) : null;
            }
        }

        public IEnumerable<IUser> GetUsers()
        {
            using (var context = new JalteVikEntities())
            {
                // ToList runs the query while the context is still open. ProjectTo selects only
                // the mapped columns rather than loading full entities.
                return context.users.ProjectTo<User>(Configuration).ToList();
            }
        }

        public string GetPasswordHash(IUser user)
        {
            using (var context = new JalteVikEntities())
            {
                var entity = context.users.Find(user.Id);
                // Maps the whole row only to read one field. Returns null when the user does not
                // exist.
                return entity != null ? Mapper.Map<user, User>(entity).PasswordHash : null;
            }
        }

        public void SetPasswordHash(IUser user, string passwordHash)
        {
            using (var context = new JalteVikEntities())
            {
                var entity = context.users.Find(user.Id);
                if (entity != null)
                {
                    entity.password_hash = passwordHash;
                    context.SaveChanges();
                }
            }
        }

        public IEnumerable<string> GetRoles(IUser user)
        {
            using (var context = new JalteVikEntities())
            {
                var entity = context.users.Find(user.Id);
                return entity != null ? entity.roles.Select(r => r.name) : null;
            }
        }

        public void AddToRole(IUser user, string role)
        {
            using (var context = new JalteVikEntities())
            {
                var entity = context.users.Find(user.Id);
                // Roles are matched by exact name. An unknown role name or an unknown user makes
                // the method do nothing.
                var roleEntity = context.roles.FirstOrDefault(r => r.name == role);
                if (entity != null && roleEntity != null)
                {
                    entity.roles.Add(roleEntity);
                    context.SaveChanges();
                }
            }
        }

        public void RemoveFromRole(IUser user, string role)
        {
            using (var context = new JalteVikEntities())
            {
                var entity = context.users.Find(user.Id);
                var roleEntity = context.roles.FirstOrDefault(r => r.name == role);
                if (entity != null && roleEntity != null)
                {
                    // Removing a role the user does not hold leaves the collection unchanged.
                    entity.roles.Remove(roleEntity);
                    context.SaveChanges();
                }
            }
        }

        public bool IsInRole(IUser user, string role)
        {
            using (var context = new JalteVikEntities())
            {
                var entity = context.users.Find(user.Id);
                var roleEntity = context.roles.FirstOrDefault(r => r.name == role);
                // Returns false when either the user or the role is missing, so an unknown role
                // name counts as not held.
                return entity != null && roleEntity != null ? entity.roles.Contains(roleEntity) : false;
            }
        }

        /// <summary>
        /// Set only by Dispose. The repository keeps no context between calls, so this flag is its
        /// only disposal state.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern. 
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // A repeated call, or a call with disposing false, returns at once without changing
            // anything.
            if (!disposing || _disposed)
                return;

            _disposed = true;
        }
    }
}
