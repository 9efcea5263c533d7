/*
 * Reads grid schemes from the database. Each stored row becomes a GridScheme, parsed from the
 * row's XML bytes. Loading all schemes first reads the row ids, then loads each one by id through
 * GetById.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic
{

    public class GridSchemeRepository : IRepository<IGridScheme>
    {
        /// <summary>
        /// Lets only one thread at a time run the database work in GetById.
        /// </summary>
        private readonly object _lock = new object();
        private List<IGridScheme> _entities;

        /// <summary>
        /// Every read of this property fetches all rows again and replaces the cached list. With N
        /// rows, a read opens one context to list them and then N more, one per GetById call.
        /// </summary>
        public IQueryable<IGridScheme> Entities
        {
            get
            {
                _entities = new List<IGridScheme>();
                var schemeEntities = new List<grid_scheme>();
                using (var context = new JalteVikEntities())
                {
                    // The rows are copied into a local list so the context can be disposed before
                    // the per-id loads begin.
                    schemeEntities.AddRange(context.grid_scheme);
                }
                foreach (var schemeEntity in schemeEntities)
                {
                    _entities.Add(GetById(schemeEntity.id));
                }
                return _entities.AsQueryable();
            }
        }

        public void Create(IGridScheme entity)
        {
        }
        public void Update(IGridScheme entity)
        {
        }
        public void Delete(IGridScheme entity)
        {
        }

        /// <summary>
        /// Orders schemes by how many cells they have, with null sorting before any scheme.
        /// Example: a scheme with 4 cells against one with 9 gives -1.
        /// </summary>
        private int CompareScheme(IGridScheme x, IGridScheme y)
        {

            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            return x.CellList.Count().CompareTo(y.CellList.Count());
        }


        /// <summary>
        /// Returns null when no row has this id. Otherwise the row's scheme bytes are wrapped in a
        /// MemoryStream and parsed as XML by the GridScheme constructor.
        /// </summary>
        public IGridScheme GetById(long id)
        {
            IGridScheme result = null;
            lock (_lock)
            {
                using (var context = new JalteVikEntities())
                {
                    var schemeEntity = context.grid_scheme.FirstOrDefault(gs => gs.id == id);
                    if (schemeEntity != null)
                    {
                        result = new GridScheme(schemeEntity.id, schemeEntity.name, new MemoryStream(schemeEntity.scheme));
                    }
                }
            }
            return result;
        }
    }
}
