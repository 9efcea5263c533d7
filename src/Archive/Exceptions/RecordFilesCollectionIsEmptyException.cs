using System;

namespace JALTEVIK.BusinessLogic.Archive.Exceptions
{
    /// <summary>
    /// An archive event to be exported has no record files.
    /// </summary>
    public class RecordFilesCollectionIsEmptyException : Exception
    {
        public RecordFilesCollectionIsEmptyException(string message)
            : base(message)
        {
        }
    }
}
