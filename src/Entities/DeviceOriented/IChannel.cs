using System;
using System.Collections.Generic;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// A video channel of a device. One instance stands for one channel, since channels are
    /// compared by reference and used as dictionary keys.
    /// </summary>
    public interface IChannel
    {
        /// <summary>
        /// Key of the channel row in the database.
        /// </summary>
        long Id { get; }

        Guid ChannelGuid { get; }

        string Name { get; }

        int ChannelNumber { get; }

        IDevice CoupledDevice { get; }

        /// <summary>
        /// True once the device is connected and the channel can give frames.
        /// </summary>
        bool IsInitialized { get; }

        ChannelStatuses Status { get; }

        /// <summary>
        /// The stream type chosen for recording.
        /// </summary>
        StreamTypes RecordStreamType { get; }

        /// <summary>
        /// The stream whose frames are written to the archive.
        /// </summary>
        IStream RecordedStream { get; }

        IEnumerable<IStream> Streams { get; }

        /// <summary>
        /// Lists the records the device holds that overlap the given time range.
        /// </summary>
        IEnumerable<PlayBackDeviceRecord> QueryRecordFiles(DateTime from, DateTime to);
    }
}
