using System;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Tells that a channel started or stopped recording.
    /// </summary>
    public class ChannelRecordStatusChangedEventArgs : EventArgs
    {
        public long ChannelId { get; private set; }
        public bool IsRecording { get; private set; }

        public ChannelRecordStatusChangedEventArgs(long channelId, bool isRecording)
        {
            ChannelId = channelId;
            IsRecording = isRecording;
        }
    }
}
