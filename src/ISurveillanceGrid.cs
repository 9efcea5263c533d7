using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Represents surveillance grid for displaying channels' stream.
    /// </summary>
    public interface ISurveillanceGrid : System.Collections.Specialized.INotifyCollectionChanged
    {
        /// <summary>
        /// Gets or sets identifier.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Gets or sets user's name for grid.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets grid's scheme. If grid's scheme updated than collection of surveillance cells must be updated too.
        /// </summary>
        IGridScheme GridScheme { get; set; }

        /// <summary>
        /// Gets or sets collection of grid's cells.
        /// </summary>
        ObservableCollection<ISurveillanceCell> SurveillanceCellCollection { get; set; }

        /// <summary>
        /// Read-only. Callers can query it but cannot reset it.
        /// </summary>
        bool IsChanged { get; }

        /// <summary>
        /// Counterpart to AddCell(ISurveillanceCell).
        /// </summary>
        void RemoveCell(ISurveillanceCell cell);

        /// <summary>
        /// Declared directly, as on ISurveillanceCell. The grid does not count as
        /// INotifyPropertyChanged by type.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns object, so callers must cast the result to ISurveillanceGrid.
        /// </summary>
        object Clone();

        /// <summary>
        /// Allows to add cell to grid.
        /// </summary>
        /// <param name="channel">Chanel id which cell is required.</param>
        /// <param name="position">The value that in (container.colums+1)*(container.row+1) -1 range.
        /// But it is valid if you use scheme without column and row span properties.</param>
        /// <returns>Instance of surveillance cell.</returns>
        [Obsolete] ISurveillanceCell AddCell(IChannel channel, int position);

        /// <summary>
        /// Use this in place of the obsolete overload that takes a position. The cell carries its
        /// own GridPosition, which is what gets stored.
        /// </summary>
        void AddCell(ISurveillanceCell cell);
    }
}
