using JALTEVIK.BusinessLogic.SystemMaintenance.Enums;

namespace JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces
{
    /// <summary>
    /// Position, size and state of a window, restored at the next start.
    /// </summary>
    public interface IWindowProperties
    {
        long Id { get; set; }

        double Left { get; set; }

        double Top { get; set; }

        double Height { get; set; }

        double Width { get; set; }

        WindowType WindowType { get; set; }

        /// <summary>
        /// The grid a surveillance window shows; null for other windows.
        /// </summary>
        long? SurveillanceGridId { get; set; }

        System.Windows.WindowState WindowState { get; set; }
    }
}
