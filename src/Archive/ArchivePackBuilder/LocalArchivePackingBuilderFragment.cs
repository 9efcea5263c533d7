/*
 * Builds ffmpeg command chains that export archived recordings of the chosen channels, limited to
 * requested time fragments. The constructor resolves the channels once. GenerateArguments then
 * asks the archive controller for finished, on-disk record files per channel and keeps the
 * fragments those files overlap. It yields one top-level argument per output: one per channel, or
 * one per channel fragment. Each argument carries an ordered list of child commands that remux
 * every record, cut it to the fragment and merge the pieces by pairwise concatenation. Every
 * intermediate path goes into a shared list that GetTempFiles hands to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    public class LocalArchivePackingBuilderFragment : ArchivePackBuilderBase
    {
        #region Fields

        private readonly IArchiveController _controller;

        /// <summary>
        /// Typed view of the base class's packInfo field; the cast throws InvalidCastException if
        /// that field holds any other type.
        /// </summary>
        private PackInfoFragments PackInfo
        {
            get { return (PackInfoFragments) packInfo; }
        }

        /// <summary>
        /// Filled in the constructor in IdChannels order, and that order sets the order of the
        /// generated outputs.
        /// </summary>
        private readonly List<IChannel> _channels = new List<IChannel>();
        /// <summary>
        /// Grows while the argument sequence is enumerated, and GetTempFiles returns this same
        /// instance, so it is complete only after enumeration ends.
        /// </summary>
        private readonly List<string> _tempFiles = new List<string>();

        #endregion

        #region .ctors

        public LocalArchivePackingBuilderFragment(PackInfoFragments packInfo, ISystemPerimeter systemPerimeter, IArchiveController controller)
            : base(packInfo)
        {
            _controller = controller;
            foreach (var idChannel in packInfo.IdChannels)
            {
                // One entry per id, duplicates included, each looked up with the flag true.
                _channels.Add(systemPerimeter.GetChannelById(idChannel, true));
            }
        }

        #endregion

        #region IArchivePackingBuilder implementation

        public override void CheckStart()
        {
        }

        /// <summary>
        /// Not an iterator itself, so the record lookups and the PackingNotFoundException check run
        /// at call time. The mode builders it returns are lazy: their cancellation checks, temp
        /// names and commands appear only as the caller enumerates them.
        /// </summary>
        public override IEnumerable<FfmpegArgument> GenerateArguments(CancellationTokenSource cancellationTokenSource)
        {
            var files = new Dictionary<long, List<IRecordFile>>();
            var frags = new Dictionary<long, List<PackFragment>>();

            foreach (var channel in _channels)
            {
                // A channel with records but no overlapping fragment gets a files entry only; both
                // mode builders skip any channel missing from either dictionary.
                var records = GetRecordFiles(channel.Id, PackInfo.PackFragments);
                if (records.Count > 0)
                    files.Add(channel.Id, records);
                var fragments = GetFragmentsWithRecords(records, PackInfo.PackFragments);
                if (fragments.Count > 0)
                    frags.Add(channel.Id, fragments);
            }

            // Throws when no channel has usable records, or when no record overlaps any requested
            // fragment.
            if (files.Count == 0 || frags.Count == 0)
                throw new BuilderException.PackingNotFoundException();

            return PackInfo.ExportArchiveMode == ExportArchiveMode.OneFile
                ? GenerateArgumentsInOneFile(cancellationTokenSource, files, frags)
                : GenerateArgumentsInSeveralFile(cancellationTokenSource, files, frags);
        }

        public override int GetCountFragments()
        {
            // In OneFile mode there is one output per channel with recorded fragments. Otherwise,
            // there is one output for every recorded fragment of every channel.
            if (PackInfo.ExportArchiveMode == ExportArchiveMode.OneFile)
                return _channels.Count(channel => GetFragmentsWithRecords(GetRecordFiles(channel.Id, PackInfo.PackFragments), PackInfo.PackFragments).Count > 0);

            return _channels.Sum(channel => GetFragmentsWithRecords(GetRecordFiles(channel.Id, PackInfo.PackFragments), PackInfo.PackFragments).Count);
        }

        public override List<PackFragment> GetFragments()
        {
            // Records from all channels are pooled, so a fragment is returned if any channel
            // recorded during it, and each distinct Date/Start/End appears once.
            var recordFiles = new List<IRecordFile>();
            // Отсюда начинается чтение записи
            foreach (var channel in _channels)
            {
                recordFiles.AddRange(GetRecordFiles(channel.Id, PackInfo.PackFragments));
            }
            return GetFragmentsWithRecords(recordFiles, PackInfo.PackFragments);
        }

        public override List<string> GetTempFiles()
        {
            return _tempFiles;
        }

        #endregion

        #region Methods Generate Many files

        /// <summary>
        /// One output per fragment per channel; childs and lastPackFile restart for each fragment,
        /// so each output is built only from its own commands.
        /// </summary>
        private IEnumerable<FfmpegArgument> GenerateArgumentsInSeveralFile(CancellationTokenSource cancellationTokenSource, Dictionary<long, List<IRecordFile>> files, Dictionary<long, List<PackFragment>> frags)
        {
            foreach (var channel in _channels)
            {
                if (!files.ContainsKey(channel.Id) || !frags.ContainsKey(channel.Id))
                    continue;

                var recordFiles = files[channel.Id];
                var fragments = frags[channel.Id];

                foreach (var fragment in fragments)
                {
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    // Fragments in frags came from these same records, so at least one file
                    // overlaps and lastPackFile ends non-empty.
                    var fragmentFiles = recordFiles.Where(rec => !PeriodNotIncludeFile(rec, fragment)).ToList();
                    var lastPackFile = string.Empty;
                    var childs = new List<FfmpegArgument>();
                    foreach (var file in fragmentFiles)
                    {
                        lastPackFile = GenerateChildArguments(file, childs, fragment, lastPackFile);
                    }

                    var fileName = GetFileName(PackInfo.OutputDirectory, channel, fragment);
                    // The top-level argument has no command text of its own; its source is the
                    // final merged temp file, and childs holds, in run order, the commands that
                    // produce it.
                    yield return
                        new FfmpegArgument(
                            "",
                            lastPackFile,
                            fileName,
                            childs);
                }
            }
        }

        #endregion

        #region Generate child

        #region One file

        /// <summary>
        /// Here childs and lastPackFile span every fragment of a channel, so all cuts from all
        /// fragments are chained into a single result per channel.
        /// </summary>
        private IEnumerable<FfmpegArgument> GenerateArgumentsInOneFile(CancellationTokenSource cancellationTokenSource, Dictionary<long, List<IRecordFile>> files, Dictionary<long, List<PackFragment>> frags)
        {
            foreach (var channel in _channels)
            {
                if (files.ContainsKey(channel.Id) && frags.ContainsKey(channel.Id))
                {
                    var recordFiles = files[channel.Id];
                    var fragments = frags[channel.Id];

                    var lastPackFile = string.Empty;
                    var childs = new List<FfmpegArgument>();
                    foreach (var fragment in fragments)
                    {
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();

                        var fragmentFiles = recordFiles.Where(rec => !PeriodNotIncludeFile(rec, fragment)).ToList();
                        
                        foreach (var file in fragmentFiles)
                        {
                            lastPackFile = GenerateChildArguments(file, childs, fragment, lastPackFile);
                        }
                    }
                    {
                        // The name covers the whole span, gaps included: fragments 10:00–10:15 and
                        // 14:00–14:30 on one date give a name from 10:00 to 14:30 of that date.
                        var start = fragments.Select(fr => fr.Date.Date + fr.Start).Min();
                        var end = fragments.Select(fr => fr.Date.Date + fr.End).Max();

                        var fileName = GetFileName(PackInfo.OutputDirectory, channel, start, end);
                        yield return
                            new FfmpegArgument(
                                "",
                                lastPackFile,
                                fileName,
                                childs);
                    }
                }
            }
        }

        /// <summary>
        /// Appends commands for one record in run order and returns the path that holds everything
        /// merged so far. With three records: pack1, cut1 gives cut1; pack2, cut2, concat(cut1,
        /// cut2) gives r2; pack3, cut3, concat(r2, cut3) gives r3. Each concat reads earlier
        /// outputs, so the list must run in order.
        /// </summary>
        private string GenerateChildArguments(IRecordFile record, List<FfmpegArgument> childs, PackFragment fragment, string lastPackFile)
        {
            var tempConcateFile = GetTempFileName();
            _tempFiles.Add(tempConcateFile);
            if (childs.Count == 0)
            {
                var outputCutFile = PackAndCutFragmentInFile(record, childs, fragment);
                lastPackFile = outputCutFile;
            }
            else
            {
                var outputCutFile = PackAndCutFragmentInFile(record, childs, fragment);

                var result = GetTempFileName();
                _tempFiles.Add(result);
                var argument = GenerateArgumentsConcateFragmentsInOneFile(lastPackFile, outputCutFile, result);
                childs.Add(argument);

                lastPackFile = result;
            }
            _tempFiles.Add(lastPackFile);
            return lastPackFile;
        }

        /// <summary>
        /// The cut reads the packed temp file, so the pack command must precede it in childs.
        /// </summary>
        private string PackAndCutFragmentInFile(IRecordFile record, List<FfmpegArgument> childs, PackFragment fragment)
        {
            // Packing
            var tempConcateFile = GetTempFileName();
            _tempFiles.Add(tempConcateFile);
            var argument = GenerateArgumentsFragmentsFromFile(record, fragment, tempConcateFile);
            childs.Add(argument);

            // Cutting
            var outputCutFile = GetTempFileName();
            _tempFiles.Add(outputCutFile);
            var cutArgument = GenerateArgumentsCutFragmentsFromFile(record, fragment, tempConcateFile, outputCutFile);
            childs.Add(cutArgument);

            return outputCutFile;
        }

        /// <summary>
        /// The value passed to -t is a length, not an end time: GetPeriodForRecord returns an
        /// offset into the file and the length to copy.
        /// </summary>
        private FfmpegArgument GenerateArgumentsCutFragmentsFromFile(IRecordFile record, PackFragment fragment, string fileSource, string fileDestionation)
        {
            TimeSpan start, end;
            GetPeriodForRecord(record, fragment, out start, out end);

            // With -ss after -i, ffmpeg seeks on the output side; -vcodec copy copies the video
            // stream without re-encoding.
            var generateArgsToFragmenting = "-i \"" + fileSource + "\" -ss " + start + " -t " + end + " -vcodec copy \"" + fileDestionation + "\"";

            return new FfmpegArgument(generateArgsToFragmenting, fileSource, fileDestionation, false);
        }

        private FfmpegArgument GenerateArgumentsFragmentsFromFile(IRecordFile record, PackFragment fragment, string tempConcateFile)
        {
            // The whole record is remuxed here; the fragment's bounds take effect only in the
            // later cut step.
            var generateStrArgs = Pack(record.FilePath, tempConcateFile, record.Vendor, fragment.Start, fragment.End);

            return new FfmpegArgument(generateStrArgs, "", tempConcateFile, false);
        }

        private FfmpegArgument GenerateArgumentsConcateFragmentsInOneFile(string pathFile1, string pathFile2, string pathResult)
        {
            return GenerateArgumentsConcateFragmentsInOneFile(new List<string> { pathFile1, pathFile2 }, pathResult);
        }

        /// <summary>
        /// Builds an ffmpeg concat-protocol input such as "concat:a|b" with codecs copied. The
        /// trailing '|' is removed, so an empty list would make Remove get -1 and throw; callers
        /// here always pass two paths.
        /// </summary>
        private FfmpegArgument GenerateArgumentsConcateFragmentsInOneFile(List<string> paths, string pathResult)
        {
            var sb = new StringBuilder();
            foreach (var path in paths)
            {
                sb.AppendFormat("{0}|", path);
            }

            sb.Remove(sb.Length - 1, 1);

            var generateStrArgs = string.Format("-i \"concat:{0}\" -codec copy \"{1}\"", sb, pathResult);
            return new FfmpegArgument(generateStrArgs, pathResult);
        }

        /// <summary>
        /// Checks its inputs and returns a remux command that copies the entire input file's video
        /// stream.
        /// </summary>
        private string Pack(string inputFilePath, string outputFilePath, API.Vendor vendor, TimeSpan start, TimeSpan end)
        {
            if (!File.Exists(inputFilePath))
                throw new FileNotFoundException("входной файл не найден", "inputFilePath");

            if (string.IsNullOrEmpty(outputFilePath))
                throw new ArgumentNullException("outputFilePath");

            if (vendor == null)
                throw new ArgumentNullException("vendor");

            // Placed before -i, "-f h264" forces the raw H.264 demuxer for Dahua files; other
            // vendors are left to ffmpeg's format probing.
            var forceFormat = vendor == API.Vendor.Dahua
                                  ? "-f h264"
                                  : string.Empty;
            return string.Format("{0} -i \"{1}\" -vcodec copy \"{2}\"", forceFormat, inputFilePath, outputFilePath);
        }

        #endregion

        #endregion

        #region Helpers

        /// <summary>
        /// Метод получения записи файловых сущностей для заданного канала и фрагментов
        /// </summary>
        private List<IRecordFile> GetRecordFiles(long idChannel, List<PackFragment> fragments)
        {
            // Keeps only files with StopRecord set, the first occurrence of each Id across all
            // events, and only files present on disk at call time.
            var events = _controller.GetArchiveEvents(idChannel, fragments);
            var result = new List<IRecordFile>();

            foreach (var archiveEvent in events)
            {
                foreach (var file in archiveEvent.RecordFiles)
                {
                    if (file.StopRecord.HasValue)
                        if (result.FirstOrDefault(f => f.Id == file.Id) == null)
                        {
                            if (File.Exists(file.FilePath))
                                result.Add(file);
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// The outer loop runs over records, so fragments come out in the order they are first
        /// matched, not in the order of the fragments list; in OneFile mode this order sets the
        /// concatenation order. Equal Date/Start/End values are added once.
        /// </summary>
        private List<PackFragment> GetFragmentsWithRecords(IEnumerable<IRecordFile> recordFiles, List<PackFragment> fragments)
        {
            var result = new List<PackFragment>();
            
            foreach (var rec in recordFiles)
            {
                foreach (var fragment in fragments)
                {
                    if (!PeriodNotIncludeFile(rec, fragment))
                        if (result.FirstOrDefault(fr => fr.Date == fragment.Date && fr.Start == fragment.Start && fr.End == fragment.End) == null)//не добавляем повтороно
                            result.Add(fragment);
                }

            }
            return result;
        }


        /// <summary>
        /// True when the record is unfinished, or when the fragment lies wholly before StartRecord
        /// or wholly after StopRecord, using full dates. The comparisons are strict, so touching
        /// counts as overlap: a record 10:00–10:30 and a fragment 10:30–10:45 overlap.
        /// </summary>
        private bool PeriodNotIncludeFile(IRecordFile record, PackFragment fragment)
        {
            if (record.StopRecord == null)
                return true;

            return fragment.DateStart < record.StartRecord && fragment.DateEnd < record.StartRecord ||
                fragment.DateStart > record.StopRecord.Value && fragment.DateEnd > record.StopRecord.Value;
        }

        /// <summary>
        /// Uses time of day only. The defaults cover the whole file, for example 30 minutes for a
        /// record 10:00–10:30. A fragment 09:50–10:40 keeps those defaults: offset 0, length 30
        /// minutes.
        /// </summary>
        private void GetPeriodForRecord(IRecordFile record, PackFragment fragment, out TimeSpan startPosition, out TimeSpan endPosition)
        {
            var dist = record.StopRecord.Value.TimeOfDay - record.StartRecord.TimeOfDay;
            startPosition = TimeSpan.Zero; //по умолчанию - начать с начала файла
            endPosition = dist; // по умолчанию - кончить концом файла

            // если задан старт упаковки и он воникает во время записи, и находится не в самом начали
            if (fragment.Start > record.StartRecord.TimeOfDay)
            {
                // For example, fragment 10:10 against a record starting at 10:00 gives an offset
                // of 10 minutes.
                startPosition = fragment.Start - record.StartRecord.TimeOfDay;
            }

            // Если интересующий конец должен наступать раньше конца записи
            if (fragment.End < record.StopRecord.Value.TimeOfDay)
            {
                // Record 10:00–10:30, fragment 10:10–10:20 gives a length of 20 − 10 = 10 minutes.
                // A fragment 09:50–10:20 keeps offset 0 and gives 20 minutes.
                endPosition = fragment.End - record.StartRecord.TimeOfDay - startPosition;
                return;
            }

            // Если конец упаковки захватывает конец файла, уменьшим время, взяв время равное времени с начала до конца файла
            if (fragment.Start > record.StartRecord.TimeOfDay && fragment.Start < record.StopRecord.Value.TimeOfDay && fragment.End > record.StopRecord.Value.TimeOfDay)
            {
                // Record 10:00–10:30, fragment 10:10–10:40 gives 30 − 10 = 20 minutes, running
                // from the offset to the end of the file.
                endPosition = dist - startPosition;
            }
        }
        #endregion
    }
}
