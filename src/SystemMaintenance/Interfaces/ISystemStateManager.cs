namespace JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    ///     The SystemStateManager interface.
    /// </summary>
    public interface ISystemStateManager
    {
        /// <summary>
        /// The save windows states.
        /// </summary>
        /// <param name="windowsProperties">
        /// The windows properties.
        /// </param>
        void SaveWindowsStates(IEnumerable<IWindowProperties> windowsProperties);

        /// <summary>
        /// The load windows states.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{IWindowProperties}"/>.
        /// </returns>
        IEnumerable<IWindowProperties> LoadWindowsStates();
    }
}
