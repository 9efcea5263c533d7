/*
 * Exports archive footage to MP4 through ArchivePackDirector. Local builders read record files
 * written by Record; device builders take records from StandInChannel. Every test gets a new
 * database, a perimeter holding one Hik device, and an output folder under the database folder.
 * Pack runs the director and collects its Error and Finish events into _errors and
 * _finishedWithError; Outputs checks both and then measures each exported file with ffprobe.
 * Durations are compared within one second, and file names carry the channel and the start and
 * stop times. The cancel tests block ffmpeg on a named pipe so that it is caught while still
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JALTEVIK.API;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderException;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository;
using StandIn.Device;
using Xunit;
using Perimeter = JALTEVIK.BusinessLogic.SystemPerimeter.SystemPerimeter;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// Archive export through ArchivePackDirector and Debian's ffmpeg, from record files written as
    /// the recording chain writes them and from the stand-in device.
    /// </summary>
    [Collection("Database")]
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// The one day all records and fragments use; times within it come from At.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 5, 6);

        private readonly TestDatabase _db = new TestDatabase();
        private readonly RepositoryManager _repositories = new RepositoryManager();
        private readonly Perimeter _perimeter = SystemPerimeterTests.NewPerimeter();
        private readonly StandInDevice _device = SystemPerimeterTests.NewDevice(Guid.NewGuid(), Vendor.Hik);
        private readonly string _output;
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Stays null until Finish fires. Outputs uses Assert.False, which also fails on null, so a
        /// run that never finished is caught.
        /// </summary>
        private bool? _finishedWithError;

        public ExportTests()
        {
            SystemPerimeterTests.Add(_perimeter, _device);
            // The folder name contains a space, so every exported path passed to ffmpeg and
            // ffprobe has a space in it.
            _output = Path.Combine(_db.Folder, "export dir");
        }

        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// Index 0 appears as ch1 and index 1 as ch2 in the exported file names.
        /// </summary>
        private IChannel Channel(int index)
        {
            return _device.Channels.ElementAt(index);
        }

        private static TimeSpan At(int seconds)
        {
            // Seconds past 10:00:00, so At(5) is 10:00:05, shown as 10-00-05 in file names.
            return new TimeSpan(10, 0, seconds);
        }

        /// <summary>
        /// Writes an event of the channel recorded into files between the given seconds as the
        /// recording chain writes them: the stream's MJPEG frames at its frame rate, a record_file
        /// row per file and an event row holding them.
        /// </summary>
        private IArchiveEvent Record(IChannel channel, params int[] seconds)
        {
            // The seconds are file boundaries. For example, (0, 2, 5) writes two files, 0 to 2 s
            // and 2 to 5 s, and the event spans 0 to 5 s. At least one value is needed; a single
            // value writes no files.
            var stream = channel.RecordedStream;
            var archiveEvent = new ArchiveEvent(channel, Day + At(seconds[0]), Day + At(seconds.Last()), RecordEventType.RecordOrdinary);
            for (var n = 1; n < seconds.Length; n++)
            {
                // The path joins the channel id and the file's start second, so different channels
                // and different starts never share a path.
                var path = Path.Combine(_db.Folder, "records", channel.Id + "_" + seconds[n - 1]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = File.Create(path))
                {
                    // The frame count is the file's length times the frame rate; a 3-second file
                    // at rate f holds 3f copies of the blank frame.
                    for (var i = 0; i < (seconds[n] - seconds[n - 1]) * stream.FrameRate; i++)
                    {
                        file.Write(BlankMjpegFrame.Bytes, 0, BlankMjpegFrame.Bytes.Length);
                    }
                }
                var recordFile = new RecordFile
                {
                    FilePath = path, StartRecord = Day + At(seconds[n - 1]), StopRecord = Day + At(seconds[n]),
                    ChannelId = channel.Id, Fps = stream.FrameRate, EncodeMode = stream.EncodeMode,
                    VendorId = channel.CoupledDevice.Vendor.Id
                };
                _repositories.RecordFileRepository.Create(recordFile);
                archiveEvent.RecordFiles.Add(recordFile);
            }
            _repositories.ArchiveEventRepository.Create(archiveEvent);
            return archiveEvent;
        }

        private void Pack(ArchivePackBuilderBase builder, CancellationTokenSource cancellation = null)
        {
            // The handlers are attached before Pack runs, so no Error or Finish raised during
            // packing is missed. Callers inspect the results as soon as this returns, so they
            // treat Pack as blocking.
            var director = new ArchivePackDirector(builder);
            director.Error += (sender, e) => _errors.Add(e.Message);
            director.Finish += (sender, e) => _finishedWithError = e.HasError;
            director.Pack(cancellation ?? new CancellationTokenSource());
        }

        private PackInfoFragments Fragments(ExportArchiveMode mode, params PackFragment[] fragments)
        {
            // Both channels are exported by default; tests that want only channel 1 remove index 1
            // from IdChannels.
            return new PackInfoFragments
            {
                OutputDirectory = _output, PackFragments = fragments.ToList(),
                IdChannels = new List<long> { Channel(0).Id, Channel(1).Id }, ExportArchiveMode = mode
            };
        }

        /// <summary>
        /// The exported files with their durations by ffprobe; nothing else may be left.
        /// </summary>
        private Dictionary<string, double> Outputs()
        {
            Assert.Empty(_errors);
            Assert.False(_finishedWithError);
            // Keyed by file name. Any file not ending in .mp4 fails the test, so leftover
            // temporary files are caught.
            return Directory.GetFiles(_output).ToDictionary(Path.GetFileName, file =>
            {
                Assert.EndsWith(".mp4", file);
                // ffprobe prints only the container duration, in seconds, as a bare number. The
                // path is quoted because of the space in the folder name.
                var probe = Process.Start(new ProcessStartInfo("ffprobe",
                    "-v error -show_entries format=duration -of csv=p=0 \"" + file + "\"") { RedirectStandardOutput = true });
                var text = probe.StandardOutput.ReadToEnd();
                probe.WaitForExit();
                // The invariant culture makes the decimal point parse the same way on every
                // machine.
                return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
            });
        }

        private static void AssertDuration(double expected, double actual)
        {
            // Allows one second either way: an expected 5 accepts anything from 4 to 6.
            Assert.InRange(actual, expected - 1, expected + 1);
        }

        [Fact]
        public void LocalEventsWholeIntoOneFile()
        {
            // Files of 2 s and 3 s form one 5-second event, which is exported whole as one file
            // named by the event's start and end.
            Record(Channel(0), 0, 2, 5);
            var events = _repositories.ArchiveEventRepository
                .GetByChannelAndDateInterval(Channel(0).Id, Day, Day.AddDays(1), DateTime.Now).ToList();

            Pack(new LocalArchivePackingBuilderSimple(new PackInfo { OutputDirectory = _output, ArchiveEvents = events }, _perimeter));

            var output = Assert.Single(Outputs());
            Assert.Equal("cam_ch1_06.05.2024_10-00-00_06.05.2024_10-00-05.mp4", output.Key);
            AssertDuration(5, output.Value);
        }

        [Fact]
        public void LocalEventWithinLongerRecordsIsExportedAsLongAsItLasted()
        {
            // A motion event from 1 s to 7 s on a channel recording by hand from 0 s to 10 s.
            var manual = Record(Channel(0), 0, 4, 10);
            // The motion event shares both of the manual event's files, so the export must trim
            // them to the event's own bounds: 7 − 1 = 6 s, not the 10 s the files hold.
            var motion = new ArchiveEvent(Channel(0), Day + At(1), Day + At(7), RecordEventType.MotionDetection);
            foreach (var recordFile in manual.RecordFiles)
            {
                motion.RecordFiles.Add(recordFile);
            }
            _repositories.ArchiveEventRepository.Create(motion);
            var events = new List<IArchiveEvent> { _repositories.ArchiveEventRepository.GetById(motion.Id) };

            Pack(new LocalArchivePackingBuilderSimple(new PackInfo { OutputDirectory = _output, ArchiveEvents = events }, _perimeter));

            AssertDuration(6, Assert.Single(Outputs()).Value);
        }

        private LocalArchivePackingBuilderFragment LocalFragments(ExportArchiveMode mode)
        {
            // Two fragments on Day, 1 to 3 s and 5 to 7 s, each 2 s long, taken over both
            // channels.
            return new LocalArchivePackingBuilderFragment(Fragments(mode, new PackFragment(Day, At(1), At(3)),
                new PackFragment(Day, At(5), At(7))), _perimeter, new ArchiveController(_repositories));
        }

        [Fact]
        public void LocalFragmentsOfTwoChannelsIntoOneFileEach()
        {
            Record(Channel(0), 0, 4, 8);
            Record(Channel(1), 0, 4, 8);

            Pack(LocalFragments(ExportArchiveMode.OneFile));

            var outputs = Outputs();
            Assert.Equal(2, outputs.Count);
            // OneFile joins each channel's two 2-second fragments into 4 s of footage, named from
            // the first start, 10:00:01, to the last stop, 10:00:07.
            AssertDuration(4, outputs["cam_ch1_06.05.2024_10-00-01_06.05.2024_10-00-07.mp4"]);
            AssertDuration(4, outputs["cam_ch2_06.05.2024_10-00-01_06.05.2024_10-00-07.mp4"]);
        }

        [Fact]
        public void LocalFragmentsOfTwoChannelsIntoSeparateFiles()
        {
            Record(Channel(0), 0, 4, 8);
            // Channel 2 gets one 8-second file instead of two, so both of its fragments are cut
            // from the same file.
            Record(Channel(1), 0, 8);

            Pack(LocalFragments(ExportArchiveMode.Separate));

            var outputs = Outputs();
            // Separate mode writes one file per channel and fragment: 2 channels × 2 fragments = 4
            // files of 2 s each.
            Assert.Equal(4, outputs.Count);
            foreach (var name in new[] { "ch1_06.05.2024_10-00-01_06.05.2024_10-00-03", "ch1_06.05.2024_10-00-05_06.05.2024_10-00-07",
                "ch2_06.05.2024_10-00-01_06.05.2024_10-00-03", "ch2_06.05.2024_10-00-05_06.05.2024_10-00-07" })
            {
                AssertDuration(2, outputs["cam_" + name + ".mp4"]);
            }
        }

        [Fact]
        public void LocalFragmentsFoundCountRecordsOfEveryChannel()
        {
            Record(Channel(0), 0, 4);
            Record(Channel(1), 4, 8);

            // Channel 1 has records only from 0 to 4 s and channel 2 only from 4 to 8 s. Both
            // fragments are still returned, so a fragment counts as found when any listed channel
            // has records at its time.
            Assert.Equal(new[] { At(1), At(5) }, LocalFragments(ExportArchiveMode.OneFile).GetFragments().Select(f => f.Start).OrderBy(t => t));
        }

        [Fact]
        public void LocalFragmentsWhoseRecordsAreGoneEndInError()
        {
            // The record rows stay but their files are deleted. Packing then finds no footage and
            // must report exactly one PackingNotFoundException message and finish with HasError
            // set.
            foreach (var recordFile in Record(Channel(0), 0, 4, 8).RecordFiles)
            {
                File.Delete(recordFile.FilePath);
            }

            Pack(LocalFragments(ExportArchiveMode.OneFile));

            Assert.Equal(new PackingNotFoundException().Message, Assert.Single(_errors));
            Assert.True(_finishedWithError);
        }

        /// <summary>
        /// Records an event whose second record is a pipe held open that nobody writes, so ffmpeg
        /// waits on it until it is stopped; packs it and cancels once ffmpeg reads the pipe and
        /// the given number of files is in the output folder.
        /// </summary>
        private void PackAndCancelOnABlockedRecord(Func<IArchiveEvent, ArchivePackBuilderBase> builder, int outputs)
        {
            // Channel 2 gets two files, and the second is replaced by a FIFO at the same path.
            var archiveEvent = Record(Channel(1), 0, 4, 8);
            var blocked = archiveEvent.RecordFiles.Last().FilePath;
            File.Delete(blocked);
            Process.Start("mkfifo", "\"" + blocked + "\"").WaitForExit();
            // The shell opens the FIFO for writing on descriptor 3 and then sleeps. A reader
            // therefore gets no end of file and blocks waiting for data.
            var writer = Process.Start("sh", "-c \"exec 3>'" + blocked + "'; exec sleep 60\"");
            var cancellation = new CancellationTokenSource();
            var packing = Task.Run(() => Pack(builder(archiveEvent), cancellation));

            Process ffmpeg = null;
            // Polls every 100 ms, for about 10 s at most, until an ffmpeg whose command line names
            // the FIFO is running and the output folder holds at least the given number of files.
            for (var i = 0; i < 100 && (ffmpeg == null || Directory.GetFiles(_output).Length < outputs); i++)
            {
                Thread.Sleep(100);
                ffmpeg = Process.GetProcessesByName("ffmpeg").FirstOrDefault(process => CommandLine(process).Contains(blocked));
            }
            Assert.NotNull(ffmpeg);
            Assert.True(Directory.GetFiles(_output).Length >= outputs);
            cancellation.Cancel();

            // Packing must end within 10 s of the cancel, and that ffmpeg must exit within one
            // more second, so cancelling stops it rather than leaving it blocked.
            Assert.True(packing.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(ffmpeg.WaitForExit(1000));
            // The writer is killed only after these checks. While it holds the FIFO open, ffmpeg
            // cannot reach end of input, so its exit must come from the cancel.
            writer.Kill();
            // A cancel must not be reported through Error.
            Assert.Empty(_errors);
        }

        [Fact]
        public void CancelStopsFfmpegAndRemovesTemporaryFiles()
        {
            // The fragment builder ignores the event argument and exports both channels. One file
            // was in the folder before the cancel and none may remain after it.
            PackAndCancelOnABlockedRecord(archiveEvent => LocalFragments(ExportArchiveMode.OneFile), 1);

            Assert.Empty(Directory.GetFiles(_output));
        }

        [Fact]
        public void CancelWhileTheFinalFileIsWrittenDeletesItAndKeepsTheFinishedOnes()
        {
            var finished = Record(Channel(0), 0, 2);
            // The finished 2-second event is listed first, and its file must survive the cancel.
            // The blocked event's partial file, the second file counted before cancelling, must be
            // deleted.
            PackAndCancelOnABlockedRecord(blocked => new LocalArchivePackingBuilderSimple(
                new PackInfo { OutputDirectory = _output, ArchiveEvents = new List<IArchiveEvent> { finished, blocked } }, _perimeter), 2);

            Assert.Equal(new[] { "cam_ch1_06.05.2024_10-00-00_06.05.2024_10-00-02.mp4" }, Directory.GetFiles(_output).Select(Path.GetFileName));
        }

        private static string CommandLine(Process process)
        {
            try
            {
                // On Linux, /proc/<pid>/cmdline holds the process arguments separated by NUL
                // bytes. The FIFO path is still found by Contains because it sits within a single
                // argument.
                return File.ReadAllText("/proc/" + process.Id + "/cmdline");
            }
            catch (IOException)
            {
                // Another test's ffmpeg ended between the listing and the read.
                return "";
            }
        }

        [Fact]
        public void DeviceFragmentsOfTwoChannelsDownloadedIntoOneFileEach()
        {
            // Both channels get records from 0 to 4 s and from 4 to 10 s. The fragment from 1 to 3
            // s lies in the first record and the fragment from 6 to 9 s in the second.
            foreach (var channel in _device.Channels.Cast<StandInChannel>())
            {
                channel.AddRecord(Day + At(0), Day + At(4));
                channel.AddRecord(Day + At(4), Day + At(10));
            }
            var progress = 0;
            var builder = new DeviceArchivePackingBuilderFragment(Fragments(ExportArchiveMode.OneFile,
                new PackFragment(Day, At(1), At(3)), new PackFragment(Day, At(6), At(9))), _perimeter);
            // Counted with Interlocked, so increments from handlers running at the same time are
            // not lost.
            builder.OnDownloadedProgress += (sender, e) => Interlocked.Increment(ref progress);

            Pack(builder);

            var outputs = Outputs();
            Assert.Equal(2, outputs.Count);
            // Each channel's file joins 2 s and 3 s into about 5 s, named from 10:00:01 to
            // 10:00:09.
            AssertDuration(5, outputs["cam_ch1_06.05.2024_10-00-01_06.05.2024_10-00-09.mp4"]);
            AssertDuration(5, outputs["cam_ch2_06.05.2024_10-00-01_06.05.2024_10-00-09.mp4"]);
            Assert.True(progress > 0);
        }

        [Fact]
        public void DeviceFragmentsTakeEveryRecordOfTheirOwnDay()
        {
            // The first day's fragment spans two records; the next day records too, but not at
            // the time of its fragment.
            var channel = (StandInChannel)Channel(0);
            channel.AddRecord(Day + At(0), Day + At(4));
            channel.AddRecord(Day + At(4), Day + At(10));
            channel.AddRecord(Day.AddDays(1) + At(0), Day.AddDays(1) + At(4));
            var info = Fragments(ExportArchiveMode.Separate, new PackFragment(Day, At(2), At(7)),
                new PackFragment(Day.AddDays(1), At(5), At(7)));
            // Removing index 1 leaves only channel 1. The next day's fragment, 5 to 7 s, misses
            // that day's only record (0 to 4 s) and yields nothing, so there is one file of 7 − 2
            // = 5 s.
            info.IdChannels.RemoveAt(1);

            Pack(new DeviceArchivePackingBuilderFragment(info, _perimeter));

            var output = Assert.Single(Outputs());
            Assert.Equal("cam_ch1_06.05.2024_10-00-02_06.05.2024_10-00-07.mp4", output.Key);
            AssertDuration(5, output.Value);
        }

        [Fact]
        public void DeviceRecordsWhole()
        {
            var channel = (StandInChannel)Channel(0);
            channel.AddRecord(Day + At(0), Day + At(3));
            channel.AddRecord(Day + At(5), Day + At(9));
            // Records for the whole day are taken straight from the channel and passed to the
            // simple device builder, which exports each record whole: 3 s and 4 s.
            var records = channel.QueryRecordFiles(Day, Day.AddDays(1)).ToList();

            Pack(new DeviceArchivePackingBuilderSimple(new PackInfo { OutputDirectory = _output }, records));

            var outputs = Outputs();
            AssertDuration(3, outputs["cam_ch1_06.05.2024_10-00-00_06.05.2024_10-00-03.mp4"]);
            AssertDuration(4, outputs["cam_ch1_06.05.2024_10-00-05_06.05.2024_10-00-09.mp4"]);
        }

        [Fact]
        public void LostConnectionDuringDownloadEndsInError()
        {
            ((StandInChannel)Channel(0)).AddRecord(Day + At(0), Day + At(8));
            var info = Fragments(ExportArchiveMode.Separate, new PackFragment(Day, At(1), At(7)));
            info.IdChannels.RemoveAt(1);
            var builder = new DeviceArchivePackingBuilderFragment(info, _perimeter);
            // Disconnecting the device on a progress event cuts the download. The run must end
            // with exactly one DownloadedLostConnectionException message, HasError set, and
            // nothing left in the output folder.
            builder.OnDownloadedProgress += (sender, e) => _device.Disconnect();

            Pack(builder);

            Assert.Equal(new DownloadedLostConnectionException().Message, Assert.Single(_errors));
            Assert.True(_finishedWithError);
            Assert.Empty(Directory.GetFiles(_output));
        }

        [Fact]
        public void PackProcessEndsWhenFfmpegCannotStartAndFailsOnExitCode()
        {
            // Starting a path where no executable exists must leave the task faulted. The wait
            // uses the task's handle with a 10-second limit, so a hang fails the test instead of
            // blocking it.
            var missing = Task.Run(() => new PackProcess(Path.Combine(_db.Folder, "no-ffmpeg"), "-version", null).Start());
            Assert.True(((IAsyncResult)missing).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.NotNull(missing.Exception);

            // ffmpeg given an input file that does not exist exits with a failure code, which
            // Start must report as false.
            Assert.False(new PackProcess("ffmpeg", "-nostdin -v quiet -i \"" + Path.Combine(_db.Folder, "none") + "\" x.mp4", null).Start());
        }
    }
}
