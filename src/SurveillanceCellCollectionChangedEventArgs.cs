using NLog;
using System;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Содержит информацию о факте добавления ячейки в коллекцию ячеек
    /// </summary>
    public class SurveillanceCellCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// A single static logger is shared by all instances and is created once per type.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Ячейка, добавленная в раскладку
        /// </summary>
        private readonly ISurveillanceCell _surveillanceCell;

        /// <summary>
        /// Ячейка, добавленная в раскладку
        /// </summary>
        public ISurveillanceCell SurveillanceCell
        {
            get
            {
                return _surveillanceCell;
            }
        }

        /// <summary>
        /// Stores the cell as given, with no null check. The field is readonly, so the cell cannot
        /// change for the life of these arguments.
        /// </summary>
        public SurveillanceCellCollectionChangedEventArgs(ISurveillanceCell surveillanceCell)
        {
            _surveillanceCell = surveillanceCell;
        }
    }
}
