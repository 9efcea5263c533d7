/*
 * Models a camera layout: a grid scheme that fixes how many cell positions exist, plus the cells
 * placed on it, each holding a channel at a grid position. IsChanged tracks unsaved edits; it is
 * set by changes to the name or scheme, by the channel overload of AddCell, by RemoveCell, and by
 * a cell's Channel or SelectedStreamType change. Only ResetIsChanged clears it. Additions and
 * removals made through the grid's methods raise its own CollectionChanged, and Clone makes a deep
 * copy through binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using JALTEVIK.Entities.DeviceOriented;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace JALTEVIK.BusinessLogic
{
    [Serializable]
    public class SurveillanceGrid : INotifyPropertyChanged, ICloneable, ISurveillanceGrid, INotifyCollectionChanged
    {
        private IGridScheme _gridScheme;
        /// <summary>
        /// Cells are kept in insertion order, not sorted by GridPosition; a cell that replaces
        /// another is appended at the end.
        /// </summary>
        protected ObservableCollection<ISurveillanceCell> _surveillanceCellCollection = new ObservableCollection<ISurveillanceCell>();


        private string _name = "Новая раскладка";
        private bool _isChanged;

        /// <summary>
        /// The setter swaps the whole collection and raises PropertyChanged, but it neither sets
        /// IsChanged nor subscribes to the new cells' PropertyChanged.
        /// </summary>
        public ObservableCollection<ISurveillanceCell> SurveillanceCellCollection
        {
            get { return _surveillanceCellCollection; }
            set
            {
                _surveillanceCellCollection = value;
                RaisePropertyChanged("SurveillanceCellCollection");
            }
        }

        /// <summary>
        /// Rejects null and empty strings but accepts whitespace; every successful set marks the
        /// layout changed, even when the value is the same.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                if (value == "") throw new ArgumentException();
                _name = value;
                IsChanged = true;
                RaisePropertyChanged("Name");
            }
        }

        private static int _numGridScheme = -1;
        /// <summary>
        /// Goes through the GridScheme and Name setters, so a null scheme throws and a new grid
        /// starts with IsChanged true until ResetIsChanged is called.
        /// </summary>
        public SurveillanceGrid(IGridScheme gridScheme, string name = "Новое окно")
        {
            this.Id = 0;
            this.GridScheme = gridScheme;
            this.Name = name;
        }

        /// <summary>
        /// Stores the scheme without the null check. Name still goes through its setter and sets
        /// IsChanged. A null cell sequence throws ArgumentNullException. The cells' changes mark
        /// the layout changed, as for added cells.
        /// </summary>
        public SurveillanceGrid(long id, string name, IEnumerable<ISurveillanceCell> gridCells, IGridScheme gridScheme)
        {
            this.Id = id;
            _surveillanceCellCollection = new ObservableCollection<ISurveillanceCell>(gridCells);
            foreach (var cell in _surveillanceCellCollection)
            {
                cell.PropertyChanged += cell_PropertyChanged;
            }
            _gridScheme = gridScheme;
            this.Name = name;
        }

        ~SurveillanceGrid()
        {

        }

        /// <summary>
        /// Uses GridScheme.DefaultGridScheme and sets a name that differs from the default
        /// parameter of the scheme-taking constructor.
        /// </summary>
        public SurveillanceGrid()
        {
            this.Id = 0;
            this.GridScheme = BusinessLogic.GridScheme.DefaultGridScheme;
            this.Name = "Новая раскладка";
        }
        /// <summary>
        /// Only Channel and SelectedStreamType notifications count as layout edits; notifications
        /// for any other property name are ignored here.
        /// </summary>
        private void cell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Channel" || e.PropertyName == "SelectedStreamType")
            {
                IsChanged = true;
            }
        }

        public IGridScheme GridScheme
        {
            get { return _gridScheme; }
            set
            {
                if (value == null) throw new ArgumentNullException("GridScheme");
                _gridScheme = value;
                IsChanged = true;
                RaisePropertyChanged("GridScheme");
            }
        }


        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value stays the same.
        /// </summary>
        public bool IsChanged
        {
            get { return _isChanged; }
            private set
            {
                _isChanged = value;
                RaisePropertyChanged("IsChanged");
            }
        }
        public Guid InstanceGuid { get { throw new NotImplementedException(); } }
        public long Id { get; set; }
        /// <summary>
        /// Returns object, so callers cast it; every object reachable from the grid's serialized
        /// fields, such as cells, scheme and channels, must be serializable, or BinaryFormatter
        /// throws during Serialize.
        /// </summary>
        public object Clone()
        {
            return DeepClone(this);
        }
        /// <summary>
        /// The Clone streaming context lets serialization callbacks tell a copy from persistence.
        /// PropertyChanged and CollectionChanged are non-serialized, so the copy starts without
        /// their subscribers.
        /// </summary>
        private static object DeepClone(object original)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Context = new StreamingContext(StreamingContextStates.Clone);
                    formatter.Serialize(stream, original);
                    // Rewinds the stream so Deserialize reads from the start of what was just
                    // written.
                    stream.Position = 0;
                    return (formatter.Deserialize(stream));
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Any negative position, not only the default -1, takes the automatic branch that picks
        /// the lowest free position; a position from 0 up targets that slot and replaces a cell
        /// already there.
        /// </summary>
        public ISurveillanceCell AddCell(IChannel channel, int position = -1)
        {
            // Проверка статуса канала
            if (channel.Status == ChannelStatuses.AccessDisabled || channel.Status == ChannelStatuses.NotInUse)
            {
                throw new ArgumentException(string.Format("Невозможно назначить канал ячейке. Статус канала : {0}!", channel.Status.ToString()));
            }

            // Проверка корректности позиции ячейки
            if (position >= this.GridScheme.CellList.Count())
            {
                // Rejects positions from the scheme's cell count up; for example, position 4 on a
                // four-cell scheme throws, while 3 is accepted.
                throw new ArgumentOutOfRangeException(string.Format("Невозможно назначить канал ячейке. Статус канала : {0}!", channel.Status.ToString()), "position");
            }
            // Если позиция указана
            if (position >= 0)
            {
                // Проверяем открыты ли в ячеке камеры, если да - закрываем
                for (int i = 0; i < _surveillanceCellCollection.Count; i++)
                {
                    ISurveillanceCell surveillanceCell = _surveillanceCellCollection[i];
                    if (surveillanceCell.GridPosition != position) continue;
                    // The replacement keeps the old cell's position; RemoveCell unsubscribes the
                    // old cell, raises a Remove event and sets IsChanged, then the new cell is
                    // appended and an Add event follows.
                    var cell = new SurveillanceCell(surveillanceCell.GridPosition, channel);
                    cell.PropertyChanged += cell_PropertyChanged;
                    RemoveCell(surveillanceCell);

                    _surveillanceCellCollection.Add(cell);
                    RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, cell));
                    IsChanged = true;
                    // Returns at the first cell found at that position, so at most one existing
                    // cell is replaced.
                    return cell;
                }
                // No cell holds that position yet, so a new one is added there; the range check
                // above is the only limit in this branch.
                var newCell = new SurveillanceCell(position, channel);
                newCell.PropertyChanged += cell_PropertyChanged;
                _surveillanceCellCollection.Add(newCell);
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newCell));
                IsChanged = true;
                return newCell;
            }

            // Если позиция не указана, то вычисляем первую свободную ячейку
            if (_surveillanceCellCollection.Count < this._gridScheme.CellList.Count())
            {
                // Walks the cells in position order and stops at the first gap: positions 0, 1, 3
                // give currAddress 2, and positions 0, 1, 2 on a four-cell scheme give 3.
                var orderedEnumerable = _surveillanceCellCollection.OrderBy(c => c.GridPosition);
                int currAddress = 0;
                foreach (ISurveillanceCell surveillanceCell in orderedEnumerable)
                {
                    if (surveillanceCell.GridPosition != currAddress)
                    {
                        break;
                    }
                    currAddress++;
                }

                var newCell = new SurveillanceCell(currAddress, channel);
                newCell.PropertyChanged += cell_PropertyChanged;
                _surveillanceCellCollection.Add(newCell);
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newCell));
                IsChanged = true;
                return newCell;
            }
            else
            {
                // Reached once the cell count has reached the scheme's cell count, for example
                // four cells on a four-cell scheme.
                throw new OverflowException("Невозможно добавить канал на раскладку. Все ячейки заняты!");
            }
        }


        /// <summary>
        /// Rejects negative or duplicate positions and positions from the scheme's cell count up.
        /// Unlike the channel overload, it leaves IsChanged untouched.
        /// </summary>
        public void AddCell(ISurveillanceCell cell)
        {
            if (cell.GridPosition < 0 || cell.GridPosition >= this.GridScheme.CellList.Count() || _surveillanceCellCollection.Any(c => c.GridPosition == cell.GridPosition))
            {
                throw new ArgumentOutOfRangeException(string.Format("Невозможно назначить канал ячейке. Ячейка с указанной позицией уже существует!"), "position");
            }

            // Subscribes before adding, so the cell's later Channel or SelectedStreamType changes
            // mark the grid changed.
            cell.PropertyChanged += cell_PropertyChanged;
            _surveillanceCellCollection.Add(cell);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, cell));
        }

        /// <summary>
        /// Raises Remove and sets IsChanged even when the cell was not in the collection, because
        /// the result of Remove is not checked.
        /// </summary>
        public void RemoveCell(ISurveillanceCell cell)
        {
            cell.PropertyChanged -= cell_PropertyChanged;
            _surveillanceCellCollection.Remove(cell);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, cell));
            IsChanged = true;
        }

        /// <summary>
        /// Marks the current state as saved; this is the only way to clear IsChanged from outside
        /// the class.
        /// </summary>
        public void ResetIsChanged()
        {
            IsChanged = false;
        }

        /// <summary>
        /// Applies to the event's backing delegate field; without it, serializing the grid would
        /// also try to serialize every subscriber object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copies the delegate to a local, so a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>
        /// Raised only by the grid's own AddCell and RemoveCell; changes made directly on
        /// SurveillanceCellCollection do not reach this event.
        /// </summary>
        protected virtual void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
                handler(this, e);
        }

    }
}
