namespace JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The StartupManager interface.
    /// </summary>
    public interface IStartupManager
    {
        /// <summary>
        /// The check app for errors.
        /// </summary>
        /// <returns>
        /// The errors collection, <see cref="IEnumerable{String}"/>.
        /// </returns>
        IEnumerable<string> CheckAppForErrors();
    }
}
