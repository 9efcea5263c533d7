/*
 * Converts window layout records between entity-framework table rows and business WindowProperties
 * objects, and reads, inserts and clears them. One static AutoMapper configuration serves both
 * directions: projection when reading and Map when writing. Each public method opens its own
 * short-lived context, so no tracked state carries over between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.BusinessLogic.SystemMaintenance;
using JALTEVIK.BusinessLogic.SystemMaintenance.Enums;
using JALTEVIK.Data;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using AutoMapper.QueryableExtensions;

using EFWindowProperties = JALTEVIK.Data.window_properties;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class WindowPropertiesRepository : IWindowPropertiesRepository
    {
        /// <summary>
        /// Shared by all instances. ProjectTo needs the configuration itself, while Map calls go
        /// through the mapper created from it.
        /// </summary>
        private static readonly MapperConfiguration Configuration;
        private static readonly IMapper Mapper;

        static WindowPropertiesRepository()
        {
            // EntityFramework --> BusinessLogic
            Configuration = new MapperConfiguration(cfg =>
            {
                // Enum members are stored as their numeric values and cast back on read; for
                // example WindowState.Maximized is written as 2 and read back as Maximized.
                cfg.CreateMap<EFWindowProperties, WindowProperties>()
                    .ForMember(wp => wp.Id, conf => conf.MapFrom(efwp => efwp.id))
                    .ForMember(wp => wp.Left, conf => conf.MapFrom(efwp => efwp.left))
                    .ForMember(wp => wp.Top, conf => conf.MapFrom(efwp => efwp.top))
                    .ForMember(wp => wp.Height, conf => conf.MapFrom(efwp => efwp.height))
                    .ForMember(wp => wp.Width, conf => conf.MapFrom(efwp => efwp.width))
                    .ForMember(wp => wp.WindowType, conf => conf.MapFrom(efwp => (WindowType)efwp.window_type_id))
                    .ForMember(wp => wp.SurveillanceGridId, conf => conf.MapFrom(efwp => efwp.surv_grid_id))
                    .ForMember(wp => wp.WindowState, conf => conf.MapFrom(efwp => (System.Windows.WindowState)efwp.window_state));

                // BusinessLogic --> EntityFramework
                cfg.CreateMap<WindowProperties, EFWindowProperties>()
                    .ForMember(efwp => efwp.id, conf => conf.MapFrom(wp => wp.Id))
                    .ForMember(efwp => efwp.left, conf => conf.MapFrom(wp => wp.Left))
                    .ForMember(efwp => efwp.top, conf => conf.MapFrom(wp => wp.Top))
                    .ForMember(efwp => efwp.height, conf => conf.MapFrom(wp => wp.Height))
                    .ForMember(efwp => efwp.width, conf => conf.MapFrom(wp => wp.Width))
                    .ForMember(efwp => efwp.window_type_id, conf => conf.MapFrom(wp => (long)wp.WindowType))
                    .ForMember(efwp => efwp.surv_grid_id, conf => conf.MapFrom(wp => wp.SurveillanceGridId))
                    .ForMember(efwp => efwp.window_state, conf => conf.MapFrom(wp => (long)wp.WindowState));
            });
            Mapper = Configuration.CreateMapper();
        }

        /// <summary>
        /// Every call gets a fresh context, which the caller disposes with using.
        /// </summary>
        private JalteVikEntities CreateContext()
        {
            return new JalteVikEntities();
        }

        #region EF Integration

        public IQueryable<IWindowProperties> Entities
        {
            get
            {
                using (var context = CreateContext())
                {
                    // ToList runs the query before the context is disposed, because a projected
                    // query that is enumerated after the using block ends would fail. The result
                    // is an in-memory queryable, so any further filtering runs in memory.
                    return context.window_properties.ProjectTo<WindowProperties>(Configuration).ToList().AsQueryable();
                }
            }
        }

        public void Create(IWindowProperties entity)
        {
            using (var context = CreateContext())
            {
                // The cast requires the concrete WindowProperties type, so any other
                // IWindowProperties implementation throws InvalidCastException.
                var entityFw = Mapper.Map<WindowProperties, EFWindowProperties>((WindowProperties)entity);

                context.window_properties.Add(entityFw);
                context.SaveChanges();

                // Copies the key held by the saved row back onto the caller's object, so it
                // carries the database id after the insert.
                entity.Id = entityFw.id;
            }
        }

        public void Update(IWindowProperties entity)
        {
            throw new NotImplementedException();
        }

        public void Delete(IWindowProperties entity)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Repository Methods

        public IWindowProperties GetById(long id)
        {
            throw new NotImplementedException();
        }

        public void DeleteAll()
        {
            using (var context = CreateContext())
            {
                // Runs at once against the database and bypasses change tracking, so no
                // SaveChanges is needed.
                context.Database.ExecuteSqlRaw("DELETE FROM window_properties");
            }
        }

        public void SaveFromSource(IEnumerable<IWindowProperties> windowsProperties)
        {
            using (var context = CreateContext())
            {
                foreach (var windowProperties in windowsProperties)
                {
                    // Uses the same concrete-type cast as Create, but no ids are written back
                    // here.
                    EFWindowProperties windowPropertiesFw = Mapper.Map<WindowProperties, EFWindowProperties>((WindowProperties)windowProperties);
                    
                    context.window_properties.Add(windowPropertiesFw);
                }

                // A single save for the whole batch sends every row in one call, and an empty
                // sequence saves nothing.
                context.SaveChanges();
            }
        }
        #endregion

    }
}
