/*
 * Starts and stops archive recording for events on channels, and repairs records and events that
 * were left open after an interruption. A start records at once if the channel is initialized.
 * Otherwise it puts the event in a wait set that a pool thread polls every second. A stop either
 * cancels that wait or stops the channel's recording and saves the event. Events being recorded
 * sit in a concurrent set that is read by stops, record-file starts, device removal and
 * StopAllRec. Restore closes interrupted files before events, because events only pick up files
 * that already have a stop time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
	public class ArchiveManager : IArchiveManager
	{
		/// <summary>
		/// Seconds between polls of the channel state; the wait loop multiplies it by 1000, so 1
		/// gives a 1000 ms sleep.
		/// </summary>
		private const int TimeoutToCheckChannelState = 1;
		private readonly IRepositoryManager _repositoryManager;
		private readonly IArchiveWorker _archiveWorker;
		private readonly ISystemPerimeter _systemPerimeter;

		/// <summary>
		/// Read only by the portion handler; when false, LowSpace is never raised.
		/// </summary>
		public bool EnableWarnThresholdEvent { get; set; }

		public bool EnableArchiveFilledEvent { get; set; }

		/// <summary>
		/// Events currently recording, used as a set; the byte value carries nothing.
		/// </summary>
		readonly ConcurrentDictionary<IArchiveEvent, byte> _recEvents = new ConcurrentDictionary<IArchiveEvent, byte>();
		/// <summary>
		/// Events whose record waits for the channel to initialize; while an event is here its
		/// polling loop keeps running, and removing it ends that loop.
		/// </summary>
		readonly ConcurrentDictionary<IArchiveEvent, byte> _waitChannelInitEvents = new ConcurrentDictionary<IArchiveEvent, byte>();
		/// <summary>
		/// Taken by the wait for a channel while it starts the event's record, and by a stop while
		/// it looks for the event among the waiting ones.
		/// </summary>
		private readonly object _waitLock = new object();

		public ArchiveManager(IRepositoryManager repositoryManager,
			IArchiveWorker archiveWorker,
			ISystemPerimeter systemPerimeter)
		{
			_repositoryManager = repositoryManager;
			_archiveWorker = archiveWorker;
			_systemPerimeter = systemPerimeter;
			// Handlers attach here, so record service and device removal events reach this
			// instance from construction on, even before Restore.
			SubscribeEventHandlers();
		}

		/// <summary>
		/// Files go first because RestoreEvents only matches record files with a stop time, which
		/// RestoreRecordFiles fills in.
		/// </summary>
		public void Restore()
		{
			RestoreRecordFiles();
			RestoreEvents();
		}

		public void Reserve()
		{
			_archiveWorker.ArchiveReserver.Reserve();
		}

		public void ProcessEventStart(IArchiveEvent archiveEvent)
		{
			Logger.Debug("Запуск записи по ChannelId = {0}. EventType = {1}. Id = {2}. StartTime = {3}",
				archiveEvent.ChannelId, archiveEvent.EventType, archiveEvent.Id, archiveEvent.StartTime);

			var channelId = archiveEvent.ChannelId;
			var channel = _systemPerimeter.GetChannelById(channelId);

			if (channel.IsInitialized)
			{
				StartStreamRecord(archiveEvent, channelId);
			}
			else
			{
				// If the same event is started twice while waiting, two loops poll it, but only
				// the one whose TryRemove succeeds starts the record.
				_waitChannelInitEvents.TryAdd(archiveEvent, 0x0);
				ThreadPool.QueueUserWorkItem(waitState =>
				{
					// Sleeping before each check means a stop removing the event ends the loop
					// within about one interval.
					while (_waitChannelInitEvents.ContainsKey(archiveEvent))
					{
						Thread.Sleep(TimeoutToCheckChannelState * 1000);
						Logger.Debug("Waiting for change channelState. ArchiveEvent startTime = {0} ChannelId = {1}",
									  archiveEvent.StartTime,
									  archiveEvent.ChannelId);

						if (channel.IsInitialized)
						{
							// The event leaves the wait set before its record starts, so a stop
							// either cancels the wait or finds the event recording.
							lock (_waitLock)
							{
								byte o;
								// Failure means ProcessEventStop removed the event first, so
								// nothing is recorded.
								if (!_waitChannelInitEvents.TryRemove(archiveEvent, out o))
								{
									break;
								}
								// The start moves to the moment recording actually begins, not the
								// moment the event arrived.
								archiveEvent.StartTime = DateTime.Now;
								StartStreamRecord(archiveEvent, channelId);
							}

							Logger.Debug(
								"ChannelState changed. Start record. ArchiveEvent startTime = {0} ChannelId = {1}",
								archiveEvent.StartTime,
								archiveEvent.ChannelId);
							break;
						}
					};
				});
			}
		}

		/// <summary>
		/// Saves the event, marks it as recording, then starts the channel's recording; a returned
		/// file is attached and the event saved a second time.
		/// </summary>
		private void StartStreamRecord(IArchiveEvent archiveEvent, long channelId)
		{
			_repositoryManager.ArchiveEventRepository.Create(archiveEvent);
			// Added before StartRecord, so OnRecordFileStarted matches this event for any file
			// started on the channel from now on.
			_recEvents.TryAdd(archiveEvent, 0x0);
			var channel = _systemPerimeter.GetChannelById(channelId);
			var recordFile = _archiveWorker.RecordService.StartRecord(channel);
			if (recordFile != null)
			{
				archiveEvent.RecordFiles.Add(recordFile);
				_repositoryManager.ArchiveEventRepository.Update(archiveEvent);
			}
		}

		/// <summary>
		/// Стоп записи по событию.
		/// </summary>
		/// <param name="archiveEvent"></param>
		public void ProcessEventStop(IArchiveEvent archiveEvent)
		{
			byte o;
			// если запись не началась, не стартовала - вышли из лока ожидания
			lock (_waitLock)
			{
				// The wait loop takes this same lock, so either the wait is cancelled here or the
				// record has already started and the stop goes on below.
				if (_waitChannelInitEvents.ContainsKey(archiveEvent))
				{
					_waitChannelInitEvents.TryRemove(archiveEvent, out o);
					return;
				}
			}

			// Only logged; processing continues. A null StopTime compares as false here, so a
			// missing stop is not reported by this check.
			if (archiveEvent.StartTime > archiveEvent.StopTime)
			{
				Logger.Error("Старт события позднее стопа. Тип события: {0} Старт = {1} .Стоп = {2} Id = {3}",
							 archiveEvent.EventType,
							 archiveEvent.StartTime,
							 archiveEvent.StopTime,
							 archiveEvent.Id);
			}

			// Events that never started or were already stopped, including those removed by
			// StopAllRec or device removal, end here, so a repeated stop does nothing.
			if (!_recEvents.ContainsKey(archiveEvent))
			{
				return;
			}

			if (!archiveEvent.StopTime.HasValue)
			{
				Logger.Error(
					"У события отсутствует стоп. Стоп будет проставлен по текущему времени. Тип события {0} Старт = {1} .Стоп = {2} Id = {3}",
					archiveEvent.EventType,
					archiveEvent.StartTime,
					archiveEvent.StopTime,
					archiveEvent.Id);
				archiveEvent.StopTime = DateTime.Now;
			}

			var channelId = archiveEvent.ChannelId;
			var channel = _systemPerimeter.GetChannelById(channelId);

			// StopRecord takes only the channel, so any other event on the same channel stays in
			// the recording set after this call.
			_archiveWorker.RecordService.StopRecord(channel);

			_repositoryManager.ArchiveEventRepository.Update(archiveEvent);

			_recEvents.TryRemove(archiveEvent, out o);
		}

		/// <summary>
		/// Остановка всех записей
		/// </summary>
		public void StopAllRec()
		{
			// Each recording event stops its channel and gets the current time as its stop; two
			// events on one channel mean two StopRecord calls. ConcurrentDictionary enumeration
			// does not throw on concurrent changes.
			foreach (var rec in _recEvents)
			{
				var channelId = rec.Key.ChannelId;
				var channel = _systemPerimeter.GetChannelById(channelId);
				_archiveWorker.RecordService.StopRecord(channel);
				rec.Key.StopTime = DateTime.Now;
				_repositoryManager.ArchiveEventRepository.Update(rec.Key);
			}
			_recEvents.Clear();
		}

		private readonly static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		private Entities.DeviceOriented.IStream GetMainStreamFromChannel(long channelId)
		{
			// Null when the channel has no stream of type Main.
			return _systemPerimeter.GetChannelById(channelId).Streams.FirstOrDefault(strm => strm.StreamType == Entities.DeviceOriented.StreamTypes.Main);
		}

		public event EventHandler<EventArgs> LowSpace;
		public event EventHandler<EventArgs> ArchiveFilled;

		public event EventHandler<RecordEventArgs> RecordStopped;

		private void SubscribeEventHandlers()
		{
			_archiveWorker.RecordService.RecordFileStarted += OnRecordFileStarted;
			// After each recorded portion, free space is compared with WarnThreshold; with a
			// threshold of 100 and 100 free, LowSpace is raised, and it is raised again for every
			// portion while space stays at or below it.
			_archiveWorker.RecordService.NewPortionRecorded += (sender, args) =>
				{
					var freeSpace = _archiveWorker.ArchiveCleaner.GetFreeSpace();
					if (EnableWarnThresholdEvent
						&& freeSpace <= _archiveWorker.ArchiveSettings.WarnThreshold)
					{
						OnLowSpace();
					}
				};

			_archiveWorker.RecordService.RecordStopped += (sender, args) => OnRecordStopped(args);
			// Removing a device stops the records on all of its channels.
			_systemPerimeter.DeviceRemovalStarted += ProcessDeviceRemove;
		}

		/// <summary>
		/// Rows whose file is gone are deleted. Every other file gets its last write time as its
		/// stop and is renamed to the name generated from its start time.
		/// </summary>
		private void RestoreRecordFiles()
		{
			var interruptedFiles = _repositoryManager.RecordFileRepository.GetEntitiesWithNullStopRecord();
			foreach (var interruptedFile in interruptedFiles)
			{
				if (!System.IO.File.Exists(interruptedFile.FilePath))
				{
					_repositoryManager.RecordFileRepository.Delete(interruptedFile);
					continue;
				}
				var oldFilePath = interruptedFile.FilePath;
				// The expected name comes from the start time, e.g. a file in "/arc" gets "/arc/"
				// plus the generated name.
				var fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(interruptedFile.FilePath),
								FileNamingHelper.GenerateFileName(interruptedFile.StartRecord));

				var fileInfo = new System.IO.FileInfo(oldFilePath);
				interruptedFile.StopRecord = fileInfo.LastWriteTime;

				// Ordinal comparison: the file is renamed only when the paths differ in any
				// character.
				if (string.CompareOrdinal(oldFilePath, fileName) != 0)
				{
					try
					{
						System.IO.File.Move(oldFilePath, fileName);
						interruptedFile.FilePath = fileName;
					}
					catch (Exception ex)
					{
						// The row keeps its old path, but it is still saved with its new stop time
						// below.
						Logger.Error(Resources.ArchiveManager_RestoreRecordFiles_CouldntRenameFileError, oldFilePath, fileName, ex.GetType().Name);
					}
				}

				_repositoryManager.RecordFileRepository.Update(interruptedFile);
			}
		}

		private void RestoreEvents()
		{
			var interruptedEvents = _repositoryManager.ArchiveEventRepository.GetEntitiesWithNullStopTime();
			foreach (var targetEvent in interruptedEvents)
			{
				// All record files are loaded again for each open event.
				var recordFiles = _repositoryManager.RecordFileRepository.Entities.ToList();
				var tEventStart = targetEvent.StartTime;
				// An open event is treated as lasting until now.
				var tEventStop = targetEvent.StopTime ?? DateTime.Now;

				// выбираем только записи за нужный промежуток и только с нужного канала
				var targetRecordFiles = recordFiles
					.Where(rf => rf.StopRecord != null
								 && rf.ChannelId == targetEvent.ChannelId
								 && IsIntersect(rf.StartRecord, rf.StopRecord.Value, tEventStart, tEventStop));

				// из всех записей отбраковываем уже включеные в событие
				var restoringRecords = targetRecordFiles.Where(rf => !targetEvent.RecordFiles.Any(rrf => rrf.Id == rf.Id))
														.OrderBy(rf => rf.StopRecord).ToList();

				// Files are sorted by stop ascending, so the event ends at the last one's stop;
				// files stopping at 10:05 and 10:20 give StopTime 10:20.
				foreach (var recordFile in restoringRecords)
				{
					targetEvent.RecordFiles.Add(recordFile);
					targetEvent.StopTime = recordFile.StopRecord;
				}

				// Reached when no new file was added: the latest already attached file's stop is
				// used, and if there is none the start is used, which gives a zero-length event.
				if (targetEvent.StopTime == null)
				{
					// обрезка по концу не должна затереть начало
					if (targetEvent.StopTime == null && targetEvent.RecordFiles.Any())
					{
						targetEvent.StopTime = targetEvent.RecordFiles.OrderByDescending(rf => rf.StopRecord).First().StopRecord;
					}
					else
					{
						targetEvent.StopTime = targetEvent.StartTime;
					}
				}

				_repositoryManager.ArchiveEventRepository.Update(targetEvent);
			}
		}

		/// <summary>
		/// Each pair is put in order with Min and Max, so reversed ranges still work. Ranges meet
		/// when the smaller end is not before the larger start. For 10:00–10:10 and 10:10–10:20,
		/// 10:10 &gt;= 10:10, so ranges that only touch count.
		/// </summary>
		private static bool IsIntersect(DateTime start1, DateTime stop1, DateTime start2, DateTime stop2)
		{
			return Math.Min(Math.Max(start1.Ticks, stop1.Ticks), Math.Max(start2.Ticks, stop2.Ticks)) >=
				   Math.Max(Math.Min(start1.Ticks, stop1.Ticks), Math.Min(start2.Ticks, stop2.Ticks));
		}

		private void OnRecordFileStarted(object sender, RecordFileInfoEventArgs e)
		{
			// Only recording events get the file; events still waiting for their channel are not
			// in this set.
			var events = _recEvents.Keys.Where(ev => ev.ChannelId == e.RecordFile.ChannelId).ToList();
			foreach (var archiveEvent in events)
			{
				System.Diagnostics.Trace.WriteLine($"OnRecordFileStarted: {archiveEvent.ExternalEvent}");
				archiveEvent.RecordFiles.Add(e.RecordFile);
				_repositoryManager.ArchiveEventRepository.Update(archiveEvent);
			}
		}

		private void ProcessDeviceRemove(object sender, DeviceRemovalEventArgs deviceRemovalEventArgs)
		{
			var deviceRemoved = deviceRemovalEventArgs.Device;
			if (deviceRemoved == null)
				return; // устройство оффлайн

			// Each channel of the removed device is stopped by id.
			foreach (var channel in deviceRemoved.Channels)
			{
				StopRecChannel(channel.Id);
			}
		}

		/// <summary>
		/// StopRecord is called once for each recording event on the channel, and not at all if
		/// there is none.
		/// </summary>
		private void StopRecChannel(long channelId)
		{
			var channel = _systemPerimeter.GetChannelById(channelId);
			var events =
				_recEvents.Keys.Where(ev => ev.ChannelId == channelId).ToList();
			foreach (var archiveEvent in events)
			{
				_archiveWorker.RecordService.StopRecord(channel);
				archiveEvent.StopTime = DateTime.Now;
				_repositoryManager.ArchiveEventRepository.Update(archiveEvent);
				byte o;
				_recEvents.TryRemove(archiveEvent, out o);
			}
		}

		private void OnLowSpace()
		{
			// Copying to a local keeps an unsubscribe between the check and the call from leaving
			// a null handler.
			var handler = LowSpace;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void OnArchiveFilled()
		{
			Logger.Warn("Архив заполнен!");
			var handler = ArchiveFilled;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void OnRecordStopped(RecordEventArgs e)
		{
			var handler = RecordStopped;
			if (handler != null)
				handler(this, e);
		}
	}
}
