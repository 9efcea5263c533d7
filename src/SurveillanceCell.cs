using System;
using System.ComponentModel;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// A cell of a surveillance grid: the channel shown at one position of the scheme.
    /// </summary>
    [Serializable]
    public class SurveillanceCell : ISurveillanceCell
    {
        private IChannel _channel;
        private StreamTypes? _selectedStreamType;

        public SurveillanceCell(long gridPosition, IChannel channel)
        {
            GridPosition = gridPosition;
            _channel = channel;
        }

        public IChannel Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                RaisePropertyChanged("Channel");
            }
        }

        public StreamTypes? SelectedStreamType
        {
            get { return _selectedStreamType; }
            set
            {
                _selectedStreamType = value;
                RaisePropertyChanged("SelectedStreamType");
            }
        }

        public long GridPosition { get; set; }

        public byte Volume { get; set; }

        public bool IsSoundSwitchOn { get; set; }

        public bool KeepAspectRatio { get; set; }

        /// <summary>
        /// Not serialized: the grid that listens is not copied along with the cell.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
