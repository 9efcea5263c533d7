/*
 * Event data carrying one error message, fixed at construction.
 */
using System;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs {
    public class ArchivePackErrorEventArgs : EventArgs {
        /// <summary>
        /// Stored as passed; null or empty text is not rejected.
        /// </summary>
        public string Message { get; private set; }
        public ArchivePackErrorEventArgs(string message) {
            Message = message;
        }
    }
}
