using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Represents scheme for surveillance grid.
    /// </summary>
    public interface IGridScheme
    {
        /// <summary>
        /// Gets user's name for scheme.
        /// </summary>
        string SchemeName { get; }

        /// <summary>
        /// Gets collections of grid's cells.
        /// </summary>
        IEnumerable<SchemeCell> CellList { get; }

        /// <summary>
        /// Gets collection of grid's columns.
        /// </summary>
        IEnumerable<SchemeColumn> ColumnList { get; }

        /// <summary>
        /// Gets collection of grid's rows.
        /// </summary>
        IEnumerable<SchemeRow> RowList { get; }

        /// <summary>
        /// Gets grid's length (sum of cells' length in CellList).
        /// </summary>
        int CellListLength { get; }

        /// <summary>
        /// Gets scheme's identifier.
        /// </summary>
        long Id { get; }
    }
}
