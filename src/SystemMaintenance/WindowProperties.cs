/*
 * A plain settable implementation of IWindowProperties with no logic of its own. Each property
 * keeps what is assigned, and nothing checks positions, sizes or the grid id against the window
 * type.
 */
using JALTEVIK.BusinessLogic.SystemMaintenance.Enums;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;

namespace JALTEVIK.BusinessLogic.SystemMaintenance
{
    public class WindowProperties : IWindowProperties
    {
        public long Id { get; set; }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public WindowType WindowType { get; set; }

        public long? SurveillanceGridId { get; set; }

        public System.Windows.WindowState WindowState { get; set; }
    }
}
