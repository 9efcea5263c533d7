// Stands in for a video stream of an IP camera or DVR channel: while NewFrameData has subscribers,
// a background thread raises it FrameRate times a second with a blank MJPEG frame.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace StandIn.Device
{
    [Serializable]
    public class StandInStream : IStream
    {
        private readonly object _lock = new object();
        [NonSerialized]
        private EventHandler<FrameDataEventArgs> _newFrameData;
        [NonSerialized]
        private ManualResetEvent _stopFrames;

        public StandInStream(StreamTypes streamType)
        {
            StreamType = streamType;
        }

        public StreamTypes StreamType { get; private set; }

        public EncodeModes EncodeMode
        {
            get { return EncodeModes.Mjpeg; }
        }

        /// <summary>
        /// 25, the rate at which ffmpeg reads raw MJPEG, so recorded and downloaded frames keep their time.
        /// </summary>
        public byte FrameRate
        {
            get { return 25; }
        }

        /// <summary>
        /// The first subscriber starts the frames, the last one to leave stops them.
        /// </summary>
        public event EventHandler<FrameDataEventArgs> NewFrameData
        {
            add
            {
                lock (_lock)
                {
                    _newFrameData += value;
                    if (_stopFrames == null)
                    {
                        _stopFrames = new ManualResetEvent(false);
                        new Thread(RaiseFrames) { IsBackground = true, Name = "StandInStream" }.Start(_stopFrames);
                    }
                }
            }
            remove
            {
                lock (_lock)
                {
                    _newFrameData -= value;
                    if (_newFrameData == null && _stopFrames != null)
                    {
                        _stopFrames.Set();
                        _stopFrames = null;
                    }
                }
            }
        }

        private void RaiseFrames(object state)
        {
            var stopFrames = (ManualResetEvent)state;
            var frame = BlankMjpegFrame.Bytes;
            while (!stopFrames.WaitOne(1000 / FrameRate))
            {
                var handler = _newFrameData;
                if (handler == null)
                {
                    continue;
                }
                // The frame stays pinned while the handlers copy it.
                var pin = GCHandle.Alloc(frame, GCHandleType.Pinned);
                try
                {
                    handler(this, new FrameDataEventArgs(pin.AddrOfPinnedObject(), (uint)frame.Length));
                }
                finally
                {
                    pin.Free();
                }
            }
            stopFrames.Dispose();
        }
    }
}
