/*
 * Starts and stops manual recording on a channel for a set of watchers that share one controller
 * per channel. The nested manager hands out controllers keyed by channel id, creating one on first
 * request and adding each caller as a watcher. StartRecord opens an archive event through the
 * archive manager and notifies every watcher, and a stop closes that same event. A watcher's stop
 * request ends recording only if it is the sole watcher left, while ForceStopRecord and the
 * manager's StopAll end it regardless. The controller also passes the archive manager's
 * RecordStopped for its own channel on to the watchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Класс для ручного управления записью
    /// </summary>
    public class ManualRecordController : IManualRecordController
    {
        private readonly IChannel _channel;
        /// <summary>
        /// True between a started manual record and its stop; also cleared when the archive manager
        /// reports that this channel's record stopped.
        /// </summary>
        private bool _isRecStarted = false;

        private readonly List<IManualRecordWatcher> _manualRecordWatcherCollection = new List<IManualRecordWatcher>();
        private readonly IArchiveManager _archiveManager = null;
        /// <summary>
        /// The event opened by StartRecord; InternalStop sets its StopTime and hands the same
        /// object back to the archive manager.
        /// </summary>
        private ArchiveEvent _evnt = null;
        private readonly ISystemPerimeter _systemPerimeter = null;




        /// <summary>
        /// Private, so controllers are only created through the nested manager. The manager passes
        /// one archive manager to every controller, so the RecordStopped handler must filter by
        /// channel id.
        /// </summary>
        private ManualRecordController(IChannel channel, IArchiveManager archiveManager, ISystemPerimeter systemPerimeter)
        {
            _channel = channel;
            _archiveManager = archiveManager;
            _archiveManager.RecordStopped += _archiveManager_RecordStopped;
            _systemPerimeter = systemPerimeter;
        }


        void _archiveManager_RecordStopped(object sender, RecordEventArgs e)
        {
            if (e.ChannelId == _channel.Id)
            {
                // вызывается в случае мидннайта или окончания плана
                RaiseOnRecordStopped();
            }
        }

        // старт записи на канале
        public void StartRecord(IManualRecordWatcher watcher)
        {

            // A second start while recording is ignored, so only one archive event is open per
            // controller.
            if (_isRecStarted) return;

            // The stop time is left null until InternalStop fills it in.
            _evnt = new ArchiveEvent(_channel, DateTime.Now, null, API.RecordEventType.Manual);

            _archiveManager.ProcessEventStart(_evnt);
            _isRecStarted = true;
            // вызов события снаружи, чтобы обновить UI
            RaiseManualRecordStarted();
        }


        private void StartWatch(IManualRecordWatcher watcher)
        {
            _manualRecordWatcherCollection.Add(watcher);

        }

        public void StopWatch(IManualRecordWatcher watcher)
        {
            _manualRecordWatcherCollection.Remove(watcher);
        }



        /// <summary>
        /// Example: with watchers A and B, A's request only removes A; B's later request finds B as
        /// the sole watcher and stops the recording. With removeWatcher false the caller stays
        /// registered after the stop.
        /// </summary>
        public void StopRecordRequest(IManualRecordWatcher watcher, bool removeWatcher = true)
        {

            if ((_manualRecordWatcherCollection.Count == 1) && (object.ReferenceEquals(_manualRecordWatcherCollection.First(), watcher)))
            {
                InternalStop();
            }

            if (removeWatcher) StopWatch(watcher);

        }

        /// <summary>
        /// Stops regardless of how many watchers remain, and keeps them all registered.
        /// </summary>
        public void ForceStopRecord(IManualRecordWatcher watcher)
        {
            InternalStop();
        }

        // стоп записи на канале 
        private void InternalStop()
        {
            // Returns early when nothing is recording, so repeated stops close the event only
            // once.
            if (!_isRecStarted) return;
            _isRecStarted = false;
            _evnt.StopTime = DateTime.Now;
            _archiveManager.ProcessEventStop(_evnt);

            RaiseOnRecordStopped();

        }

        public bool IsRecorded()
        {
            return _isRecStarted;
        }

        private void RaiseManualRecordStarted()
        {
            foreach (IManualRecordWatcher watcher in _manualRecordWatcherCollection)
            {
                watcher.OnRecordStarted();
            }
        }

        private void RaiseOnRecordStopped()
        {
            // Cleared here as well because this path is also reached from the archive manager's
            // RecordStopped, where InternalStop has not run.
            _isRecStarted = false;
            foreach (IManualRecordWatcher watcher in _manualRecordWatcherCollection)
            {
                watcher.OnRecordStopped();

            }
        }



        /// <summary>
        /// Keeps one controller per channel id; every access to the dictionary is guarded by
        /// _lockObj.
        /// </summary>
        public sealed class ManualRecordControllerManager
        {
            private readonly IArchiveManager _archiveManager = null;

            private readonly ISystemPerimeter _systemPerimeter = null;

            private readonly object _lockObj = new object();
            private readonly Dictionary<long, ManualRecordController> _controllerCollection = new Dictionary<long, ManualRecordController>();

            public ManualRecordControllerManager(IArchiveManager archiveManager, ISystemPerimeter systemPerimeter)
            {
                _archiveManager = archiveManager;
                _systemPerimeter = systemPerimeter;
            }

            public void StopAll()
            {
                // Iterates under _lockObj, so a controller is not added during the enumeration.
                lock (_lockObj)
                {
                    foreach (KeyValuePair<long, ManualRecordController> keyValue in _controllerCollection)
                    {
                        keyValue.Value.InternalStop();
                    }
                }
            }

            /// <summary>
            /// Example: two callers for channel 7 get the same controller and both become its
            /// watchers; only the first call creates and registers it.
            /// </summary>
            public IManualRecordController GetManualRecordController(IChannel channel, IManualRecordWatcher watcher)
            {
                lock (_lockObj)
                {
                    if (_controllerCollection.ContainsKey(channel.Id))
                    {
                        _controllerCollection[channel.Id].StartWatch(watcher);
                        return _controllerCollection[channel.Id];
                    }
                    ManualRecordController controller = new ManualRecordController(channel, _archiveManager, _systemPerimeter);
                    controller.StartWatch(watcher);


                    _controllerCollection.Add(channel.Id, controller);

                    return controller;
                }
            }

        }
    }
}
