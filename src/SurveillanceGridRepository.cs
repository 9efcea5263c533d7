/*
 * Stores and loads surveillance grids through short-lived JalteVikEntities contexts. A grid is one
 * surv_grid row plus one grid_channel_corespondance row per cell, holding channel id, position,
 * sound flag, stream type id and aspect flag. GetById rebuilds a grid, resolving channels through
 * the system perimeter and the scheme through the scheme repository, and Entities calls it for
 * every non-system grid. Create inserts the grid row first to obtain its id and then the cell
 * rows. Update replaces all of a grid's cell rows. GetStreamType and GetStreamTypeId convert
 * between stored ids and StreamTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.Data;
using ISurveillanceCell = JALTEVIK.BusinessLogic.ISurveillanceCell;
using ISurveillanceGrid = JALTEVIK.BusinessLogic.ISurveillanceGrid;
using StreamTypes = JALTEVIK.BusinessLogic.Entities.DeviceOriented.StreamTypes;

namespace JALTEVIK.BusinessLogic
{
    using Repository.Interfaces;

    /// <summary>
    /// Represents surveillance grids' repository.
    /// </summary>
    public class SurveillanceGridRepository : IRepository<ISurveillanceGrid>
    {
        /// <summary>
        /// Turns the scheme_id of each loaded grid into an IGridScheme in GetById.
        /// </summary>
        private readonly IRepository<IGridScheme> _gridSchemeRepository;
        /// <summary>
        /// Supplies channel objects for cell rows; a cell whose channel it cannot find is skipped
        /// in GetById.
        /// </summary>
        private readonly ISystemPerimeter _systemPerimeter;

        /// <summary>
        /// Replaced with a new list on each read of Entities.
        /// </summary>
        private IList<ISurveillanceGrid> _entities;

        public SurveillanceGridRepository(IRepository<IGridScheme> gridSchemeRepository, ISystemPerimeter systemPerimeter)
        {
            _gridSchemeRepository = gridSchemeRepository;
            _systemPerimeter = systemPerimeter;
        }

        /// <summary>
        /// Gets list of all available grids.
        /// </summary>
        public IQueryable<ISurveillanceGrid> Entities
        {
            get
            {
                // Each read queries the database again and then opens one more context per grid
                // through GetById, so N grids cost N+1 contexts; enumerate the result once and
                // keep it.
                _entities = new List<ISurveillanceGrid>();

                List<surv_grid> list;
                using (var db = new JalteVikEntities())
                {
                    // System grids are excluded. ToList materializes the rows so this context is
                    // disposed before GetById opens its own.
                    list = db.surv_grid.Where(sg => sg.is_system_grid == false).ToList();
                }

                foreach (var entity in list)
                {
                    // GetById returns null if the row disappeared between the two queries, and
                    // that null would be added to the list as is.
                    _entities.Add(GetById(entity.id));
                }

                return _entities.AsQueryable();
            }
        }

        /// <summary>
        /// Создает новую раскладку в базе данных
        /// </summary>
        /// <param name="entity"></param>
        public void Create(ISurveillanceGrid entity)
        {
            // Id 0 marks a grid that has not been stored yet; any other id goes to Update, which
            // throws if that id has no row.
            if (entity.Id == 0)
            {
                using (var db = new JalteVikEntities())
                {
                    // Names must be unique only among non-system grids. With Id 0 the id condition
                    // matches every row, so any user grid with the same name rejects the insert.
                    if (db.surv_grid.Any(sg => sg.name == entity.Name && sg.id != entity.Id && sg.is_system_grid == false))
                    {
                        throw new ArgumentException("Раскладка с таким именем уже существует!");
                    }

                    if (entity.Id == 0)
                    {
                        // entity.GridScheme must be non-null, since its Id becomes the grid's
                        // scheme_id.
                        var grid = new surv_grid()
                        {
                            name = entity.Name,
                            scheme_id = entity.GridScheme.Id,
                            is_system_grid = false
                        };
                        db.surv_grid.Add(grid);
                        // Saving here makes the database assign grid.id, which the cell rows need
                        // as their grid_id.
                        db.SaveChanges();

                        // Writing the id back means a later Create on the same object goes to
                        // Update instead of inserting again.
                        entity.Id = grid.id;
                        SaveCellCollection(entity, db);
                        // This second save commits the cell rows queued by SaveCellCollection.
                        db.SaveChanges();
                    }
                }
            }
            else
            {
                Update(entity);
            }
        }

        /// <summary>
        /// Обновляет раскладку в базе данных
        /// </summary>
        public void Update(ISurveillanceGrid entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            using (var db = new JalteVikEntities())
            {
                // The lookup is by Id only, so it also finds a system grid with that id.
                var grid = db.surv_grid.FirstOrDefault(sg => sg.id == entity.Id);
                if (grid == null)
                {
                    throw new ArgumentOutOfRangeException("entity", Resources.SurveillanceGridRepository_Update_Раскладка_с_указанным_id_не_найдена);
                }

                // Old cell rows are queued for removal and new ones for insertion, and both take
                // effect in the single SaveChanges below. The stored cells therefore end up
                // matching the current collection exactly.
                db.grid_channel_corespondance.RemoveRange(db.grid_channel_corespondance.Where(item => item.grid_id == entity.Id));
                SaveCellCollection(entity, db);

                // If no scheme row has this id, FirstOrDefault returns null and the grid's scheme
                // reference is set to null.
                var scheme = db.grid_scheme.FirstOrDefault(gs => gs.id == entity.GridScheme.Id);
                grid.grid_scheme = scheme;
                grid.name = entity.Name;

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Сохраняет в базе коллекцию ячеек указанной раскладки
        /// </summary>
        /// <param name="entity">Раскладка</param>
        /// <param name="db">Контекст в котором следует сохранить данные</param>
        private void SaveCellCollection(ISurveillanceGrid entity, JalteVikEntities db)
        {
            // сохранение ячеек раскладки
            foreach (var cell in entity.SurveillanceCellCollection)
            {
                // Each cell needs a non-null Channel. Flags are stored as 1 or 0 and a missing
                // stream type as -1; for example, a cell with sound on and StreamTypes.Sub becomes
                // play_sound 1 and stream_type_id 3.
                var corespondance = new grid_channel_corespondance()
                {
                    channel_id = cell.Channel.Id,
                    grid_id = entity.Id,
                    grid_position = cell.GridPosition,
                    play_sound = cell.IsSoundSwitchOn? 1 : 0,
                    stream_type_id = cell.SelectedStreamType == null? -1 : GetStreamTypeId((StreamTypes)cell.SelectedStreamType),
                    keep_aspect_ratio = cell.KeepAspectRatio? 1 : 0
                };

                // Rows are only added to the context here; the caller's SaveChanges writes them.
                db.grid_channel_corespondance.Add(corespondance);
            }
        }

        /// <summary>
        /// Inverse of GetStreamTypeId, with -1 meaning no stream type was chosen. Any other id,
        /// such as 5, throws ArgumentException.
        /// </summary>
        public static StreamTypes? GetStreamType(long streamTypeId)
        {
            switch (streamTypeId)
            {
                case -1:
                    return null;
                case 0:
                    return StreamTypes.Auto;
                case 1:
                    return StreamTypes.Main;
                case 2:
                    return StreamTypes.Additional;
                case 3:
                    return StreamTypes.Sub;
                case 4:
                    return StreamTypes.Js;
                default:
                    throw new ArgumentException("streamTypeId");
            }
        }

        /// <summary>
        /// Maps each of the five handled StreamTypes members to a stored id from 0 to 4, and any
        /// other value throws. A new StreamTypes member therefore needs a case here and in
        /// GetStreamType.
        /// </summary>
        public static long GetStreamTypeId(StreamTypes streamType)
        {
            switch (streamType)
            {
                case StreamTypes.Auto:
                    return 0;
                case StreamTypes.Main:
                    return 1;
                case StreamTypes.Additional:
                    return 2;
                case StreamTypes.Sub:
                    return 3;
                case StreamTypes.Js:
                    return 4;
                default:
                    throw new ArgumentException("streamType");
            }
        }

        /// <summary>
        /// Удаляет раскладку из базы данных
        /// </summary>
        public void Delete(ISurveillanceGrid entity)
        {
            // The context is disposed in finally on every path, including the exceptions thrown
            // below.
            var db = new JalteVikEntities();
            try
            {
                // Id 0 means the grid was never saved, so there is no row to delete.
                if (entity.Id == 0)
                {
                    throw new ArgumentException("Экземпляр c задынным id отсутствует в базе данных");
                }

                var surveillanceGrid = db.surv_grid.FirstOrDefault(sg => sg.id == entity.Id);
                // This query is deferred and runs only when RemoveRange enumerates it, after the
                // null check below.
                var cells = db.grid_channel_corespondance.Where(ch => ch.grid_id == entity.Id);

                if (surveillanceGrid == null)
                {
                    throw new ArgumentException(Resources.SurveillanceGridRepository_Update_Раскладка_с_указанным_id_не_найдена);
                }

                // Cell rows and the grid row are removed together and committed in one
                // SaveChanges.
                db.grid_channel_corespondance.RemoveRange(cells);
                db.surv_grid.Remove(surveillanceGrid);

                db.SaveChanges();
            }
            finally
            {
                // необходимо вызвать метод Dispose если производится замена страницы, чтобы снять блокировку с базы данных
                // Может быть приведет к ухудшению производительности, но без этого не работает
                // По ссылке https://social.msdn.microsoft.com/Forums/ru-RU/c61e8358-1b9d-4f83-81bc-5e8cb56022a2/entity-framework?forum=sqlserverru предлагается сделать так
                if (db != null)
                {
                    db.Dispose();
                }
            }
        }

        /// <summary>
        /// Возвращает раскладку по идентификатору в базе данных
        /// </summary>
        /// <param name="id">Идентификатор</param>
        public ISurveillanceGrid GetById(long id)
        {
            // Stays null when no grid row has this id, and the method then returns null.
            ISurveillanceGrid entity = null;

            var db = new JalteVikEntities();
            try
            {
                var grid = db.surv_grid.FirstOrDefault(sg => sg.id == id);
                if (grid != null)
                {
                    var surveillanceCellCollection = new List<ISurveillanceCell>();

                    // When the grid has no cell rows, the loop is skipped and the grid is built
                    // with an empty cell list.
                    if (db.grid_channel_corespondance.Any(x => x.grid_id == id))
                    {
                        var corespondances = db.grid_channel_corespondance.Where(gcc => gcc.grid_id == id);
                        foreach (var corespondance in corespondances)
                        {
                            Entities.DeviceOriented.IChannel channel;
                            try
                            {
                                // Called without findInRemoved, so channels that are only in the
                                // removed lists are not searched. A ChannelNotFoundException drops
                                // just that cell, and the grid loads with the rest.
                                channel = _systemPerimeter.GetChannelById(corespondance.channel_id);
                                // A stored 1 turns a flag on and any other value turns it off.
                                // stream_type_id goes through GetStreamType, and its
                                // ArgumentException is not caught here, so it aborts the whole
                                // load.
                                var cell = new SurveillanceCell(corespondance.grid_position, channel) { IsSoundSwitchOn = corespondance.play_sound == 1, SelectedStreamType = GetStreamType(corespondance.stream_type_id), KeepAspectRatio = corespondance.keep_aspect_ratio == 1 };
                                surveillanceCellCollection.Add(cell);
                            }
                            catch (Exceptions.ChannelNotFoundException)
                            {
                            }
                        }
                    }

                    // The scheme is resolved by the scheme repository rather than read through
                    // this context.
                    entity = new SurveillanceGrid(grid.id, grid.name, surveillanceCellCollection, _gridSchemeRepository.GetById(grid.scheme_id));
                }

            }
            finally
            {
                // необходимо вызвать метод Dispose если производится замена страницы, чтобы снять блокировку с базы данных
                // Может быть приведет к ухудшению производительности, но без этого не работает
                // По ссылке https://social.msdn.microsoft.com/Forums/ru-RU/c61e8358-1b9d-4f83-81bc-5e8cb56022a2/entity-framework?forum=sqlserverru предлагается сделать так
                if (db != null)
                {
                    db.Dispose();
                }
            }

            return entity;
        }



    }
}
