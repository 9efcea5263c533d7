/*
 * Turns requested time fragments on a set of channels into ffmpeg argument trees that export
 * device archive recordings. For each channel it looks up the recordings that overlap the
 * fragments. Each recording is downloaded for the fragment's period, packed by a copy-only ffmpeg
 * step, and chained through concat steps, so one final argument reads the last joined file. In
 * OneFile mode all of a channel's fragments feed one chain and one output; otherwise every
 * fragment gets its own chain and output. Temporary paths gathered along the way go into one list
 * shared by all calls on the instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JALTEVIK.BusinessLogic.SystemPerimeter;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    /// <summary>
    /// GetTempFiles only holds the full list of intermediate files after the sequence from
    /// GenerateArguments has been enumerated, because the paths are added while that sequence runs.
    /// </summary>
    public class DeviceArchivePackingBuilderFragment : ArchivePackBuilderBase
    {
        #region field
        /// <summary>
        /// Filled once in the constructor, with one entry per requested id, and read by every later
        /// query; channels are not resolved again afterwards.
        /// </summary>
        private readonly List<IChannel> _channels = new List<IChannel>();
        /// <summary>
        /// Collects download, pack and concat paths as arguments are built; GetTempFiles returns
        /// this same list rather than a copy, so a caller holding it sees later additions.
        /// </summary>
        private readonly List<String> _tempFiles = new List<String>();
        #endregion field

        #region property
        /// <summary>
        /// Typed view of the base packInfo; the constructor hands a PackInfoFragments to the base,
        /// which is what makes this cast hold.
        /// </summary>
        private PackInfoFragments PackInfo
        {
            get { return (PackInfoFragments)packInfo; }
        }
        #endregion property

        public DeviceArchivePackingBuilderFragment(PackInfoFragments packInfo, ISystemPerimeter systemPerimeter)
        : base(packInfo)
        {
            foreach (var channelId in packInfo.IdChannels)
            {
                // Every id in the pack info adds one entry, in the order of the requested ids.
                _channels.Add(systemPerimeter.GetChannelById(channelId, false));
            }
        }

        public override void CheckStart()
        {
        }

        /// <summary>
        /// Records and fragments per channel are gathered eagerly, so the not-found check throws at
        /// call time. The returned sequence is lazy: downloads and argument building happen only as
        /// it is enumerated. A channel with no records is left out of the dictionaries, and both
        /// generators skip it.
        /// </summary>
        public override IEnumerable<FfmpegArgument> GenerateArguments(CancellationTokenSource cancellationTokenSource)
        {
            var files = new Dictionary<long, List<PlayBackDeviceRecord>>();
            var frags = new Dictionary<long, List<PackFragment>>();

            foreach (var channel in _channels)
            {
                var recordFiles = GetRecordFiles(channel, PackInfo.PackFragments);
                if (recordFiles.Count > 0)
                {
                    files.Add(channel.Id, recordFiles);
                }

                var fragments = GetFragmentsWithRecords(recordFiles, PackInfo.PackFragments);
                if (fragments.Count > 0)
                {
                    frags.Add(channel.Id, fragments);
                }
            }

            // Reached when no channel has any record overlapping the requested fragments.
            if (files.Count == 0 || frags.Count == 0)
            {
                throw new BuilderException.PackingNotFoundException();
            }

            if (PackInfo.ExportArchiveMode == ExportArchiveMode.OneFile)
            {
                return GenerateArgumentsInOneFile(cancellationTokenSource, files, frags);
            }
            return GenerateArgumentsInSeveralFile(cancellationTokenSource, files, frags);
        }

        /// <summary>
        /// Follows the same shape as GenerateArguments. In OneFile mode it counts one output per
        /// channel that has any fragment with records. It queries the channels again instead of
        /// reusing earlier results.
        /// </summary>
        public override int GetCountFragments()
        {
            if (PackInfo.ExportArchiveMode == ExportArchiveMode.OneFile)
            {
                return _channels.Count(channel => GetFragmentsWithRecords(GetRecordFiles(channel, PackInfo.PackFragments), PackInfo.PackFragments).Count > 0);
            }
            // One expected output for each fragment a channel has records for, as the arguments
            // are generated.
            return _channels.Sum(channel => GetFragmentsWithRecords(GetRecordFiles(channel, PackInfo.PackFragments), PackInfo.PackFragments).Count);
        }

        /// <summary>
        /// Pools the records of all channels, so a fragment is returned when any channel has a
        /// recording overlapping it, and each fragment appears once.
        /// </summary>
        public override List<PackFragment> GetFragments()
        {
            var records = new List<PlayBackDeviceRecord>();


            foreach (var channel in _channels)
            {
                records.AddRange(GetRecordFiles(channel, PackInfo.PackFragments));
            }

            return GetFragmentsWithRecords(records, PackInfo.PackFragments);
        }

        public override List<string> GetTempFiles()
        {
            return _tempFiles;
        }


        /// <summary>
        /// Relays a download's progress to this builder's subscribers, with the builder as sender
        /// instead of the DownloadingRecord.
        /// </summary>
        private void downloading_OnDownloadProgress(object sender, DownloadProgressUpdatedEventArgs e)
        {
            if (OnDownloadedProgress != null)
            {
                OnDownloadedProgress(this, e);
            }
        }


        /// <summary>
        /// Yields one argument per channel and fragment, in channel order. Each argument's children
        /// are built by downloading records during enumeration, and cancellation is checked before
        /// each fragment.
        /// </summary>
        private IEnumerable<FfmpegArgument> GenerateArgumentsInSeveralFile(CancellationTokenSource cancellationTokenSource, Dictionary<long, List<PlayBackDeviceRecord>> files, Dictionary<long, List<PackFragment>> frags)
        {

            foreach (var channel in _channels)
            {
                if (files.ContainsKey(channel.Id) && frags.ContainsKey(channel.Id))
                {
                    var recordFiles = files[channel.Id];
                    var fragments = frags[channel.Id];

                    foreach (var fragment in fragments)
                    {
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();

                        // Only this fragment's overlapping records feed the chain, in the order
                        // GetRecordFiles found them.
                        var recFiles = recordFiles
                            .Where(rec => PeriodNotIncludeFile(rec, fragment) == false)
                            .ToList();

                        var lastPackFile = String.Empty;
                        var childs = new List<FfmpegArgument>();

                        // Every record overlapping the fragment is downloaded for its part of the
                        // fragment, and the parts are joined in order.
                        foreach (var recordFile in recFiles)
                        {
                            lastPackFile = GenerateChildArguments(cancellationTokenSource, recordFile, childs, fragment, lastPackFile);
                        }

                        // If no record downloaded, lastPackFile stays empty and childs stays
                        // empty, but an argument is still yielded for the fragment.
                        yield return new FfmpegArgument("", lastPackFile, GetFileName(PackInfo.OutputDirectory, channel, fragment), childs);
                    }
                }
            }
        }

        /// <summary>
        /// Yields at most one argument per channel. childs and lastPackFile live outside the
        /// fragment loop, so the concat chain runs across every fragment of the channel. A record
        /// overlapping two fragments is downloaded and packed once for each of them.
        /// </summary>
        private IEnumerable<FfmpegArgument> GenerateArgumentsInOneFile(CancellationTokenSource cancellationTokenSource, Dictionary<long, List<PlayBackDeviceRecord>> files, Dictionary<long, List<PackFragment>> frags)
        {
            foreach (var channel in _channels)
            {
                if (files.ContainsKey(channel.Id) && frags.ContainsKey(channel.Id))
                {
                    var recordFiles = files[channel.Id];
                    var fragments = frags[channel.Id];
                    
                    var lastPackFile = String.Empty;
                    var childs = new List<FfmpegArgument>();

                    foreach (var fragment in fragments)
                    {
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();

                        var recFiles = recordFiles
                            .Where(rec => PeriodNotIncludeFile(rec, fragment) == false)
                            .ToList();
                        
                        foreach (var recordFile in recFiles)
                        {
                            lastPackFile = GenerateChildArguments(cancellationTokenSource, recordFile, childs, fragment, lastPackFile);
                        }
                    }

                    // The output name spans the earliest fragment start to the latest fragment
                    // end. For example, fragments 09:00-09:10 and 11:00-11:05 on one day give
                    // 09:00 to 11:05, a name that also covers the gap between them.
                    var start = fragments.Select(fr => fr.Date.Date.Add(fr.Start)).Min();
                    var end = fragments.Select(fr => fr.Date.Date.Add(fr.End)).Max();
                    var fileName = GetFileName(PackInfo.OutputDirectory, channel, start, end);
                    
                    yield return new FfmpegArgument("", lastPackFile, fileName, childs);
                }
            }
        }


        /// <summary>
        /// Downloads the record's part of the fragment, extends the chain in childs, and returns
        /// the path holding everything joined so far. The first successful download adds one pack
        /// step, whose output becomes lastPackFile. Each later download adds a pack step into a new
        /// temp file, plus a concat of the previous result with it into another temp file. For
        /// example, three records give pack A; then pack B and concat(A,B)=AB; then pack C and
        /// concat(AB,C)=ABC. A failed download adds nothing and returns lastPackFile unchanged.
        /// </summary>
        private String GenerateChildArguments(CancellationTokenSource cancellationTokenSource, PlayBackDeviceRecord record, List<FfmpegArgument> childs, PackFragment fragment, String lastPackFile)
        {
            var tempFileName = GetTempFileName();
            _tempFiles.Add(tempFileName + ".rva");
            if (DownloadingFile(cancellationTokenSource, record, fragment.DateStart, fragment.DateEnd, tempFileName))
            {
                if (childs.Count == 0)
                {
                    var fileName = GetTempFileName();
                    childs.Add(GenerateArgumentsFragmentsFromFile(record, fragment, fileName));
                    lastPackFile = fileName;
                }
                else
                {
                    var concateTempFile = GetTempFileName();
                    _tempFiles.Add(concateTempFile);
                    childs.Add(GenerateArgumentsFragmentsFromFile(record, fragment, concateTempFile));

                    var concatResultFile = GetTempFileName();
                    _tempFiles.Add(concatResultFile);
                    childs.Add(GenerateArgumentsConcateFragmentsInOneFile(lastPackFile, concateTempFile, concatResultFile));
                    lastPackFile = concatResultFile;
                }
            }

            // Added on every call, so the same path, or an empty string, can appear in the list
            // more than once.
            _tempFiles.Add(lastPackFile);
            return lastPackFile;
        }

        /// <summary>
        /// Pack reads record.TemporaryFileName, not the download path, and requires that file to
        /// exist at argument-building time. The argument's output name is built from the device,
        /// the channel and the record times.
        /// </summary>
        private FfmpegArgument GenerateArgumentsFragmentsFromFile(PlayBackDeviceRecord record, PackFragment fragment, String tempConcateFile)
        {
            var arg = Pack(record.TemporaryFileName, tempConcateFile, (API.Vendor)record.DeviceVendorType, fragment.Start, fragment.End);
            var fileName = GenerateFileName(record);
            return new FfmpegArgument(arg, record.TemporaryFileName, fileName, isDeleteInputFile: false);
        }
        private FfmpegArgument GenerateArgumentsConcateFragmentsInOneFile(String pathFile1, String pathFile2, String pathResult)
        {
            return GenerateArgumentsConcateFragmentsInOneFile(new List<String> { pathFile1, pathFile2 }, pathResult);
        }

        /// <summary>
        /// Joins the paths with '|' for ffmpeg's concat: protocol, which reads the inputs back to
        /// back, and copies the codecs without re-encoding. For example, paths a and b with result
        /// r give -i "concat:a|b" -codec copy "r". The list must not be empty, because Remove would
        /// then get a negative index.
        /// </summary>
        private FfmpegArgument GenerateArgumentsConcateFragmentsInOneFile(List<String> paths, String pathResult)
        {
            var sb = new StringBuilder();
            foreach (var pathfile in paths)
            {
                sb.AppendFormat("{0}|", pathfile);
            }

            sb.Remove(sb.Length - 1, 1);
            var arg = String.Format("-i \"concat:{0}\" -codec copy \"{1}\"", sb, pathResult);

            return new FfmpegArgument(arg, pathResult);
        }


        /// <summary>
        /// Returns true at once when the path already exists, so an existing file is reused without
        /// downloading. Otherwise it blocks in DownloadingRecord.Execute and converts the
        /// AggregateException raised from its task result.
        /// </summary>
        private bool DownloadingFile(CancellationTokenSource cancellationTokenSource, PlayBackDeviceRecord fragmentRecord, DateTime dateStart, DateTime dateEnd, String path)
        {
            if (File.Exists(path))
            {
                return true;
            }
            try
            {
                if (cancellationTokenSource != null)
                {
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                }
                var downloading = new DownloadingRecord(fragmentRecord, path, dateStart, dateEnd, cancellationTokenSource);

                downloading.OnDownloadProgress += downloading_OnDownloadProgress;
                return downloading.Execute();
            }
            catch (OperationCanceledException ex)
            {
                throw ex;
            }
            catch (AggregateException ex)
            {
                // Task.Result wraps the completion's outcome. A stopped download surfaces as
                // TaskCanceledException, which is also an OperationCanceledException and so is
                // turned into a plain cancellation here.
                if (ex.InnerExceptions.Any(innerExc => innerExc is TaskCanceledException || innerExc is OperationCanceledException))
                {
                    throw new OperationCanceledException();
                }

                // A completion faulted by a device status change carries
                // DownloadedLostConnectionException, which is rethrown unwrapped.
                if (ex.InnerExceptions.Any(innerExc => innerExc is TaskCanceledException || innerExc is BuilderException.DownloadedLostConnectionException))
                {
                    throw new BuilderException.DownloadedLostConnectionException();
                }

                throw;
            }
        }

        /// <summary>
        /// Queries the channel once per fragment, over the fragment's day plus its Start and End
        /// offsets. Each record is kept once, matched by its string form and channel id, in
        /// first-seen order. For example, fragments 10:00-11:00 and 10:30-12:00 that both return a
        /// file 10:20-10:50 keep it once.
        /// </summary>
        private List<PlayBackDeviceRecord> GetRecordFiles(IChannel channel, List<PackFragment> fragments)
        {
            var records = new List<PlayBackDeviceRecord>();
            foreach (var fragment in fragments)
            {
                var recs = channel.QueryRecordFiles(fragment.Date.Date.Add(fragment.Start), fragment.Date.Date.Add(fragment.End));
                foreach (var file in recs)
                {
                    if (records.FirstOrDefault(f => f.ToString() == file.ToString() && f.CoupledChannel.Id == file.CoupledChannel.Id) == null)
                    {
                        records.Add(file);
                    }
                }
            }
            return records;
        }

        /// <summary>
        /// Example: a record 10:00-10:30 and a fragment 10:30-10:45. The fragment start is not
        /// after EndTime, so the fragment counts as overlapping and the method returns false.
        /// </summary>
        private bool PeriodNotIncludeFile(PlayBackDeviceRecord record, PackFragment fragment)
        {
            // Excluded only when the fragment lies wholly before the record starts or wholly after
            // it ends, dates included, so touching edges count as overlap.
            if ((fragment.DateStart < record.NetRecordFileInfo.StartTime && fragment.DateEnd < record.NetRecordFileInfo.StartTime)
                || (fragment.DateStart > record.NetRecordFileInfo.EndTime && fragment.DateEnd > record.NetRecordFileInfo.EndTime))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the records first, so fragments come out in the order records first overlap them,
        /// not in the requested order. A fragment equal in Date, Start and End to one already added
        /// is skipped.
        /// </summary>
        private List<PackFragment> GetFragmentsWithRecords(IEnumerable<PlayBackDeviceRecord> recordFiles, List<PackFragment> fragments)
        {
            var recordedFragments = new List<PackFragment>();

            foreach (var record in recordFiles)
            {
                foreach (var fragment in fragments)
                {
                    if (PeriodNotIncludeFile(record, fragment) == false)
                    {
                        if (recordedFragments.FirstOrDefault(fr => fr.Date == fragment.Date && fr.Start == fragment.Start && fr.End == fragment.End) == null)
                        {
                            recordedFragments.Add(fragment);
                        }
                    }
                }
            }
            return recordedFragments;
        }

        /// <summary>
        /// The name is the device name, a space, the channel name, then the start and end times
        /// formatted with DateTimePattern, joined by hyphens. GetFormatFile and
        /// CreateNewFileIfExist then turn it into a path under OutputDirectory.
        /// </summary>
        private String GenerateFileName(PlayBackDeviceRecord record)
        {
            var fileName = String.Format("{0} {1}-{2}-{3}", record.CoupledChannel.CoupledDevice.Name,
                                            record.CoupledChannel.Name,
                                            record.NetRecordFileInfo.StartTime.ToString(DateTimePattern),
                                            record.NetRecordFileInfo.EndTime.ToString(DateTimePattern));
            return CreateNewFileIfExist(Path.Combine(OutputDirectory, GetFormatFile(fileName)));
        }

        /// <summary>
        /// Builds a stream-copy argument. For Dahua, -f h264 is placed before -i so the input is
        /// read as raw H.264. Other vendors leave that prefix empty, so the string starts with a
        /// space.
        /// </summary>
        private String Pack(String inputFilePath, String outputFilePath, API.Vendor vendor, TimeSpan start, TimeSpan end)
        {
            if (!File.Exists(inputFilePath))
            {
                throw new FileNotFoundException("входной файл не найден", "inputFilePath");
            }
            if (String.IsNullOrEmpty(outputFilePath))
            {
                throw new ArgumentNullException("outputFilePath");
            }
            if (vendor == null)
            {
                throw new ArgumentNullException("vendor");
            }

            var format = vendor == API.Vendor.Dahua ? "-f h264" : string.Empty;

            return string.Format("{0} -i \"{1}\" -vcodec copy \"{2}\"", format, inputFilePath, outputFilePath);
        }
    }
}
