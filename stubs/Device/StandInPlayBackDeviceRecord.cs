// Stands in for a record held by an IP camera or DVR and its download through the vendor SDK:
// a download writes blank MJPEG frames for the span at the frame rate to "<name>.rva" on a
// background task, reports progress in tenths and then completes once.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using NLog;

namespace StandIn.Device
{
    public class StandInPlayBackDeviceRecord : PlayBackDeviceRecord
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly byte _frameRate;
        private CancellationTokenSource _cancellation;

        public StandInPlayBackDeviceRecord(IChannel channel, NetRecordFileInfo recordFileInfo, byte frameRate)
        {
            CoupledChannel = channel;
            NetRecordFileInfo = recordFileInfo;
            DeviceVendorType = channel.CoupledDevice.Vendor.Id;
            _frameRate = frameRate;
        }

        /// <summary>
        /// Downloads the part of the record that lies between start and end.
        /// </summary>
        public override void DownloadByTime(DateTime start, DateTime end, string fileName)
        {
            Download(start > NetRecordFileInfo.StartTime ? start : NetRecordFileInfo.StartTime,
                end < NetRecordFileInfo.EndTime ? end : NetRecordFileInfo.EndTime, fileName);
        }

        public override void ExportFile(string fileName)
        {
            ExportFileName = fileName;
            Download(NetRecordFileInfo.StartTime, NetRecordFileInfo.EndTime, fileName);
        }

        /// <summary>
        /// Stops a running download; it then raises no completion.
        /// </summary>
        public override void StopDownload()
        {
            var cancellation = _cancellation;
            if (cancellation != null)
            {
                cancellation.Cancel();
            }
        }

        private void Download(DateTime from, DateTime to, string fileName)
        {
            TemporaryFileName = fileName + ".rva";
            var cancellation = new CancellationTokenSource();
            _cancellation = cancellation;
            var path = TemporaryFileName;
            // At least one frame, as a device gives the frame at the start of any span.
            var frames = Math.Max(1, (int)((to - from).TotalSeconds * _frameRate));
            Task.Run(() => Write(path, frames, cancellation.Token));
        }

        private void Write(string path, int frames, CancellationToken token)
        {
            try
            {
                var frame = BlankMjpegFrame.Bytes;
                using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    for (var i = 1; i <= frames; i++)
                    {
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                        file.Write(frame, 0, frame.Length);
                        if (i * 10 / frames != (i - 1) * 10 / frames)
                        {
                            OnDownloadProgressUpdated(i * 100 / frames);
                        }
                    }
                }
                if (!token.IsCancellationRequested)
                {
                    OnDownloadCompleted();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Download of {0} failed", path);
            }
        }
    }
}
