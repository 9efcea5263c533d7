/*
 * Event data that carries one ISurveillanceGrid, set in the constructor and exposed read-only
 * through Grid.
 */
using System;

namespace JALTEVIK.BusinessLogic
{
    public class GridEventArgs : EventArgs 
    {
        private readonly ISurveillanceGrid _grid;
        public GridEventArgs(ISurveillanceGrid grid) { _grid = grid; }

        public ISurveillanceGrid Grid
        {
            get{ return _grid;  }
        }
    }
}
