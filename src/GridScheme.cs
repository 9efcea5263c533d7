/*
 * Describes a grid layout as rows, columns and cells, with a name and an id. It is built either
 * from lists passed in directly or by parsing an XML document from a stream. The lists are shown
 * to callers only as sequences, with a separate count of the cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace JALTEVIK.BusinessLogic
{
    [Serializable]
    public class GridScheme : IGridScheme
    {
        private readonly List<SchemeRow> _rowList = new List<SchemeRow>();
        private readonly List<SchemeColumn> _columnList = new List<SchemeColumn>();
        private readonly List<SchemeCell> _cellList = new List<SchemeCell>();

        /// <summary>
        /// Schemes built here get Id -1, which marks them apart from stored schemes that carry a
        /// real id. The lists passed in replace the initialised fields by reference, so later
        /// changes the caller makes to those lists show up in the scheme.
        /// </summary>
        public GridScheme(string name, List<SchemeRow> rowList, List<SchemeColumn> columnList, List<SchemeCell> cellList)
        {
            Id = -1;
            SchemeName = name;
            _rowList = rowList;
            _columnList = columnList;
            _cellList = cellList;
        }

        /// <summary>
        /// The stream must hold one XML element whose direct children named Row, Column and Cell
        /// each describe one entry. Children with any other name are ignored.
        /// </summary>
        public GridScheme(long id, string name, Stream stream)
        {
            Id = id;
            var reader = XmlReader.Create(stream);
            var schemeProperties = XElement.Load(reader);
            // When a Row element's constructor throws InvalidOperationException, that row is
            // skipped and parsing goes on. Bad entries therefore make the list shorter but leave
            // the scheme usable. The Column and Cell loops below follow the same rule.
            foreach (var xmlRow in schemeProperties.Elements("Row"))
            {
                try
                {
                    _rowList.Add(new SchemeRow(xmlRow));
                }
                catch (InvalidOperationException) //если неверные данные
                {
                }
            }
            foreach (var xmlColumn in schemeProperties.Elements("Column"))
            {
                try
                {
                    _columnList.Add(new SchemeColumn(xmlColumn));
                }
                catch (InvalidOperationException) //если неверные данные
                {
                }
            }
            foreach (var xmlCell in schemeProperties.Elements("Cell"))
            {
                try
                {
                    _cellList.Add(new SchemeCell(xmlCell));
                }
                catch (InvalidOperationException) //если неверные данные
                {
                }
            }
            SchemeName = name;
        }

        public string SchemeName { get; private set; }

        public IEnumerable<SchemeCell> CellList { get { return _cellList; } }
        public IEnumerable<SchemeColumn> ColumnList { get { return _columnList; } }
        public IEnumerable<SchemeRow> RowList { get { return _rowList; } }

        /// <summary>
        /// Reads the list count directly, without enumerating CellList.
        /// </summary>
        public int CellListLength { get { return _cellList.Count; } }

        public long Id { get; private set; }
        /// <summary>
        /// Each read returns a new DefaultGridScheme instance, so two reads are separate objects.
        /// </summary>
        public static IGridScheme DefaultGridScheme
        {
            get
            {
                return new DefaultGridScheme();
            }
        }
        public override string ToString()
        {
            return SchemeName;
        }
    }
}
