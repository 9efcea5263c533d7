using System;

namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// Progress of a record download.
    /// </summary>
    public class DownloadProgressUpdatedEventArgs : EventArgs
    {
        public DownloadProgressUpdatedEventArgs(int percent)
        {
            Percent = percent;
        }

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int Percent { get; private set; }
    }
}
