using System;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// A video stream of a channel.
    /// </summary>
    public interface IStream
    {
        StreamTypes StreamType { get; }

        EncodeModes EncodeMode { get; }

        /// <summary>
        /// Frames per second.
        /// </summary>
        byte FrameRate { get; }

        /// <summary>
        /// Raised for each frame while there are subscribers; the frame buffer is valid only during
        /// the call.
        /// </summary>
        event EventHandler<FrameDataEventArgs> NewFrameData;
    }
}
