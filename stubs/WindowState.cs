// Stands in for WPF's System.Windows.WindowState enum (same names and values), which .NET on
// Linux does not have.
namespace System.Windows
{
    public enum WindowState
    {
        Normal = 0,
        Minimized = 1,
        Maximized = 2
    }
}
