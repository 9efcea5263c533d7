using System;
using JALTEVIK.BusinessLogic.Archive.Enums;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides methods to deal with record stream depending on specific condition (time, size and etc.).
    /// </summary>
    public interface IPackageRecordStrategy
    {
        /// <summary>
        /// Occures when new file started.
        /// </summary>
        event EventHandler<RecordFileInfoEventArgs> RecordFileStarted;

        /// <summary>
        /// Occurs when file is finished.
        /// </summary>
        event EventHandler<RecordFileInfoEventArgs> RecordFileFinished;

        /// <summary>
        /// Occurs at the end of a new data block receiving.
        /// </summary>
        event EventHandler<EventArgs> NewPortionRecorded;

        /// <summary>
        /// Refers Entities.Stream class and provides necessary information to deal with object that we are recording.
        /// </summary>
        IStream RecordableStream { get; }

        /// <summary>
        /// Starts data recording.
        /// </summary>
        void StartRecord();

        /// <summary>
        /// Stops data recording.
        /// </summary>
        void StopRecord();

        /// <summary>
        /// Gets or sets the size of package that will be produced in future at a recording process.
        /// </summary>
        /// <remarks>
        /// In the case where recording is already started, it isn't clear when new package size is applied to.
        /// </remarks>
        long PrefferedPackageSize { get; set; }

        /// <summary>
        /// Indicates whether recording is running.
    	/// </summary>
		bool IsRunning { get; }
    }
}
