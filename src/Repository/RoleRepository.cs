/*
 * Stores and reads roles through a JalteVikEntities context, converting between the entity type
 * `role` and the `Role` type with one mapper built in the static constructor. Each method opens
 * its own context in a using block and disposes it before returning, so no context or tracked
 * entity is shared between calls. Create assigns a new GUID id before saving, while Update and
 * Delete look the row up by id and do nothing when it is absent.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using NLog;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    internal class RoleRepository : IRoleRepository<IRole>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly MapperConfiguration Configuration;
        private static readonly IMapper Mapper;

        /// <summary>
        /// Builds maps in both directions once per type; GetRoles passes Configuration to
        /// ProjectTo, so the same maps also drive query projection.
        /// </summary>
        static RoleRepository()
        {
            Configuration = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<role, Role>()
                    .ForMember(rl => rl.Id, conf => conf.MapFrom(efrl => efrl.id))
                    .ForMember(rl => rl.Name, conf => conf.MapFrom(efrl => efrl.name));
                cfg.CreateMap<Role, role>()             
                    .ForMember(efrl => efrl.id, conf => conf.MapFrom(rl => rl.Id))
                    .ForMember(efrl => efrl.name, conf => conf.MapFrom(rl => rl.Name));
            });
            Mapper = Configuration.CreateMapper();
        }

        public void Create(IRole role)
        {
            using (var context = new JalteVikEntities())
            {
                // Any Id the caller set is overwritten, and the new id stays on the passed object
                // for the caller to read.
                role.Id = System.Guid.NewGuid().ToString();
                // The cast throws InvalidCastException if the IRole is some other implementation.
                var efrl = Mapper.Map<Role, role>((Role)role);
                context.roles.Add(efrl);
                context.SaveChanges();
            }
        }

        public void Update(IRole role)
        {
            using (var context = new JalteVikEntities())
            {
                var efrl = context.roles.Find(role.Id);

                if (efrl != null)
                {
                    // Only Name is copied onto the tracked row.
                    efrl.name = role.Name;
                    context.SaveChanges();
                }
            }
        }

        public void Delete(IRole role)
        {
            using (var context = new JalteVikEntities())
            {
                var efrl = context.roles.Find(role.Id);

                if (efrl != null)
                {
                    context.roles.Remove(efrl);
                    context.SaveChanges();
                }
            }
        }

        public IRole FindById(string id)
        {
            using (var context = new JalteVikEntities())
            {
                var efRole = context.roles.Find(id);
                return efRole != null ? Mapper.Map<role, Role>(efRole) : null;
            }
        }


        public IRole FindByName(string role)
        {
            using (var ctx = new JalteVikEntities())
            {
                // If several rows share the name, the first one returned by the query is used.
                var efRole = ctx.roles.FirstOrDefault(r => r.name == role);
                return efRole != null ? Mapper.Map<role, Role>(efRole) : null;
            }
        }


        public IEnumerable<IRole> GetRoles()
        {
            using (var ctx = new JalteVikEntities())
            {
                // ToList runs the query while the context is still open, so enumerating the result
                // later needs no database.
                return ctx.roles.ProjectTo<Role>(Configuration).ToList().AsQueryable();
            }
        }

        public bool RoleExists(string roleName)
        {
            using (var ctx = new JalteVikEntities())
            {
                var role = ctx.roles.FirstOrDefault(r => r.name == roleName);

                if (role == null)
                    return false;
                else
                    return true;
            }
        }

        private bool _disposed;
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets _disposed, since every method already disposes its own context.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || _disposed)
                return;

            _disposed = true;
        }
    }
}
