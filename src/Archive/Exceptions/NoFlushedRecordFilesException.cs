using System;

namespace JALTEVIK.BusinessLogic.Archive.Exceptions
{
    /// <summary>
    /// No record file of an archive event to be exported has been flushed to disk yet.
    /// </summary>
    public class NoFlushedRecordFilesException : Exception
    {
        public NoFlushedRecordFilesException(string message)
            : base(message)
        {
        }
    }
}
