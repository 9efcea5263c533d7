using System;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides methods to deal with record thread. Record is stopped if a channel which corresponds to the 
    /// record thread has inactive state.
    /// </summary>
    public interface IRecordThread
    {
        /// <summary>
        /// Provide methods to deal with record thread logic.
        /// </summary>
        IPackageRecordStrategy PackageRecordStrategy { get; }

        /// <summary>
        /// Starts thread.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops thread. The record also will stop after that.
        /// </summary>
        void Stop();

        /// <summary>
        /// Provides methods to wait for thread exit.
        /// </summary>
        void Join();

        /// <summary>
        /// Provides flag to determine whether thread running.
        /// </summary>
        bool IsAlive { get; }

        /// <summary>
        /// Provides channel corresponding to the thread.
        /// </summary>
        IChannel Channel { get; }

        /// <summary>
        /// Raised by the record thread when it cannot find space to write; the event args identify
        /// the thread.
        /// </summary>
        event EventHandler<RecordThreadEventArgs> NoAvailableSpace;
    }
}
