/*
 * Implements IChannel with inert values: every property except Name has a private setter that
 * nothing here calls, so each keeps its default, and the stream list and record queries always
 * come back empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace JALTEVIK.Entities.DeviceOriented.Fakes
{
    /// <summary>
    /// Sample channel for design use: a name and no device, streams or records.
    /// </summary>
    public class FakeChannel : IChannel
    {
        public long Id { get; private set; }
        public Guid ChannelGuid { get; private set; }
        public string Name { get; set; }
        public int ChannelNumber { get; private set; }
        /// <summary>
        /// Stays null, so code that follows CoupledDevice from this channel must cope with having
        /// no device.
        /// </summary>
        public IDevice CoupledDevice { get; private set; }
        public bool IsInitialized { get; private set; }
        public ChannelStatuses Status { get; private set; }
        public StreamTypes RecordStreamType { get; private set; }
        public IStream RecordedStream { get; private set; }

        public IEnumerable<IStream> Streams
        {
            get { return Enumerable.Empty<IStream>(); }
        }

        /// <summary>
        /// Ignores the range; any from and to give an empty sequence.
        /// </summary>
        public IEnumerable<PlayBackDeviceRecord> QueryRecordFiles(DateTime from, DateTime to)
        {
            return Enumerable.Empty<PlayBackDeviceRecord>();
        }
    }
}
