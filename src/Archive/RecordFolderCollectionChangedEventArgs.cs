/*
 * Event data that pairs a record folder with the collection action applied to it, such as an add
 * or a remove. Both are set in the constructor and cannot be set from outside.
 */
using System;
using System.Collections.Specialized;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class RecordFolderCollectionChangedEventArgs : EventArgs
    {
        public IRecordFolder RecordFolder { get; private set; }

        public NotifyCollectionChangedAction Action { get; private set; }

        public RecordFolderCollectionChangedEventArgs(NotifyCollectionChangedAction action, IRecordFolder recordFolder)
        {
            RecordFolder = recordFolder;
            Action = action;
        }
    }
}
