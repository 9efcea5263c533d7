using System;
using System.Globalization;

namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// A record held by a device, found by IChannel.QueryRecordFiles. A download runs
    /// asynchronously: it reports progress, then raises DownloadCompleted once; StopDownload ends
    /// it without completion.
    /// </summary>
    public abstract class PlayBackDeviceRecord
    {
        public IChannel CoupledChannel { get; protected set; }

        public NetRecordFileInfo NetRecordFileInfo { get; protected set; }

        /// <summary>
        /// Id of the device's vendor (see JALTEVIK.API.Vendor).
        /// </summary>
        public long DeviceVendorType { get; protected set; }

        /// <summary>
        /// The file the raw data is downloaded to.
        /// </summary>
        public string TemporaryFileName { get; protected set; }

        /// <summary>
        /// The name given to ExportFile.
        /// </summary>
        public string ExportFileName { get; protected set; }

        public event EventHandler<DownloadProgressUpdatedEventArgs> DownloadProgressUpdated;

        public event EventHandler DownloadCompleted;

        /// <summary>
        /// Downloads the part of the record between start and end.
        /// </summary>
        public abstract void DownloadByTime(DateTime start, DateTime end, string fileName);

        /// <summary>
        /// Downloads the whole record.
        /// </summary>
        public abstract void ExportFile(string fileName);

        public abstract void StopDownload();

        protected void OnDownloadProgressUpdated(int percent)
        {
            var handler = DownloadProgressUpdated;
            if (handler != null)
            {
                handler(this, new DownloadProgressUpdatedEventArgs(percent));
            }
        }

        protected void OnDownloadCompleted()
        {
            var handler = DownloadCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Identifies the record within its channel by its time span; used as a key.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyyMMddHHmmss.fff}-{1:yyyyMMddHHmmss.fff}",
                NetRecordFileInfo.StartTime, NetRecordFileInfo.EndTime);
        }
    }
}
