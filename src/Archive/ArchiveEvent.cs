/*
 * Holds one archived recording event: its channel, event type, start and optional stop time, an
 * optional external Guid and the record files that carry its video. It is built either from a
 * data-layer event row, whose record_file rows are each wrapped in RecordFile, or from a channel,
 * a time window and an event type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class ArchiveEvent : IArchiveEvent
    {
        #region ctor
        public ArchiveEvent(Data.@event eventParam)
        {
            Id = eventParam.id;
            ChannelId = eventParam.channel_id;
            EventType = (API.RecordEventType) eventParam.event_type_id;
            StartTime = eventParam.start_time;
            StopTime = eventParam.stop_time;
            // A null or empty external_event maps to Guid.Empty; any other text must parse as a
            // Guid, or Guid.Parse throws FormatException.
            ExternalEvent = string.IsNullOrEmpty(eventParam.external_event) ? Guid.Empty : Guid.Parse(eventParam.external_event);

            // The wrapped files replace the initial empty list, so this event holds its own list
            // rather than the data row's collection.
            RecordFiles = eventParam.record_file.Select(rf => new RecordFile(rf)).Cast<IRecordFile>().ToList();
        }

        /// <summary>
        /// Id stays 0, ExternalEvent stays Guid.Empty and RecordFiles stays the initial empty list
        /// until a caller fills them.
        /// </summary>
        public ArchiveEvent(Entities.DeviceOriented.IChannel channel, DateTime startTime, DateTime? stopTime, API.RecordEventType recordEventType)
        {
            EventType = recordEventType;
            ChannelId = channel.Id;
            StartTime = startTime;
            StopTime = stopTime;
        }
        public ArchiveEvent(Entities.DeviceOriented.IChannel channel, DateTime startTime, DateTime? stopTime, API.RecordEventType recordEventType, Guid externalEvent)
            : this(channel, startTime, stopTime, recordEventType)
        {
            ExternalEvent = externalEvent;
        }

        public ArchiveEvent()
        {
        }
        #endregion

        #region Public Properties
        public long Id { get; set; }
        public long ChannelId { get; set; }

        /// <summary>
        /// Starts empty so events built without a data row still have a usable collection; the
        /// setter can replace it with any list, including null.
        /// </summary>
        private IList<IRecordFile> _recordFiles = new List<IRecordFile>();

        public API.RecordEventType EventType { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? StopTime { get; set; }
        public Guid ExternalEvent { get; set; }

        public IList<IRecordFile> RecordFiles { get { return _recordFiles; } set { _recordFiles = value; } }
        #endregion
    }
}
