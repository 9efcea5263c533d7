/*
 * Turns an event-driven record download into a blocking call. Execute starts the download on a
 * long-running task, then blocks on a completion source that record and device events resolve. A
 * completed download sets true; a device leaving Ready stops the download and sets a
 * lost-connection exception; a cancellation seen on a progress event calls Stop, which marks the
 * completion canceled. Whichever outcome is set first stands, because every later Try call is
 * ignored. The event handlers stay attached only while the background work runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JALTEVIK.BusinessLogic.SystemPerimeter;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    public class DownloadingRecord
    {
        /// <summary>
        /// The single outcome shared by Execute, the event handlers and Stop.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskCompletionSource;
        private readonly PlayBackDeviceRecord _record;
        private readonly String _name;
        private readonly DateTime _dateStart;
        private readonly DateTime _dateEnd;
        private readonly Boolean _isDownloadedByTime;
        /// <summary>
        /// Owned by the caller and checked only when progress arrives. The source below is created
        /// per instance and is cancelled by Stop or by a device status change.
        /// </summary>
        private readonly CancellationTokenSource _parentCancellationTokenSource;
        private readonly CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// A public delegate field rather than an event, so callers can also assign or invoke it
        /// directly. It is invoked from inside the record's progress handler.
        /// </summary>
        public EventHandler<DownloadProgressUpdatedEventArgs> OnDownloadProgress;

        /// <summary>
        /// Without a time range, ExecuteInternal exports the whole file under this name.
        /// </summary>
        public DownloadingRecord(PlayBackDeviceRecord record, String name, CancellationTokenSource parentCancellationTokenSource)
        {
            _record = record;
            _name = name;
            _parentCancellationTokenSource = parentCancellationTokenSource;
            _cancellationTokenSource = new CancellationTokenSource();
            _taskCompletionSource = new TaskCompletionSource<Boolean>();
        }

        public DownloadingRecord(PlayBackDeviceRecord record, String name, DateTime dateStart, DateTime dateEnd, CancellationTokenSource parentCancellationTokenSource)
            : this(record, name, parentCancellationTokenSource)
        {
            _dateStart = dateStart;
            _dateEnd = dateEnd;
            _isDownloadedByTime = true;
        }

        /// <summary>
        /// Blocks the caller until the completion source is resolved. Result returns true or false,
        /// or throws AggregateException when the completion is canceled or faulted.
        /// </summary>
        public Boolean Execute()
        {
            Task.Factory.StartNew(ExecuteInternal, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            return _taskCompletionSource.Task.Result;
        }

        public void Stop()
        {
            _record.StopDownload();

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
            }

            if (_taskCompletionSource != null)
            {
                // A completion already set (completed, disconnected or stopped) stays as it is.
                _taskCompletionSource.TrySetCanceled();
            }
        }

        private void ExecuteInternal()
        {
            try
            {
                _record.DownloadProgressUpdated += DownloadedRecordOnDownloadProgressUpdated;
                _record.DownloadCompleted += DownloadedRecordOnDownloadCompleted;
                _record.CoupledChannel.CoupledDevice.DeviceStatusChanged += CoupledDevice_DeviceStatusChanged;
                if (_isDownloadedByTime)
                {
                    _record.DownloadByTime(_dateStart, _dateEnd, _name);
                }
                else
                {
                    _record.ExportFile(_name);
                }

                // Keeps the background task alive until an outcome is set. Wait throws when that
                // outcome is canceled or faulted, which leads into the catch below.
                _taskCompletionSource.Task.Wait();
            }
            catch (Exception)
            {
                // A canceled completion has no Exception, so it falls through to the TrySetResult
                // below, which fails and lets the task end quietly. A lost connection is rethrown
                // inside the background task.
                if (_taskCompletionSource.Task.Exception != null)
                {
                    foreach (var innerExc in _taskCompletionSource.Task.Exception.InnerExceptions)
                    {
                        var ex = innerExc as BuilderException.DownloadedLostConnectionException;
                        if (ex != null)
                        {
                            _taskCompletionSource.TrySetResult(false);
                            throw ex;
                        }
                    }
                    return;
                }
                // A failure before anything completed the download sets the result to false and is
                // rethrown.
                if (_taskCompletionSource.TrySetResult(false))
                {
                    throw;
                }
            }
            finally
            {
                // Detaching here stops later record or device events from reaching this instance
                // after the work has finished.
                _record.DownloadProgressUpdated -= DownloadedRecordOnDownloadProgressUpdated;
                _record.DownloadCompleted -= DownloadedRecordOnDownloadCompleted;
                _record.CoupledChannel.CoupledDevice.DeviceStatusChanged -= CoupledDevice_DeviceStatusChanged;
            }
        }

        public void CoupledDevice_DeviceStatusChanged(object sender, DeviceStatusChangedEventArgs e)
        {
            // Any status other than Ready ends the download as a lost connection. An outcome
            // already set is left unchanged by TrySetException.
            if (e.DeviceStatus != DeviceStatuses.Ready)
            {
                _record.StopDownload();
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel(false);
                }

                _taskCompletionSource.TrySetException(new BuilderException.DownloadedLostConnectionException());
            }
        }
        private void DownloadedRecordOnDownloadCompleted(object sender, EventArgs eventArgs)
        {
            _taskCompletionSource.TrySetResult(true);
        }

        /// <summary>
        /// Cancellation is polled only here, so a download that reports no progress does not notice
        /// a cancelled parent. Progress is still forwarded after a Stop.
        /// </summary>
        private void DownloadedRecordOnDownloadProgressUpdated(object sender, DownloadProgressUpdatedEventArgs e)
        {
            try
            {
                if (_parentCancellationTokenSource != null)
                {
                    _parentCancellationTokenSource.Token.ThrowIfCancellationRequested();
                }
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();
                }
            }
            catch (OperationCanceledException)
            {
                Stop();
            }

            if (OnDownloadProgress != null)
            {
                OnDownloadProgress(this, e);
            }
        }
    }
}
