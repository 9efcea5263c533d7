// Stands in for a channel of an IP camera or DVR: a Main and a Sub stream (and one of the record
// stream type when that is another), and the records the device holds for the channel.
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.Entities.DeviceOriented;

namespace StandIn.Device
{
    [Serializable]
    public class StandInChannel : Channel
    {
        private readonly List<StandInStream> _streams = new List<StandInStream>();
        private readonly List<NetRecordFileInfo> _records = new List<NetRecordFileInfo>();

        public StandInChannel(IDevice device, long id, Guid channelGuid, string name, int channelNumber,
            StreamTypes recordStreamType)
        {
            CoupledDevice = device;
            Id = id;
            ChannelGuid = channelGuid;
            Name = name;
            ChannelNumber = channelNumber;
            RecordStreamType = recordStreamType;
            Status = ChannelStatuses.InUse;
            _streams.Add(new StandInStream(StreamTypes.Main));
            _streams.Add(new StandInStream(StreamTypes.Sub));
            if (recordStreamType != StreamTypes.Main && recordStreamType != StreamTypes.Sub)
            {
                _streams.Add(new StandInStream(recordStreamType));
            }
        }

        public override IStream RecordedStream
        {
            get { return _streams.First(stream => stream.StreamType == RecordStreamType); }
        }

        public override IEnumerable<IStream> Streams
        {
            get { return _streams; }
        }

        /// <summary>
        /// Adds a record to those the device holds for this channel.
        /// </summary>
        public void AddRecord(DateTime start, DateTime end)
        {
            lock (_records)
            {
                _records.Add(new NetRecordFileInfo(start, end));
            }
        }

        /// <summary>
        /// The held records that overlap the range (edges included), earliest first; each call
        /// gives new record objects.
        /// </summary>
        public override IEnumerable<PlayBackDeviceRecord> QueryRecordFiles(DateTime from, DateTime to)
        {
            lock (_records)
            {
                return _records.Where(record => record.StartTime <= to && record.EndTime >= from)
                    .OrderBy(record => record.StartTime)
                    .Select(record => new StandInPlayBackDeviceRecord(this, record, RecordedStream.FrameRate))
                    .ToList();
            }
        }

        /// <summary>
        /// Takes the key the channel row got when stored.
        /// </summary>
        public void SetId(long id)
        {
            Id = id;
        }

        internal void SetInitialized(bool isInitialized)
        {
            IsInitialized = isInitialized;
        }
    }
}
