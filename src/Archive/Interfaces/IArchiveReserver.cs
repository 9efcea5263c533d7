using System.Timers;
using JALTEVIK.BusinessLogic.Archive.Enums;
using JALTEVIK.Utils;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides method to allocate a space on record folders. 
    /// </summary>
    public interface IArchiveReserver
    {
        /// <summary>
        /// Allocates space on all record folders.
        /// </summary>
        void Reserve();

        /// <summary>
        /// Allocates space on specified record folder.
        /// </summary>
        /// <param name="recordFolder">Record Folder.</param>
        void Reserve(IRecordFolder recordFolder);
    }
}
