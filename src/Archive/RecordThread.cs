/*
 * Runs one channel's recording loop on its own thread. Whenever the package strategy is not
 * recording, it asks the cleaner to free room for one package in the channel's record folder. If
 * enough space is freed, it starts a new recording. If not, it raises NoAvailableSpace and retries
 * after a second. Call Start once, then Stop to end the loop and Join to wait for the thread to
 * exit.
 */
using System;
using System.Threading;
using NLog;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive
{
    internal sealed class RecordThread : IRecordThread

    {
        private const long PACKAGE_SIZE_OVERHEAD = 1048576; // 1M
        private const long RETRY_CLEAN_DELAY = 1000; // 1 second

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly Thread _thread;

        /// <summary>
        /// Volatile so the worker loop sees a flag set by Stop on another thread.
        /// </summary>
        private volatile bool _stop;

        public RecordThread(IChannel channel, IArchiveSettings archiveSettings, IArchiveCleaner archiveCleaner, IPackageRecordStrategy packageRecordStrategy, IRecordService recordService)
        {
            ThrowIfArgumentNull(channel, "stream is null");
            ThrowIfArgumentNull(archiveSettings, "archiveSettings is null");
            ThrowIfArgumentNull(archiveCleaner, "archiveCleaner is null");
            ThrowIfArgumentNull(packageRecordStrategy, "packageRecordStrategy is null");
            ThrowIfArgumentNull(recordService, "recordService is null");

            Channel = channel;

            ArchiveSettings = archiveSettings;
            PackageRecordStrategy = packageRecordStrategy;
            RecordService = recordService;
            ArchiveCleaner = archiveCleaner;

            // The thread is only created here and is not started until Start; a Thread cannot be
            // started twice.
            _thread = new Thread(Run);
        }

        public IChannel Channel { get; private set; }

        public IArchiveSettings ArchiveSettings   { get; private set; }
        public IPackageRecordStrategy PackageRecordStrategy { get; private set; }
        public IRecordService RecordService { get; private set; }
        public IArchiveCleaner ArchiveCleaner { get; set; }

        public void Start()
        {
            _thread.Start();
        }

        public void Stop()
        {
            // The flag is set before StopRecord, so once the strategy stops running the loop exits
            // instead of starting another package.
            _stop = true;
            PackageRecordStrategy.StopRecord();
        }

        public void Join()
        {
            _thread.Join();
        }

        public bool IsAlive
        {
            get { return _thread.IsAlive; }
        }

        private void Run()
        {
            // Nothing in the loop waits while the strategy is running, so IsRunning is checked
            // again at once on each pass.
            while (!_stop)
            {
                if (!PackageRecordStrategy.IsRunning)
                {
                    var recordFolder = ArchiveSettings.GetRecordFolder(Channel.Id);
                    var size = ArchiveSettings.PackageSize;
                    // Clean returns the free space left after cleaning. For example, with a 100 MB
                    // package size and 80 MB free, the event fires, the thread sleeps 1 second and
                    // cleaning is tried again.
                    var freeSpace = ArchiveCleaner.Clean(recordFolder, size);

                    if (freeSpace < size)
                    {
                        OnNoAvailabaleSpace(Channel);
                        Thread.Sleep(TimeSpan.FromMilliseconds(RETRY_CLEAN_DELAY));
                        continue;
                    }
                    PackageRecordStrategy.StartRecord();
                }
            }

            // Once the loop ends, the thread drops its reference to the record service.
            RecordService = null;
        }


        private static void ThrowIfArgumentNull(object arg, string message)
        {
            if (arg == null)
                throw new ArgumentNullException("arg", message);
        }

        public event EventHandler<RecordThreadEventArgs> NoAvailableSpace;

        private void OnNoAvailabaleSpace(IChannel channel)
        {
            // Copying the handler to a local keeps a subscriber removed on another thread from
            // leaving a null delegate between the check and the call.
            var eventHandler = NoAvailableSpace;
            if (eventHandler != null)
                eventHandler(this, new RecordThreadEventArgs {Channel = channel});
        }
    }

    public class RecordThreadEventArgs : EventArgs
    {
        public IChannel Channel { get; set; }
    }
}
