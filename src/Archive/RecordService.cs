/*
 * Manages per-channel recording. StartRecord builds a record thread with a package strategy from
 * the providers, subscribes to their events and starts it; StopRecord stops and unsubscribes it
 * once every start has a matching stop. Threads and start counts are keyed by a device-and-channel
 * string, while each channel's current record file is kept by channel Id as the strategy reports
 * files starting and finishing. Strategy and thread events are raised again as this service's own
 * events, with the service as sender, and _lock guards the maps in StartRecord, StopRecord,
 * IsRecording, GetRecordFile and the file handlers.
 */
namespace JALTEVIK.BusinessLogic.Archive
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Linq;

	using NLog;

	using Entities.DeviceOriented;
	using SystemLog;
	using Interfaces;
	using Security;

	public class RecordService : IRecordService, IDisposable
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		// Fields
		private readonly IDictionary<long, IRecordFile> _recordFiles = new Dictionary<long, IRecordFile>();
		/// <summary>
		/// Keyed by GenerateThreadKey, so there is one thread per device-and-channel pair, not per
		/// channel Id.
		/// </summary>
		private readonly IDictionary<string, IRecordThread> _threads = new Dictionary<string, IRecordThread>();
		/// <summary>
		/// Same key as _threads; the count is decremented but never removed, so it can stay at zero
		/// after a stop.
		/// </summary>
		private readonly IDictionary<string, int> _starts = new Dictionary<string, int>();
		private readonly object _lock = new object();

		private readonly ISystemLog _systemLog;
		
		// Events
		public event EventHandler<EventArgs> NoAvailableSpace;
		public event EventHandler<RecordFileInfoEventArgs> RecordFileStarted;
		public event EventHandler<EventArgs> NewPortionRecorded;
		public event EventHandler<RecordEventArgs> RecordStopped;

		// Properties
		public IArchiveSettings ArchiveSettings { get; private set; }
		
		public IPackageRecordStrategyProvider PackageRecordStrategyProvider { get; private set; }

		public IRecordThreadProvider RecordThreadProvider { get; private set; }
		
		/// <summary>
		/// Counts running device-and-channel pairs, not distinct devices.
		/// </summary>
		public int RecordingDevicesCount { get { return _threads.Count; } }

		/// <summary>
		/// Passed to each thread when it is created, so a new value only reaches threads started
		/// afterwards.
		/// </summary>
		public IArchiveCleaner ArchiveCleaner { get; set; }

		// Constructor
		public RecordService(
			IArchiveSettings archiveSettings,
			IPackageRecordStrategyProvider packageRecordStrategyProvider,
			IRecordThreadProvider recordThreadProvider,
			IArchiveCleaner archiveCleaner, 
			ISystemLog systemLog)
		{
			// systemLog is the only dependency not checked for null.
			_systemLog = systemLog;

			ThrowIfArgumentNull(archiveSettings, "archiveSettings is null");
			ThrowIfArgumentNull(packageRecordStrategyProvider, "packageRecordStrategyProvider is null");
			ThrowIfArgumentNull(recordThreadProvider, "recordThreadProvider is null");
			ThrowIfArgumentNull(archiveCleaner, "archiveCleaner is null");

			ArchiveCleaner = archiveCleaner;

			ArchiveSettings = archiveSettings;
			PackageRecordStrategyProvider = packageRecordStrategyProvider;
			RecordThreadProvider = recordThreadProvider;
		}

		public IRecordFile StartRecord(IChannel channel)
		{
			// Any exception, including a null channel or a directory that can't be created, is
			// logged and turns into a null result.
			try
			{
				lock (_lock)
				{
					ThrowIfArgumentNull(channel, "stream is null");

					var deviceId = channel.CoupledDevice.DeviceId;
					var channelNumber = channel.ChannelNumber;

					// Repeat starts are counted too. Each start needs a matching StopRecord before
					// the thread stops.
					if (IsRunning(channel))
					{
						AddStart(channel);
						// On a repeat start the channel's current file is returned, or null if the
						// strategy hasn't reported one yet.
						return _recordFiles.Where(rf => rf.Key == channel.Id).Select(rf => rf.Value).FirstOrDefault();
					}

					// Creates the folder root/deviceId/channelNumber under the channel's record
					// folder before the thread can write to it.
					ValidateOutputDirectory(deviceId, channelNumber, ArchiveSettings.GetRecordFolder(channel.Id).Path);
					
					var recordThread = RecordThreadProvider.Create(
						channel,
						ArchiveSettings,
						ArchiveCleaner,
						PackageRecordStrategyProvider.Create(channel), this);
					
					recordThread.PackageRecordStrategy.RecordFileStarted += OnRecordFileStartedHandler;
					recordThread.PackageRecordStrategy.RecordFileFinished += OnRecordFileFinishedHandler;
					recordThread.PackageRecordStrategy.NewPortionRecorded += OnNewPortionRecordedHandler;
					recordThread.NoAvailableSpace += OnNoAvailableSpace;
					// The thread is registered before Start so IsRunning sees it from then on. The
					// start is counted only with its thread, so a failed start leaves no count.
					_threads.Add(GenerateThreadKey(channel), recordThread);
					AddStart(channel);
					recordThread.Start();
					_systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.ChannelStartRecord, AccountHelper.CurrentUserIdentityName, null, channel.CoupledDevice, channel);
                    // The true status is raised only on a fresh start, never on the repeat starts
                    // counted above.
                    OnChannelRecordStatusChanged(new ChannelRecordStatusChangedEventArgs(channel.Id, true));
				}
			}
			catch (Exception e)
			{
				Logger.Error(string.Format("Error: {0}", e.Message));
			}
			// A fresh start also returns null here; the file becomes available through
			// RecordFileStarted or GetRecordFile once the strategy reports it.
			return null;
		}

		public void StopRecord(IChannel channel)
		{
			lock (_lock)
			{
				ThrowIfArgumentNull(channel, "stream is null");

				var key = GenerateThreadKey(channel);

				if (!_threads.ContainsKey(key))
				{
					// A stop for a channel that isn't running does nothing and raises no event.
					return;
				}

				AddStop(channel);

				var thread = _threads[key];

				// For example, two starts give a count of 2; the first stop leaves 1 and the
				// thread keeps running, and the second leaves 0 and stops it.
				if (_starts[key] <= 0)
				{
					thread.Stop();
					OnRecordStopped(new RecordEventArgs { ChannelId = channel.Id });
					// Unsubscribing after Stop means events the thread raises while stopping still
					// reach this service.
					thread.PackageRecordStrategy.RecordFileStarted -= new EventHandler<RecordFileInfoEventArgs>(OnRecordFileStartedHandler);
					thread.PackageRecordStrategy.RecordFileFinished -= new EventHandler<RecordFileInfoEventArgs>(OnRecordFileFinishedHandler);
					thread.PackageRecordStrategy.NewPortionRecorded -= OnNewPortionRecordedHandler;
					thread.NoAvailableSpace -= OnNoAvailableSpace;
					_threads.Remove(key);
					_systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.ChannelStopRecord, AccountHelper.CurrentUserIdentityName, null, channel.CoupledDevice, channel);
				}
				
				// Raises the false status whenever the count is at zero after this stop, matching
				// the branch that stopped the thread.
				if (!_starts.ContainsKey(key) || _starts[key] <= 0)
				{
					OnChannelRecordStatusChanged(new ChannelRecordStatusChangedEventArgs(channel.Id, false));
				}
			}
		}

		public event EventHandler<ChannelRecordStatusChangedEventArgs> ChannelRecordStatusChanged;

		protected virtual void OnChannelRecordStatusChanged(ChannelRecordStatusChangedEventArgs e)
		{
			EventHandler<ChannelRecordStatusChangedEventArgs> handler = ChannelRecordStatusChanged;
			if (handler != null) handler(this, e);
		}

		public bool IsRecording(long channelId)
		{
			lock (_lock)
			{
				// Looks up by channel Id over the running threads, unlike IsRunning, which uses
				// the device-and-channel key.
				return _threads.Values.Any(rt => rt.Channel.Id == channelId);
			}
		}

		public IRecordFile GetRecordFile(long channelId)
		{
			lock (_lock)
			{
				if (!_recordFiles.ContainsKey(channelId))
				{
					return null;
				}

				return _recordFiles[channelId];
			}
		}

		private void AddStart(IChannel channel)
		{
			var key = GenerateThreadKey(channel);

			// The first start for a key creates its count at 1; later starts add one.
			if (!_starts.ContainsKey(key))
			{
				_starts.Add(key, 1);
				return;
			}
			
			_starts[key] = _starts[key] + 1;
		}

		private void AddStop(IChannel channel)
		{
			var key = GenerateThreadKey(channel);

			if (!_starts.ContainsKey(key))
			{
				return;
			}

			// Keeps the count from going below zero on extra stops.
			if (_starts[key] > 0)
			{
				_starts[key] = _starts[key] - 1;
			}
		}
		
		private static string GenerateThreadKey(IChannel channel)
		{
			return string.Format("{0}-{1}", channel.CoupledDevice.DeviceId, channel.ChannelNumber);
		}

		private static string GenerateOutputDirectoryName(string deviceId, int channelNumber, string rootDirectory)
		{
			// For example, root "R", device "D1" and channel 3 give "R/D1/3".
			return Path.Combine(rootDirectory, deviceId, channelNumber.ToString());
		}

		private static void ValidateOutputDirectory(string deviceId, int channelNumber, string rootDirectory)
		{
			var outputDirectory = GenerateOutputDirectoryName(deviceId, channelNumber, rootDirectory);

			if (!Directory.Exists(outputDirectory))
			{
				Directory.CreateDirectory(outputDirectory);
			}
		}

		private static void ThrowIfArgumentNull(object arg, string message)
		{
			if (arg == null)
			{
				// The parameter name is always "arg"; the message carries the real argument's
				// name.
				throw new ArgumentNullException("arg", message);
			}
		}

		private bool IsRunning(IChannel channel)
		{
			return _threads.ContainsKey(GenerateThreadKey(channel));
		}

		private void OnNoAvailableSpace(object sender, RecordThreadEventArgs eventArgs)
		{
			// The thread's event data is dropped and listeners receive EventArgs.Empty.
			OnNoAvailableSpace();
		}

		private void OnRecordFileStartedHandler(object sender, RecordFileInfoEventArgs recordFileInfoEventArgs)
		{
			lock (_lock)
			{
				// Only the first file per channel is stored and announced; another start for that
				// channel is ignored until RecordFileFinished removes the entry.
				if (!_recordFiles.ContainsKey(recordFileInfoEventArgs.RecordFile.ChannelId))
				{
					_recordFiles.Add(recordFileInfoEventArgs.RecordFile.ChannelId,
					                 recordFileInfoEventArgs.RecordFile);
					OnRecordFileStarted(recordFileInfoEventArgs);
				}
			}
		}

		private void OnRecordFileFinishedHandler(object sender, RecordFileInfoEventArgs recordFileInfoEventArgs)
		{
			lock (_lock)
			{
				if (_recordFiles.ContainsKey(recordFileInfoEventArgs.RecordFile.ChannelId))
				{
					_recordFiles.Remove(recordFileInfoEventArgs.RecordFile.ChannelId);
				}
			}
		}

		private void OnNewPortionRecordedHandler(object sender, EventArgs eventArgs)
		{
			OnNewPortionRecorded(eventArgs);
		}

		private void OnNoAvailableSpace()
		{
			// Copying the delegate to a local keeps a listener that unsubscribes between the check
			// and the call from causing a null call.
			EventHandler<EventArgs> handler = NoAvailableSpace;

			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void OnRecordFileStarted(RecordFileInfoEventArgs e)
		{
			EventHandler<RecordFileInfoEventArgs> handler = RecordFileStarted;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void OnNewPortionRecorded(EventArgs e)
		{
			EventHandler<EventArgs> handler = NewPortionRecorded;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void OnRecordStopped(RecordEventArgs e)
		{
			EventHandler<RecordEventArgs> handler = RecordStopped;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Stops each registered thread and empties _threads, without unsubscribing handlers or
			// raising RecordStopped or status events as StopRecord does.
			if (disposing && _threads.Any())
			{
				foreach (var recordThread in _threads)
				{
					recordThread.Value.Stop();
				}
				_threads.Clear();
			}
		}
	}
}
