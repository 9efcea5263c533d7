using System;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Represents record folder.
    /// </summary>
    public interface IRecordFolder : ICloneable
    {
        /// <summary>
        /// Record folder id.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Path to the folder on a disk.
        /// </summary>
        string Path { get; set; }

        /// <summary>
        /// Folder limit.
        /// </summary>
        long MaxSize { get; set; }

        /// <summary>
        /// Indicates that folder exists.
        /// </summary>
        bool IsAccessible { get; set; }

     
    }
}
