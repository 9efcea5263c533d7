using System.ComponentModel;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Represents surveillance cell, which is allowed to display video from one channel.
    /// </summary>
    public interface ISurveillanceCell
    {
        /// <summary>
        /// Gets or sets channel.
        /// </summary>
        IChannel Channel { get; set; }

        /// <summary>
        /// Gets or sets selected stream type for current cell.
        /// </summary>
        StreamTypes? SelectedStreamType { get; set; }

        /// <summary>
        /// Gets sequence number of this cell for grid with selected scheme.
        /// </summary>
        long GridPosition { get; set; }

        /// <summary>
        /// Gets or sets volume of this cell (allowed values from 0 to 12).
        /// </summary>
        byte Volume { get; set; }

        /// <summary>
        /// Gets or sets is sound switched on.
        /// </summary>
        bool IsSoundSwitchOn { get; set; }

        /// <summary>
        /// Gets or sets is cell keeping aspect ratio
        /// </summary>
        bool KeepAspectRatio { get; set; }

        /// <summary>
        /// Declared directly rather than inherited from INotifyPropertyChanged, so a cell cannot be
        /// passed where that interface is expected.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
