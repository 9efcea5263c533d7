/*
 * Turns the archive events of a PackInfo into ffmpeg command lines, one per event, that
 * stream-copy video from the event's record files into an output file named from the channel and
 * the event's time window. GenerateArguments first validates every event with
 * CheckRecordFilesAvailability. For each event it then assembles the input list, format, start
 * offset, duration and frame-rate options. Cancellation is checked between events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JALTEVIK.BusinessLogic.Archive.Exceptions;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Utils;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    public class LocalArchivePackingBuilderSimple : ArchivePackBuilderBase
    {
        #region Constructors

        public LocalArchivePackingBuilderSimple(PackInfo packInfo, ISystemPerimeter systemPerimeter)
            : base(packInfo)
        {
            _systemPerimeter = systemPerimeter;
        }

        #endregion

        #region Public Properties
        private readonly List<String> _tempFiles = new List<string>();
        public PackInfo PackInfo { get { return (PackInfo)packInfo; } }
        private readonly ISystemPerimeter _systemPerimeter;
        #endregion

        #region Public Methods

        /// <summary>
        /// Performs no pre-start checks; the record-file checks run inside GenerateArguments
        /// instead.
        /// </summary>
        public override void CheckStart()
        {

        }

        public override IEnumerable<FfmpegArgument> GenerateArguments(CancellationTokenSource cancellationTokenSource)
        {
            // Validation runs before any argument is built, so a single bad event throws for the
            // whole pack and no partial list is returned.
            CheckRecordFilesAvailability();
            var ffmpegArgumentStrCollection = new List<FfmpegArgument>();
            foreach (var archiveEvent in PackInfo.ArchiveEvents)
            {
                // A requested cancel throws OperationCanceledException before the next event is
                // processed.
                if (cancellationTokenSource != null)
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                // Only flushed files (StopRecord set) become ffmpeg inputs. The check that the
                // earliest file is flushed guarantees this list is never empty.
                var inputFileArguments = GenerateInputFileArguments(archiveEvent.RecordFiles.Where(rf => rf.StopRecord != null).ToList());
                var formatArguments = GenerateInputFormatArguments(archiveEvent.RecordFiles.Where(rf => rf.StopRecord != null).ToList());
                var startPosArguments = GenerateStartPosArguments(archiveEvent);
                var durationArguments = GenerateDurationArguments(archiveEvent);
                var fpsArguments = GenerateFpsArguments(archiveEvent, PackInfo);
                var outputFileName = GenerateFileName(archiveEvent);

                // Example: -f h264 -i "concat:a|b" -ss 00:00:30 -vcodec copy -t 00:04:00 -r 25
                // "out". Options that produce an empty string leave only extra spaces.
                var result = String.Format("{0} -i {1} {2} -vcodec copy {3} {4} \"{5}\"", formatArguments, inputFileArguments,
                    startPosArguments,
                    durationArguments, fpsArguments, outputFileName);
                ffmpegArgumentStrCollection.Add(new FfmpegArgument(result, GetTempFileName(), outputFileName, false));
            }
            return ffmpegArgumentStrCollection;
        }

        public override int GetCountFragments()
        {
            // One fragment per event, matching the number of arguments GenerateArguments yields.
            return PackInfo.ArchiveEvents.Count;
        }

        public override List<PackFragment> GetFragments()
        {
            throw new NotSupportedException();
        }

        public override void CreateDirectoryIfNotExist()
        {
            CreateDirectoryIfNotExist(OutputDirectory);
        }

        public override List<String> GetTempFiles()
        {
            return _tempFiles;
        }
        #endregion

        #region Private Methods

        private void CheckRecordFilesAvailability()
        {
            if (PackInfo.ArchiveEvents == null)
                throw new ArgumentNullException("archiveEvent");
            foreach (var archiveEvent in PackInfo.ArchiveEvents)
            {
                // An event with no record files at all rejects the whole pack.
                if (!archiveEvent.RecordFiles.Any())
                {
                    throw new RecordFilesCollectionIsEmptyException(String.Format("Список recordFile'ов события с id = {0} пуст.", archiveEvent.Id));
                }
            }
            //проверки (обязательные,но не критические):
            //каждый журнал событий связан хотя бы с одним сброшенным на диск recordFile'ом
            foreach (var archiveEvent in PackInfo.ArchiveEvents)
            {
                // Only the earliest file by StartRecord is inspected; the event is rejected when
                // that file is still unflushed, even if later files are flushed.
                if (archiveEvent.RecordFiles.OrderBy(rf => rf.StartRecord).First().StopRecord == null)
                {
                    throw new NoFlushedRecordFilesException(String.Format(
                        "Ни один пакет события с guid = {0} еще не был сброшен на диск.", archiveEvent.Id));
                }
            }
            {
                //файлы которые пометили на удаление, нельзя использовать для групповки
                var removedFiles = PackInfo.ArchiveEvents.SelectMany(ev => ev.RecordFiles).Where(rf => rf.IsRemoved && rf.StopRecord != null).ToList();
                // The first flushed file marked as removed aborts the pack, and its path becomes
                // the FileNotFoundException message; removed files that are unflushed pass this
                // check.
                if (removedFiles.Any())
                {
                    throw new System.IO.FileNotFoundException(removedFiles.First().FilePath);
                }
            }
        }

        private void CreateDirectoryIfNotExist(string directory)
        {
            // A null or empty path is logged before the ArgumentException is thrown.
            if (string.IsNullOrEmpty(directory))
            {
                var exceptionMessage = "CreateDirectoryIfNotExist: Недопустимое значение аргумента!";
                Logger.Error(exceptionMessage);
                throw new ArgumentException(exceptionMessage);
            }

            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }
        }

        private string GenerateFileName(IArchiveEvent archiveEvent)
        {
            // StopTime.Value throws InvalidOperationException for an event with no stop time, even
            // though GenerateDurationArguments tolerates that case.
            return GetFileName(OutputDirectory, _systemPerimeter.GetChannelById(archiveEvent.ChannelId, true), archiveEvent.StartTime,
                archiveEvent.StopTime.Value);
        }

        private RecordFileMetadata GenerateRecordFileMetadata(IArchiveEvent archiveEvent)
        { 
            return new RecordFileMetadata
            {
                StartTime = archiveEvent.StartTime,
                StopTime = archiveEvent.StopTime.Value,
            };
        }

        private string GenerateDurationArguments(IArchiveEvent archiveEvent)
        {
            if (archiveEvent.StopTime == null) return string.Empty;
            var firstPackStartTime = archiveEvent.RecordFiles.OrderBy(rf => rf.StartRecord).First().StartRecord;
            // Duration runs from the later of the event start and the first file's start. Example:
            // event 10:00–10:05 with the first file starting at 10:01 gives -t 00:04:00; with the
            // first file starting at 09:58 it gives -t 00:05:00.
            var duration = firstPackStartTime > archiveEvent.StartTime ? archiveEvent.StopTime.Value.Subtract(firstPackStartTime) : archiveEvent.StopTime.Value.Subtract(archiveEvent.StartTime);
            return "-t " + duration.ToString();
        }

        private string GenerateStartPosArguments(IArchiveEvent archiveEvent)
        {
            var eventStartTime = archiveEvent.StartTime;
            var firstPackStartTime = archiveEvent.RecordFiles.OrderBy(rf => rf.StartRecord).First().StartRecord;
            // Seek offset into the joined input. Example: event start 10:00:30 and first file
            // start 10:00:00 give -ss 00:00:30; a zero or negative offset omits -ss.
            var startPassageTime = eventStartTime.Subtract(firstPackStartTime);
            if (startPassageTime.TotalSeconds <= 0) return string.Empty;
            return "-ss " + startPassageTime.ToString();
        }

        private string GenerateInputFormatArguments(IList<IRecordFile> recordFiles)
        {
            // Only the first file in list order, not sorted order, decides the input format for
            // all inputs.
            var firstPackEncodeMode = recordFiles.First().EncodeMode;
            var vendor = recordFiles.First().Vendor;
            var ffmpegEncodeMode = ConvertEncodeMode(firstPackEncodeMode, vendor);
            return (ffmpegEncodeMode != string.Empty) ? "-f " + ffmpegEncodeMode : string.Empty;
        }

        private string ConvertEncodeMode(Entities.DeviceOriented.EncodeModes encodeMode, API.Vendor vendor)
        {
            // Dahua's Hai_Su mode is fed to ffmpeg as raw h264. Other unlisted modes return empty,
            // so no -f is emitted.
            if (vendor == API.Vendor.Dahua &&  encodeMode == Entities.DeviceOriented.EncodeModes.Hai_Su)
                return "h264";

            switch (encodeMode)
            {
                case Entities.DeviceOriented.EncodeModes.H264:
                    return "h264";
                case Entities.DeviceOriented.EncodeModes.Mjpeg:
                    return "mjpeg";
            }
            return string.Empty;
        }

        private string GenerateInputFileArguments(IList<IRecordFile> recordFiles)
        {
            // A single file is passed as a quoted path. Several files are joined through ffmpeg's
            // concat protocol in StartRecord order, for example "concat:a|b|c".
            if (recordFiles.Count == 1)
                return String.Format("\"{0}\"", recordFiles.First().FilePath);
            var result = new System.Text.StringBuilder("\"concat:");
            var lastRecordFile = recordFiles.OrderBy(rf => rf.StartRecord).Last();
            foreach (var recordFile in recordFiles.OrderBy(rf => rf.StartRecord))
            {
                result.Append(recordFile.FilePath);
                // Comparing by reference against the last sorted file keeps a trailing separator
                // out of the list.
                if (recordFile != lastRecordFile)
                    result.Append("|");
            }
            result.Append("\"");
            return result.ToString();
        }

        private string GenerateFpsArguments(IArchiveEvent archiveEvent, PackInfo packInfo)
        {
            var value = 0;
            // A nonzero PackInfo.Fps always wins. Otherwise only a first file in MJPEG mode
            // supplies its own rate; for example, Fps 0 with an MJPEG file at 12 gives "-r 12". In
            // every other case -r is omitted.
            if (packInfo.Fps != 0)
                value = packInfo.Fps;
            else if ((archiveEvent.RecordFiles.First().EncodeMode == Entities.DeviceOriented.EncodeModes.Mjpeg) && (archiveEvent.RecordFiles.First().Fps != 0))
                value = archiveEvent.RecordFiles.First().Fps;
            return value != 0 ? String.Format("-r {0}", value) : string.Empty;
        }

        /// <summary>
        ///     Serializes a object as a byte array
        /// </summary>
        /// <param name="obj">The object to be serialized</param>
        /// <returns></returns>
        private static byte[] ObjectToByteArray(object obj)
        {
            // XML-serializes the object using its runtime type. A null object yields null rather
            // than an empty array.
            if (obj == null) return null;
            var serializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
            var stream = new System.IO.MemoryStream();
            serializer.Serialize(stream, obj);
            return stream.ToArray();
        }
        #endregion
    }
}
