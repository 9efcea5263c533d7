/*
 * Abstract base for device channels. It holds identity, number, owning device, status and record
 * stream type, which only derived classes can set. Derived classes supply the recorded stream, the
 * list of all streams, and a search for recordings kept on the device within a time range.
 */
using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.Entities.DeviceOriented;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// Base of the device channels. Timed stops of alarm recordings act only on channels derived
    /// from it.
    /// </summary>
    [Serializable]
    public abstract class Channel : IChannel
    {
        public long Id { get; protected set; }

        public Guid ChannelGuid { get; protected set; }

        public string Name { get; protected set; }

        public int ChannelNumber { get; protected set; }

        /// <summary>
        /// Set by the derived class; the base neither sets nor checks it.
        /// </summary>
        public IDevice CoupledDevice { get; protected set; }

        public bool IsInitialized { get; protected set; }

        public ChannelStatuses Status { get; protected set; }

        public StreamTypes RecordStreamType { get; protected set; }

        public abstract IStream RecordedStream { get; }

        public abstract IEnumerable<IStream> Streams { get; }

        public abstract IEnumerable<PlayBackDeviceRecord> QueryRecordFiles(DateTime from, DateTime to);
    }
}
