/*
 * Loads every grid scheme stored in the database once, on the first read of Instance, and serves
 * the schemes through enumeration. Each row's scheme bytes are wrapped in a MemoryStream and
 * passed, with the row's id and name, to the GridScheme constructor. The stream is disposed as
 * soon as that constructor returns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace JALTEVIK.BusinessLogic
{
    public class GridSchemeCollection : IEnumerable<GridScheme>
    {
        private readonly ObservableCollection<GridScheme> _gridSchemeCollection = new ObservableCollection<GridScheme>();

        private readonly List<string> _schemes = new List<string>()
        {
            "JALTEVIK.BusinessLogic.GridSchemes.1CellScheme.xml",
            "JALTEVIK.BusinessLogic.GridSchemes.4CellScheme.xml",
            "JALTEVIK.BusinessLogic.GridSchemes.6CellScheme.xml",
            "JALTEVIK.BusinessLogic.GridSchemes.13CellScheme.xml",
        };
        private System.Reflection.Assembly _assembly;
        private Stream _xmlStream;


        /// <summary>
        /// Protected, so outside code reaches the collection through Instance; because the
        /// constructor does database work, that first read can throw whatever the load throws.
        /// </summary>
        protected GridSchemeCollection()
        {
            Restore();

        }

        private void Restore()
        {
            using (var context = new Data.JalteVikEntities())
            {
                foreach (var gridscheme in context.grid_scheme)
                {
                    // Disposed right after the constructor call, so GridScheme has to read
                    // everything it needs from the stream inside its constructor.
                    using (var stream = new MemoryStream(gridscheme.scheme))
                    {
                        _gridSchemeCollection.Add(new GridScheme(gridscheme.id, gridscheme.name, stream));
                    }
                }
            }
        }

        private static GridSchemeCollection _instance;
        public static GridSchemeCollection Instance
        {
            // Built on the first read and kept afterwards; Restore runs only in the constructor,
            // so rows written to the database later are not picked up.
            get { return _instance ?? (_instance = new GridSchemeCollection()); }
        }


        public IEnumerator<GridScheme> GetEnumerator()
        {
            // Yields the schemes in the order the database query returned them.
            return _gridSchemeCollection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
