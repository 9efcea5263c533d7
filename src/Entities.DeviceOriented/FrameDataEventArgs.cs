using System;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// One frame of a stream. Buffer points to memory that is valid only during the event call.
    /// </summary>
    public class FrameDataEventArgs : EventArgs
    {
        public FrameDataEventArgs(IntPtr buffer, uint bufferSize)
        {
            Buffer = buffer;
            BufferSize = bufferSize;
        }

        public IntPtr Buffer { get; private set; }

        /// <summary>
        /// Size of the frame in bytes.
        /// </summary>
        public uint BufferSize { get; private set; }
    }
}
