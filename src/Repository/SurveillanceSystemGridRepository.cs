using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;
using JALTEVIK.BusinessLogic.Exceptions;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class SurveillanceSystemGridRepository : ISurveillanceSystemGridRepository, IRepository<ISurveillanceGrid>
    {
        private readonly ISystemPerimeter _systemPerimeter;

        private readonly IRepository<IGridScheme> _gridSchemeRepository;

        /// <summary>
        /// Both dependencies are used on every load: the perimeter resolves each cell's channel and
        /// the scheme repository resolves the grid scheme.
        /// </summary>
        public SurveillanceSystemGridRepository(ISystemPerimeter systemPerimeter, IRepository<IGridScheme> gridSchemeRepository)
        {
            _systemPerimeter = systemPerimeter;
            _gridSchemeRepository = gridSchemeRepository;
        }

        #region IRepository implementation

        public IQueryable<ISurveillanceGrid> Entities
        {
            get
            {
                List<ISurveillanceGrid> surveillanceSystemGridCollection = new List<ISurveillanceGrid>();
                using (JalteVikEntities db = new JalteVikEntities())
                {
                    // Only rows flagged is_system_grid are listed, while GetById, Update and
                    // Delete look rows up by id alone and never check the flag.
                    foreach (var itm in db.surv_grid.Where(sg => sg.is_system_grid))
                    {
                        // Для каждой строки - т.е. для каждой сохраненной раскладки, извлекаем соответствующий экземпляр раскладки.
                        // Добавляем созданные экземпляры в список.
                        var grid = InternalGetById(itm.id, db);
                        surveillanceSystemGridCollection.Add(grid);

                    }
                }
                // The list is fully built before the context is disposed, so the returned
                // IQueryable runs in memory and no longer touches the database.
                return surveillanceSystemGridCollection.AsQueryable();
            }
        }

        public void Create(ISurveillanceGrid entity)
        {
            try
            {
                using (JalteVikEntities db = new JalteVikEntities())
                {

                    var newRow = new surv_grid()
                    {
                        name = entity.Name, scheme_id = entity.GridScheme.Id, is_system_grid = true
                    };

                    // Добавляем новую строку в базу.
                    db.surv_grid.Add(newRow);

                    // Сохраняем изменения.
                    db.SaveChanges();

                    // Устанавливаем Id новой раскладки (присвоенный ей автоматически, после записи в БД).
                    entity.Id = newRow.id;

                    // Сохраняем в базу коллекцию ячеек раскладки.
                    SaveCellCollection(entity, db);

                    // Сохраняем все.
                    db.SaveChanges();
                }
            }
            catch (DbUpdateException ex)
            {
                // Save errors are traced and passed on to the caller; a failure on the second
                // save can leave the grid row stored without its cells.
                Trace.TraceInformation("Error: {0}", ex.GetBaseException().Message);
                throw;
            }
        }

        public void Update(ISurveillanceGrid entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            using (JalteVikEntities db = new JalteVikEntities())
            {
                // Следим, чтобы было что апдейтить.
                var sgEntry = db.surv_grid.FirstOrDefault(sg => sg.id == entity.Id);
                if (sgEntry == null)
                {
                    throw new ArgumentOutOfRangeException("entity", "Раскладка с указанным id не найдена");
                }
                // Коллекция сохраняется, создавая новые строки.
                db.grid_channel_corespondance.RemoveRange(db.grid_channel_corespondance.Where(item => item.grid_id == entity.Id));
                SaveCellCollection(entity, db);
                sgEntry.scheme_id = entity.GridScheme.Id;
                sgEntry.name = entity.Name;
                db.SaveChanges();
            }
        }

        public void Delete(ISurveillanceGrid entity)
        {
            using (JalteVikEntities db = new JalteVikEntities())
            {
                // Id 0 marks an entity that was never written by Create; the check comes before
                // any query. A null entity throws NullReferenceException here rather than
                // ArgumentNullException.
                if (entity.Id == 0)
                {
                    throw new ArgumentException("Экземпляр c задынным id отсутствует в базе данных");
                }

                var grid = db.surv_grid.FirstOrDefault(sg => sg.id == entity.Id);
                var gridChannelCorecpondance = db.grid_channel_corespondance.Where(ch => ch.grid_id == entity.Id);

                if (grid == null)
                {
                    throw new ArgumentException("Раскладка с указанным id не найдена");
                }

                // Cell rows are removed together with the grid row and committed in a single
                // SaveChanges.
                db.grid_channel_corespondance.RemoveRange(gridChannelCorecpondance);
                db.surv_grid.Remove(grid);
                db.SaveChanges();    
            }
        }

        /// <summary>
        /// Извлекает из базы данных сохраненную раскладку и возвращает соответствующий ей экземпляр ISurveillanceGrid.
        /// </summary>
        /// <param name="id">Id раскладки.</param>
        /// <param name="db">The DB.</param>
        /// <returns>Экземпляр, соответствующий раскладке, заданной по Id.</returns>
        private ISurveillanceGrid InternalGetById(long id, JalteVikEntities db)
        {
            // Returns null when no grid row has this id; the cell query is skipped when the grid
            // has no rows.
            ISurveillanceGrid surveillanceGrid = null;
            // Находим в DB запись с раскладкой по Id.
            var sGridRow = db.surv_grid.FirstOrDefault(sg => sg.id == id);

            // Если запись об раскладке найдена - готовим ее к загрузке.
            if (sGridRow != null)
            {
                List<ISurveillanceCell> cellsCollection = new List<ISurveillanceCell>();
                // Если в БД есть хоть 1 строка раскладки по данному Id - готовим ее к загрузке.
                if (db.grid_channel_corespondance.Any(x => x.grid_id == id))
                {
                    var gridChannelRows = db.grid_channel_corespondance.Where(gcc => gcc.grid_id == id);
                    // Для каждой запущенной трансляции создаем соответствующий экземпляр ячейки раскладки.
                    foreach (grid_channel_corespondance cellRow in gridChannelRows)
                    {
                        try
                        {
                            cellsCollection.Add(
                                new SurveillanceCell(
                                    cellRow.grid_position,
                                    _systemPerimeter.GetChannelById(cellRow.channel_id, false))
                                        {
                                            IsSoundSwitchOn = cellRow.play_sound == 1,
                                            SelectedStreamType = SurveillanceGridRepository.GetStreamType(cellRow.stream_type_id),
                                            KeepAspectRatio = cellRow.keep_aspect_ratio == 1
                                });
                        }
                        catch (ChannelNotFoundException)
                        {
                            // A cell whose channel is gone is left out, as GetById leaves it out;
                            // listing deletes nothing.
                        }
                    }
                }
                // Создаем экземпляр раскладки на основании данных полученных из БД.
                surveillanceGrid = new SurveillanceGrid(sGridRow.id, sGridRow.name, cellsCollection, _gridSchemeRepository.GetById(sGridRow.scheme_id));
            }
            return surveillanceGrid;
        }

        /// <summary>
        /// Получает сохраненную раскладку по Id.
        /// </summary>
        /// <param name="id">Id раскладки.</param>
        /// <returns>Соответствующий Id экземпляр ISurveillanceGrid.</returns>
        public ISurveillanceGrid GetById(long id)
        {
            // Returns null when no grid row has this id; a grid with no remaining cells is still
            // returned with an empty collection.
            ISurveillanceGrid surveillanceGrid = null;
            using (JalteVikEntities db = new JalteVikEntities())
            {
                // Находим в DB запись с раскладкой по Id.
                var sGridRow = db.surv_grid.FirstOrDefault(sg => sg.id == id);

                // Если запись об раскладке найдена - готовим ее к загрузке.
                if (sGridRow != null)
                {
                    List<ISurveillanceCell> cellsCollection = new List<ISurveillanceCell>();
                    // Если в БД есть хоть 1 строка раскладки по данному Id - готовим ее к загрузке.
                    if (db.grid_channel_corespondance.Any(x => x.grid_id == id))
                    {
                        var gridChannelRows = db.grid_channel_corespondance.Where(gcc => gcc.grid_id == id);
                        // Для каждой запущенной трансляции создаем соответствующий экземпляр ячейки раскладки.
                        foreach (grid_channel_corespondance cellRow in gridChannelRows)
                        {
                            try
                            {
                                // A ChannelNotFoundException from GetChannelById skips this cell
                                // and deletes its row; any other exception propagates and aborts
                                // the load.
                                var cell = new SurveillanceCell(
                                    cellRow.grid_position, 
                                    _systemPerimeter.GetChannelById(cellRow.channel_id, false))
                                {
                                    IsSoundSwitchOn = cellRow.play_sound == 1,
                                    SelectedStreamType =
                                        SurveillanceGridRepository.GetStreamType(cellRow.stream_type_id),
                                    KeepAspectRatio = cellRow.keep_aspect_ratio == 1
                                };
                                cellsCollection.Add(cell);
                            }
                            catch (ChannelNotFoundException)
                            {
                                // удаляем не валидную ячейку в БД.
                                db.grid_channel_corespondance.Remove(cellRow);
                                // Saving inside the loop persists each removal at once, while
                                // gridChannelRows is still being enumerated from the same context.
                                db.SaveChanges();

                            }
                        }
                    }
                    // Создаем экземпляр раскладки на основании данных полученных из БД.
                    surveillanceGrid = new SurveillanceGrid(sGridRow.id, sGridRow.name, cellsCollection, _gridSchemeRepository.GetById(sGridRow.scheme_id));
                }
            }            
            return surveillanceGrid;
        }

        #endregion IRepository implementation

        #region ISurveillanceGridRepository implementation

        public void DeleteAll()
        {
            using (JalteVikEntities db = new JalteVikEntities())
            {
                // This query is lazy; RemoveRange below runs it again, after the cells are gone,
                // to pick up the same system grids.
                var gridCollection = db.surv_grid.Where(sg => sg.is_system_grid == true);
                foreach (var sg in gridCollection)
                {
                    var gridChanelCorColl = db.grid_channel_corespondance.Where(gc => gc.grid_id == sg.id);
                    db.grid_channel_corespondance.RemoveRange(gridChanelCorColl);
                }
                // Cell rows are committed in their own save before the grid rows are removed, so
                // cells referencing a grid never outlive it within a save; if the second save
                // fails, the grids remain without cells.
                db.SaveChanges();
                db.surv_grid.RemoveRange(gridCollection);
                db.SaveChanges();
            }
        }

        private void SaveCellCollection(ISurveillanceGrid entity, JalteVikEntities db)
        {
            // Сохраняем ячейки раскладки.
            foreach (ISurveillanceCell cell in entity.SurveillanceCellCollection)
            {
                // Each cell always becomes a new row, never an update of an existing one.
                var newGridCell = new grid_channel_corespondance()
                {
                    channel_id = cell.Channel.Id,
                    grid_id = entity.Id,
                    grid_position = cell.GridPosition,
                    play_sound = cell.IsSoundSwitchOn ? 1 : 0,
                    stream_type_id = !cell.SelectedStreamType.HasValue ? -1 : SurveillanceGridRepository.GetStreamTypeId(cell.SelectedStreamType.Value),
                    keep_aspect_ratio = cell.KeepAspectRatio ? 1 : 0
                };
                // Добавляем новую строку в базу.
                db.grid_channel_corespondance.Add(newGridCell);
            }
        }

        #endregion
    }
}
