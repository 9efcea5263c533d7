/*
 * Event data: RecordEventArgs carries a channel id, and RecordFileInfoEventArgs carries a channel
 * with one of its record files.
 */
using System;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class RecordEventArgs : EventArgs
    {
        public long ChannelId { get; set; }
    }

    public sealed class RecordFileInfoEventArgs : EventArgs
    {
        public IChannel Channel { get; set; }
        public IRecordFile RecordFile { get; set; }
    }
}
