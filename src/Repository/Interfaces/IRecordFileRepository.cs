using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Storage of record files.
    /// </summary>
    public interface IRecordFileRepository : IRepository<IRecordFile>
    {
        /// <summary>
        /// Find record by file name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        IRecordFile FindByName(string name);

        /// <summary>
        /// Record files located in the given folder path.
        /// </summary>
        IEnumerable<IRecordFile> GetFilesByFolder(string path);

        /// <summary>
        /// Gets entities from DB with condition that (IRecordFile)entity.StopRecord == null.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IRecordFile> GetEntitiesWithNullStopRecord();

        /// <summary>
        /// Returns the concrete RecordFile type, not IRecordFile.
        /// </summary>
        IEnumerable<RecordFile> GetRecordFiles();

        /// <summary>
        /// Number of stored record files.
        /// </summary>
        int GetRecordFilesCount();
    }
}
