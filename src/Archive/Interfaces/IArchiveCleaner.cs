using System.Collections.Generic;
using System.Threading;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides methods to deal with cleaning of an archive.
    /// </summary>
    public interface IArchiveCleaner
    {
        /// <summary>
        /// Deletes records to free the specified size from all the archive packages. At first, it deletes records that are removed by the ring (RemovedByRing is set), 
        /// and only after that it deletes chronologically the oldest records that are left. In any case it cannot delete records which are being recorded now as
        /// the IsRemoved flag and 'DelFileTime' properties are not set for such records.
        /// </summary>
        /// <param name="size">The size to be freed.</param>
        long Clean(long size);

        /// <summary>
        /// Deletes records that are older than specified days count.
        /// </summary>
        /// <param name="daysCount">The number of days from first day record that must be deleted.</param>
        long Clean(int daysCount);

        /// <summary>
        /// Deletes records from a special package to free desired size. At first, it deletes records that are removed by the ring (RemovedByRing is set), 
        /// and only after that it deletes chronologically the oldest records that are left. In any case it cannot delete records which are being recorded now as
        /// the IsRemoved flag and 'DelFileTime' properties are not set for such records.
        /// </summary>
        /// <param name="recordFolder">The package whose records must be deleted.</param>
        /// <param name="size">The size to be freed.</param>
        long Clean(IRecordFolder recordFolder, long size);

        /// <summary>
        /// Gets free space on the drive.
        /// </summary>
        /// <returns>Free space in bytes.</returns>
        long GetFreeSpace();

        /// <summary>
        /// Gets free space on the drive where the specified archive package is located.
        /// </summary>
        /// <param name="recordFolder">Record Folder.</param>
        /// <returns>Free space in bytes. If record folder isn't accessible returns -1.</returns>
        long GetFreeSpace(IRecordFolder recordFolder);

        /// <summary>
        /// Runs thread for clean removed by ring files.
        /// </summary>
        void StartCleanEventRemovedByRing();
        
        /// <summary>
        /// Returns record files whose data file is missing on disk; the cancellation token and
        /// progress callback let the scan be stopped and reported.
        /// </summary>
        IEnumerable<IRecordFile> FindNonExistentRecordFiles(CancellationToken cancellationToken, ArchiveCleaner.FVerifyRecordFilesProgress verifyRecordFilesProgress);

        /// <summary>
        /// Deletes the given record files found missing on disk and returns a string per deleted
        /// item; pass the result of FindNonExistentRecordFiles as removedRecordFiles.
        /// </summary>
        IEnumerable<string> DeleteNonExistentRecordFiles(CancellationToken cancellationToken, ArchiveCleaner.FVerifyRecordFilesProgress verifyRecordFilesProgress, IEnumerable<IRecordFile> removedRecordFiles);
    }
}
