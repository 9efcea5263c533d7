/*
 * Event data that names a channel, a record folder by name and the collection action applied to
 * it. Unlike the folder-collection variant, its properties stay publicly settable after
 * construction.
 */
using System;
using System.Collections.Specialized;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class RecordFolderEventArgs : EventArgs
    {
        public long ChannelId { get; set; }
        public string RecordFolderName { get; set; }
        public NotifyCollectionChangedAction Action { get; set; }

        public RecordFolderEventArgs(long channelId, string recordFolderName, NotifyCollectionChangedAction action)
        {
            ChannelId = channelId;
            RecordFolderName = recordFolderName;
            Action = action;
        }
    }
}
