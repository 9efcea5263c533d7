using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Questioning that each archive event is a continuous record from the beginning of the event to its end.
    /// </summary>
    public interface IArchiveEvent
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Channel identifier.
        /// </summary>
        long ChannelId { get; set; }

        /// <summary>
        /// Event type identifier.
        /// </summary>
        API.RecordEventType EventType { get; set; }

        /// <summary>
        /// Start time from which event begins.
        /// </summary>
        DateTime StartTime { get; set; }

        /// <summary>
        /// End timestamp. If event is single it stores value null.
        /// </summary>
        DateTime? StopTime { get; set; }

        /// <summary>
        /// Permanent event guid. Here is the guid of SdkWrapper.Event class which is the base class for all events.
        /// </summary>
        Guid ExternalEvent { get; set; }

        /// <summary>
        /// List of RecordFile which belongs to this event.
        /// </summary>
        IList<IRecordFile> RecordFiles { get; set; }
    }
}
