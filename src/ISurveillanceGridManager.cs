using System;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Manages user layouts and raises OnGridSaved and OnGridDeleted after changes, so views can
    /// refresh.
    /// </summary>
    public interface ISurveillanceGridManager
    {
        void AddGrid(ISurveillanceGrid grid);

        void DeleteGrid(ISurveillanceGrid grid);

        void UpdateGrid(ISurveillanceGrid grid);

        /// <summary>
        /// Overload that identifies the grid by database id instead of by instance.
        /// </summary>
        void UpdateGrid(long gridId);

        IEnumerable<ISurveillanceGrid> GridCollection { get; }

        // <summary>
        /// Возникает после сохранения раскладки.
        /// Например - если сохранено, что раскладка 1 теперь 1609.
        /// </summary>
        event EventHandler<GridEventArgs> OnGridSaved;

        // <summary>
        /// Возникает после удаления раскладки.
        event EventHandler<GridEventArgs> OnGridDeleted;
    }
}
