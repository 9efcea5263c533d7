using System;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides methods to deal with record to archive.
    /// </summary>
    public interface IRecordService
    {
        /// <summary>
        /// Occures when new file started.
        /// </summary>
        event EventHandler<RecordFileInfoEventArgs> RecordFileStarted;

        /// <summary>
        /// Occurs at the end of a new data block receiving.
        /// </summary>
        event EventHandler<EventArgs> NewPortionRecorded;

        /// <summary>
        /// Raised when there is no space left to record.
        /// </summary>
        event EventHandler<EventArgs> NoAvailableSpace;
        
        /// <summary>
        /// Starts record.
        /// </summary>
        /// <param name="channel">Channel.</param>
        /// <returns>Retrieves record file.</returns>
        IRecordFile StartRecord(IChannel channel);

        /// <summary>
        /// Stops record.
        /// </summary>
        /// <param name="channel">Channel.</param>
        void StopRecord(IChannel channel);

        /// <summary>
        /// Number of devices being recorded now.
        /// </summary>
        int RecordingDevicesCount { get; }

        /// <summary>
        /// Returns true if recordthreads contains active thread with specified channel id.
        /// </summary>
        bool IsRecording(long channelId);

        /// <summary>
        /// Returns record file.
        /// </summary>
        IRecordFile GetRecordFile(long channelId);

        /// <summary>
        /// Raised when recording of a channel stops.
        /// </summary>
        event EventHandler<RecordEventArgs> RecordStopped;

        /// <summary>
        /// Occurs when channels record status is changed.
        /// </summary>
        event EventHandler<ChannelRecordStatusChangedEventArgs> ChannelRecordStatusChanged;
    }
}
