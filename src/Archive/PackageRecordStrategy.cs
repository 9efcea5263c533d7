/*
 * Records one channel's stream into a series of files, each registered as a row in the record file
 * repository. StartRecord moves the state from initial to started and then blocks the calling
 * thread. On that thread it opens a buffered file, subscribes to the stream's NewFrameData,
 * creates the row, and polls every 500 ms until midnight, the preferred package size, a change of
 * record stream type or a write failure ends the file. Frames arrive on another thread and are
 * written under a lock that the file close also takes. Every stop except a client request returns
 * the state to initial, so the caller can start the next file; a client stop is final.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using System.IO;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using Entities.DeviceOriented;
using NLog;
using JALTEVIK.Data.Interactors;
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Упаковка записей с одного канала
    /// </summary> 
    public sealed class PackageRecordStrategy : IPackageRecordStrategy
    {

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #region Fields

        /// <summary>
        /// Новый размер записи по умолчанию
        /// </summary>
        private const long DefaultNewPortionRecordedSize = 100 * 1024 * 1024;

        /// <summary>
        /// Размер буфера по умолчанию
        /// </summary>
        private const int BufferSize = 10 * (1024 * 1024);
        private const int CyclicBufferSize = 10 * (1024 * 1024);

        /// <summary>
        /// Состояния робота
        /// </summary>
        private const int INITIAL_STATE = 0;
        private const int STARTED_STATE = 1;
        /// <summary>
        /// STOPPED is reached only through a client stop request and is never left, so the object
        /// cannot record again after it.
        /// </summary>
        private const int STOPPED_STATE = 2;

        /// <summary>
        /// Флаг состояния, лочим все через interlocked
        /// </summary>
        private int _stateFlag = INITIAL_STATE;

        /// <summary>
        /// Текущий размер данных
        /// </summary>
        private volatile uint _currentSize;

        /// <summary>
        /// File data
        /// </summary>
        private RecordFile _recordFile;

        /// <summary>
        /// Null whenever no file is open; set in StartRecordPacket and cleared only by
        /// CloseFileStream.
        /// </summary>
        private volatile Stream _fileStream;

        /// <summary>
        /// Taken to write a frame to _fileStream and to close it, so neither runs during the other.
        /// </summary>
        private readonly object _fileStreamLock = new object();

        /// <summary>
        /// Set by the stream's thread when a frame could not be written; the recording loop then
        /// ends the file.
        /// </summary>
        private volatile bool _writeFailed;

        /// <summary>
        /// The stream captured when the current file started; the polling loop compares its type
        /// with the channel's current record stream type.
        /// </summary>
        private volatile IStream _recordableStream;


        #endregion

        #region Ctors

        /// <summary>
        /// Ctor
        /// </summary>
        public PackageRecordStrategy(IArchiveSettings archiveSettings, IChannel channel, IRepositoryManager repositoryManager)
        {
            ThrowIfArgumentNull(repositoryManager);
            ThrowIfArgumentNull(archiveSettings);
            ThrowIfArgumentNull(channel);

            Channel = channel;
            ArchiveSettings = archiveSettings;
            // The package size is read from the settings once, here; later changes to
            // ArchiveSettings.PackageSize reach this object only if PrefferedPackageSize is set
            // again.
            PrefferedPackageSize = ArchiveSettings.PackageSize;
            RepositoryManager = repositoryManager;
            // 100 * 1024 * 1024 = 104857600 bytes between NewPortionRecorded events.
            NewPortionRecordedSize = DefaultNewPortionRecordedSize;
            EnableNewPortionRecordedEvent = true;
        }

        #endregion

        #region Events

        /// <summary>
        /// Событие о начале записи нового файла
        /// </summary>
        public event EventHandler<RecordFileInfoEventArgs> RecordFileStarted;

        /// <summary>
        /// Событие о конце записи файла
        /// </summary>
        public event EventHandler<RecordFileInfoEventArgs> RecordFileFinished;

        /// <summary>
        /// Событие о записи порции данных
        /// </summary>
        public event EventHandler<EventArgs> NewPortionRecorded;

        #endregion

        #region IPackageRecordStrategy members

        /// <summary>
        /// Потоки с которых будет получать записываемые данные
        /// </summary>
        public IStream RecordableStream
        {
            get { return _recordableStream; }
            private set { _recordableStream = value; }
        }

        /// <summary>
        /// Настройки архива
        /// </summary>
        public IArchiveSettings ArchiveSettings { get; set; }

        /// <summary>
        /// Start time of the current or last file, adjusted after a midnight stop as in
        /// StartRecordPacket.
        /// </summary>
        public DateTime StartDate { get; private set; }

        /// <summary>
        /// Канал
        /// </summary>
        public IChannel Channel { get; private set; }

        public long PrefferedPackageSize { get; set; }

        /// <summary>
        /// Reads the flag without locking; true only while a file is being recorded, false between
        /// files and after a client stop.
        /// </summary>
        public bool IsRunning { get { return Thread.VolatileRead(ref _stateFlag) == STARTED_STATE; } }

        public IRepositoryManager RepositoryManager { get; set; }
        #endregion

        public long NewPortionRecordedSize { get; set; }

        /// <summary>
        /// Доступность события уведомления о записи новой порции
        /// </summary>
        public bool EnableNewPortionRecordedEvent { get; set; }

        /// <summary>
        /// Старт записи
        /// </summary>
        public void StartRecord()
        {
            // Only a caller that finds INITIAL goes on, and it stays inside StartRecordPacket
            // until the file ends. A repeated or concurrent call returns at once.
            int state = Interlocked.CompareExchange(ref _stateFlag, STARTED_STATE, INITIAL_STATE);

            if (state == STOPPED_STATE)
            {
                return;
            }

            if (state == STARTED_STATE)
            {
                return;
            }

            if (state == INITIAL_STATE)
            {
                StartRecordPacket();
            }

        }

        /// <summary>
        /// Стоп записи
        /// </summary>
        public void StopRecord()
        {
            StopRecordPacket(StopRecordPacketReason.ClientStopRequest);
        }

        /// <summary>
        /// Used for stops decided internally, so the state returns to initial instead of stopped.
        /// </summary>
        private void StopRecord(StopRecordPacketReason reason)
        {
            StopRecordPacket(reason);
        }

        /// <summary>
        /// Созать файл и ему путь
        /// записать ее в record file на старте записи
        /// записать в бд
        /// </summary>
        private void StartRecordPacket()
        {
            try
            {
                // After a midnight stop the new file is dated 00:00:00.001 of the current day, one
                // millisecond after the previous file's 23:59:59.999 stop time, so consecutive
                // days join without overlap.
                StartDate = _lastStopRecordPacketReason == StopRecordPacketReason.Midnight
                          ? new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 1)
                          : DateTime.Now;

                // The path is the record folder, then the device id, then the channel number, then
                // a name built from StartDate by FileNamingHelper.
                string fullPath = GenerateFullPathToFile(Channel.CoupledDevice.DeviceId, Channel.ChannelNumber,
                                                   StartDate, ArchiveSettings.GetRecordFolder(Channel.Id).Path);

                string folder = Path.GetDirectoryName(fullPath);
                if (!String.IsNullOrEmpty(folder))
                {
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                }

                //не потеряем поток при изменении типа записи
                RecordableStream = Channel.RecordedStream;
                
                // The size and failure flag are reset for each file, since the same object records
                // many files in turn.
                _currentSize = 0;
                _writeFailed = false;

                // Any poll after 23:59:59.999 of the start day ends the file as a midnight stop.
                DateTime limitDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, 23, 59, 59, 999);

                int bufferSize = 0;
                try
                {
                    // The setting is in megabytes, so "20" gives 20971520 bytes. A missing key
                    // converts to 0 and an unparsable value throws, and both end at the 10 MiB
                    // default.
                    bufferSize = Convert.ToInt32(ConfigurationManager.AppSettings["RecordBufferSize"]) * 1024 * 1024;
                }
                catch (Exception)
                {
                    bufferSize = BufferSize;
                }

                if (bufferSize <= 0)
                {
                    bufferSize = BufferSize;
                }

                // FileMode.Create overwrites any file already at that path.
                _fileStream = new BufferedStream(new FileStream(fullPath, FileMode.Create, FileAccess.Write), bufferSize);

                EncodeModes encodeMode = EncodeModes.CIF;
                // Fallback values used when the stream throws while reporting its parameters; the
                // file is still recorded and registered with them.
                Byte frameRate = 25;
                try
                {
                    encodeMode = RecordableStream.EncodeMode;
                    frameRate = RecordableStream.FrameRate;
                }
                catch (Exception ex)
                {
                    Logger.Error(Resources.ErrorGettingStreamParameters, Channel.CoupledDevice.DeviceId, Channel.ChannelNumber, ex.Message, encodeMode, frameRate);
                }

                // The state is already started, so frames can be written from this point on,
                // before the repository row is created.
                RecordableStream.NewFrameData += OnNewFrameData;
                _recordFile = new RecordFile() { FilePath = fullPath, StartRecord = StartDate,
                                                 ChannelId = Channel.Id, EncodeMode = encodeMode, Fps = frameRate,
                                                 VendorId = Channel.CoupledDevice.Vendor.Id };

                // The row is created with no stop time; StopRecordPacket fills it in when the file
                // ends.
                RepositoryManager.RecordFileRepository.Create(_recordFile);
                OnRecordFileStarted(Channel, _recordFile);

                // Blocks here until the state leaves started.
                WaitDataGetting(limitDate);
            }
            catch (Exception ex)
            {
                Logger.Error(Resources.ErrorPackageRecord, Channel.CoupledDevice.DeviceId, Channel.ChannelNumber, ex.Message + "\n Старт записи. Stack trace: \n" + ex.StackTrace);
                // A failure during setup ends the file as an error stop, which returns the state
                // to initial.
                StopRecord(StopRecordPacketReason.Error);
            }
        }

        private void StopRecordPacket(StopRecordPacketReason stopRecordPacketReason)
        {
            try
            {
                // A client stop is final (STOPPED); any other reason returns STARTED to INITIAL for
                // the next file and leaves STOPPED as it is.
                int prevState = stopRecordPacketReason == StopRecordPacketReason.ClientStopRequest ?
                                        Interlocked.Exchange(ref _stateFlag, STOPPED_STATE) : Interlocked.CompareExchange(ref _stateFlag, INITIAL_STATE, STARTED_STATE);
                // Between files the last one has already been closed and registered, so its stop
                // time is left as it is.
                if (prevState == INITIAL_STATE)
                {
                    Logger.Error("Попытка перехода из начального состояния в состояние стоп channelId = {0} ", Channel.Id);
                    return;
                }

                if (prevState == STOPPED_STATE)
                {
                    return;
                }

                // The reason is recorded so the next StartRecordPacket can choose its start time.
                if (_recordFile != null)
                {
                    _lastStopRecordPacketReason = stopRecordPacketReason;
                    // A midnight stop is stamped 23:59:59.999 of the file's start day, not the
                    // moment the poll noticed midnight.
                    _recordFile.StopRecord = stopRecordPacketReason == StopRecordPacketReason.Midnight
                                           ? new DateTime(_recordFile.StartRecord.Year, _recordFile.StartRecord.Month, _recordFile.StartRecord.Day, 23, 59, 59, 999)
                                           : DateTime.Now;

                    // If the file is missing on disk, the row is deleted instead of updated.
                    if (File.Exists(_recordFile.FilePath))
                    {
                        RepositoryManager.RecordFileRepository.Update(_recordFile);
                    }
                    else
                    {
                        RepositoryManager.RecordFileRepository.Delete(_recordFile);
                    }

                }

                if (RecordableStream != null)
                {
                    RecordableStream.NewFrameData -= OnNewFrameData;
                }

                // The handler is detached before the close, and the close takes the write lock, so
                // no frame is written into a closed stream.
                CloseFileStream();
                // Raised with the file object even when its row was just deleted.
                OnRecordFileFinished(Channel, _recordFile);
            }
            catch (Exception ex)
            {
                // On failure the stream is still detached and the file closed, but
                // RecordFileFinished is not raised.
                if (RecordableStream != null)
                {
                    RecordableStream.NewFrameData -= OnNewFrameData;
                }
                CloseFileStream();
                Logger.Error(Resources.ErrorStoppingPackageRecord, Channel.CoupledDevice.DeviceId, Channel.ChannelNumber, ex.Message + " \n Стоп записи. Stack trace :\n" + ex.StackTrace);
            }

        }

        /// <summary>
        /// Closes the file stream and sets it to null under the lock that frame writes take.
        /// </summary>
        private void CloseFileStream()
        {
            lock (_fileStreamLock)
            {
                if (_fileStream != null)
                {
                    _fileStream.Close();
                    _fileStream = null;
                }
            }
        }

        #region Записывающий поток

        /// <summary>
        /// Текущий размер умещается в необходимый размер и до 
        /// лимитного времени получения данных
        /// </summary>
        private void WaitDataGetting(DateTime limitDate)
        {
            // The checks run in the order midnight, size, stream type change, write failure, and
            // only the first match is acted on. Each one stops with a non-client reason, so the
            // state returns to initial and the loop ends.
            while (Thread.VolatileRead(ref _stateFlag) == STARTED_STATE)
            {
                // Size is checked only every 500 ms, so a file can exceed PrefferedPackageSize by
                // up to half a second of data.
                Thread.Sleep(500);

                DateTime now = DateTime.Now;
                if (now > limitDate)
                {
                    //Если наступила полночь
                    StopRecord(StopRecordPacketReason.Midnight);
                    break;
                }
                else if (_currentSize >= PrefferedPackageSize)
                {
                    StopRecord(StopRecordPacketReason.ReachPacketSize);
                    break;
                }

                else if (Channel.RecordStreamType != RecordableStream.StreamType)
                {
                    StopRecord(StopRecordPacketReason.RecordStreamChange);
                    break;
                }
                else if (_writeFailed)
                {
                    StopRecord(StopRecordPacketReason.Error);
                    break;
                }

            }
        }



        /// <summary>
        /// Only ClientStopRequest moves the state to stopped; the other reasons return it to
        /// initial.
        /// </summary>
        public enum StopRecordPacketReason
        {
            Midnight = 0,
            ReachPacketSize,
            Error,
            ClientStopRequest,
            RecordStreamChange
        }

        #endregion


        /// <summary>
        /// Null until the first stop; read at the next start to choose the midnight start time.
        /// </summary>
        private StopRecordPacketReason? _lastStopRecordPacketReason = null;



        /// <summary>
        /// The handlers are copied to a local first, so an unsubscribe between the null check and
        /// the call cannot leave a null delegate to invoke.
        /// </summary>
        private void OnRecordFileFinished(IChannel channel, IRecordFile recordFile)
        {
            var copy = RecordFileFinished;
            if (copy != null)
            {
                copy(this, new RecordFileInfoEventArgs() { Channel = channel, RecordFile = recordFile });
            }
        }

        private void OnRecordFileStarted(IChannel channel, IRecordFile recordFile)
        {
            var copy = RecordFileStarted;
            if (copy != null)
            {
                copy(this, new RecordFileInfoEventArgs() { Channel = channel, RecordFile = recordFile });
            }
        }

        private void OnNewPortionRecorded()
        {
            var copy = NewPortionRecorded;
            if (copy != null)
            {
                copy(this, EventArgs.Empty);
            }
        }

        #region Формирование пути к файлу

        /// <summary>
        /// Сгененрировать полный путь для файла
        /// </summary>
        private static string GenerateFullPathToFile(string deviceId, int channelNumber, DateTime startDate, string rootDirectory)
        {
            return Path.Combine(rootDirectory, deviceId, channelNumber.ToString(), FileNamingHelper.GenerateFileName(startDate));
        }

        #endregion

        /// <summary>
        /// Вызывается из стороннего потока
        /// </summary>
        private volatile uint _portionSizeCounter;

        /// <summary>
        /// Runs on the stream's thread for each frame.
        /// </summary>
        private void OnNewFrameData(object sender, FrameDataEventArgs args)
        {
            try
            {
                // Frames that arrive between files or after a stop are dropped.
                if (Thread.VolatileRead(ref _stateFlag) != STARTED_STATE)
                {
                    //прекратили работу
                    return;
                }

                if (args.BufferSize == 0)
                {
                    return;
                }

                UInt32 size = args.BufferSize;

                byte[] newBuf = new byte[size];

                // The frame is copied out of args.Buffer into a managed array of exactly
                // BufferSize bytes before the lock is taken.
                System.Runtime.InteropServices.Marshal.Copy(args.Buffer, newBuf, 0, (int)size);

                // A stop closes _fileStream and sets it to null under the same lock.
                lock (_fileStreamLock)
                {
                    // _writeFailed blocks further writes into a file that has already lost data,
                    // until the polling loop ends it.
                    if (_fileStream != null && _fileStream.CanWrite && !_writeFailed)
                    {
                        try
                        {
                            _fileStream.Write(newBuf, 0, (int)size);
                        }
                        catch (Exception ex)
                        {
                            // The file ends here rather than going on with a gap in its data.
                            Logger.Error(Resources.ErrorPackageRecord, Channel.CoupledDevice.DeviceId, Channel.ChannelNumber, ex.Message);
                            _writeFailed = true;
                            return;
                        }

                        // Counts bytes handed to the buffered stream, not bytes flushed to disk.
                        _currentSize += size;

                        _portionSizeCounter += size;
                        // Example: 1 MiB frames with the 100 MiB default raise the event on the
                        // 100th frame; the counter then resets to 0, dropping any excess above the
                        // threshold.
                        if (_portionSizeCounter < NewPortionRecordedSize)
                        {
                            return;
                        }
                        _portionSizeCounter = 0;

                        if (EnableNewPortionRecordedEvent)
                        {
                            OnNewPortionRecorded(); //записали часть данных
                        }

                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Throws ArgumentNullException for a null argument; the constructor calls it before
        /// setting any property.
        /// </summary>
        private static void ThrowIfArgumentNull(object arg)
        {
            if (arg == null)
            {
                throw new ArgumentNullException("arg");
            }
        }


    }
}
