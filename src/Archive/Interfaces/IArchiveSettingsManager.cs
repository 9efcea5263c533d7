using JALTEVIK.BusinessLogic.Archive.ChannelManagers;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides methods to manage managers of record folders (<see cref="RecordFolderManager"/>).
    /// </summary>
    public interface IArchiveSettingsManager
    {
        /// <summary>
        /// Adds additional handlers to the <see cref="ArchiveSettingsManager"/>.
        /// </summary>
        void AddManagerHandlers();

        /// <summary>
        /// Checks whether record folders are available and updates their accessibility flags.
        /// </summary>
        void UpdateRecordFoldersAvailability();

        /// <summary>
        /// Checks that each record folder from the collection of record folders is available.
        /// </summary>
        /// <returns>Returns true if all record folders are available, and false in other cases. Also returns false if collection is empty.</returns>
        bool AreAllRecordFoldersAvailable();

        /// <summary>
        /// Processes record folders that have inaccessibility flag: adds channels of a such record folders into a common record folders 
        /// and processes collection of empty record folders (deletes this favorite record folders and changes record channel settings).
        /// </summary>
        void ProcessRecordFoldersAvailabilityErrors();
    }
}
