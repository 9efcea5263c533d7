/*
 * Tests the static helpers against the real file system, the host's drives and the network: folder
 * size, emptiness and deletion, drive space compared with the df tool, validation patterns, unit
 * conversion, interval overlap, loopback reachability and the export file mask setting. Each
 * instance works in a fresh folder under the temp path, and Dispose removes that folder if it
 * still exists. The drive test starts df with GNU options, so it needs a Unix-like host that has
 * it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Helpers;
using Xunit;

namespace JALTEVIK.BusinessLogic.Tests
{
    public class HelpersTests : IDisposable
    {
        /// <summary>
        /// The Guid in N format keeps the folders of separate instances apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jaltevik-helpers-" + Guid.NewGuid().ToString("N"));

        public HelpersTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The delete is recursive because tests leave nested files, and the folder may already
            // be gone after DeleteDirectory.
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void FolderSizeEmptyAndDeleteWalkTheWholeTree()
        {
            var sub = Path.Combine(_folder, "a", "b");
            Directory.CreateDirectory(sub);
            // A tree that holds only empty folders counts as empty.
            Assert.True(DriveHelper.IsFolderEmpty(_folder));

            File.WriteAllBytes(Path.Combine(_folder, "one.bin"), new byte[100]);
            var readOnly = Path.Combine(sub, "two.bin");
            File.WriteAllBytes(readOnly, new byte[50]);
            // The read-only file checks that DeleteDirectory still removes the whole tree.
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);

            // 100 + 50 = 150 bytes: the size includes files in nested folders.
            Assert.Equal(150, DriveHelper.FolderSize(_folder));
            Assert.False(DriveHelper.IsFolderEmpty(_folder));
            // A missing folder is reported as not empty and as size 0.
            Assert.False(DriveHelper.IsFolderEmpty(Path.Combine(_folder, "missing")));
            Assert.Equal(0, DriveHelper.FolderSize(Path.Combine(_folder, "missing")));

            DriveHelper.DeleteDirectory(_folder);
            Assert.False(Directory.Exists(_folder));
        }

        [Fact]
        public void SpaceIsThatOfTheDriveWithTheLongestMatchingRoot()
        {
            // df names the file system that holds the folder, its size and its free bytes.
            var df = Process.Start(new ProcessStartInfo("df", "-B1 --output=size,avail \"" + _folder + "\"") { RedirectStandardOutput = true });
            // The first line of output is the header; the second holds the size and the available
            // bytes, in that order.
            var expected = df.StandardOutput.ReadToEnd().Split('\n')[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();

            var free = DriveHelper.GetFreeSpaceOnDrive(_folder);
            var total = DriveHelper.GetTotalSpaceOnDrive(_folder);

            Assert.Equal(expected[0], total);
            // Free space can change while the test runs, so a 64 MiB margin is allowed on each
            // side.
            Assert.InRange(free, expected[1] - 64L * 1024 * 1024, expected[1] + 64L * 1024 * 1024);
            // A relative path matches no drive root and gives 0.
            Assert.Equal(0, DriveHelper.GetTotalSpaceOnDrive("relative/path"));
            // One entry a drive, though a mount point such as /dev/shm may be listed twice.
            Assert.True(DriveHelper.GetFreeSpaceOnDrives().ContainsKey(DriveHelper.GetDrive(_folder).Name));
            // Writable only when the directory exists.
            Assert.True(DriveHelper.IsDirectoryWritable(_folder));
            Assert.False(DriveHelper.IsDirectoryWritable(Path.Combine(_folder, "missing")));
        }

        [Fact]
        public void ValidateHelperUsesThePatternsOfTheResources()
        {
            // A dotted quad with every part up to 255 passes; a part of 256, or only three parts,
            // fails.
            Assert.True(ValidateHelper.IsMatchIp("192.168.1.254"));
            Assert.False(ValidateHelper.IsMatchIp("192.168.1.256"));
            Assert.False(ValidateHelper.IsMatchIp("1.2.3"));

            // True means an invalid symbol was found: letters, digits and the underscore are
            // allowed, while a space or a hyphen is not.
            Assert.False(ValidateHelper.IsMatchInvalidSymbols("Operator_1"));
            Assert.True(ValidateHelper.IsMatchInvalidSymbols("Oper ator"));
            Assert.True(ValidateHelper.IsMatchInvalidSymbols("pass-word"));

            // Underscores alone are not enough; one letter or digit is needed.
            Assert.True(ValidateHelper.IsMatchAtLeastOneLetterOrNumber("__a__"));
            Assert.False(ValidateHelper.IsMatchAtLeastOneLetterOrNumber("___"));
        }

        [Fact]
        public void ConvertHelperUsesBinaryUnits()
        {
            // 1536 / 1024 = 1.5: every conversion uses powers of 1024.
            Assert.Equal(1.5, ConvertHelper.BytesToKilobytes(1536));
            Assert.Equal(2.0, ConvertHelper.BytesToMegabytes(2L * 1024 * 1024));
            Assert.Equal(3.0, ConvertHelper.BytesToGigabytes(3L * 1024 * 1024 * 1024));
            Assert.Equal(2048.0, ConvertHelper.KilobytesToBytes(2));
        }

        [Fact]
        public void IntervalsOverlapInEitherOrderAndWhenTheyTouch()
        {
            // Intervals that touch at 3 overlap, and reversed bounds such as 5..1 and 4..2 are
            // handled as 1..5 and 2..4.
            Assert.True(AlgorithmHelper.IsIntersection(1, 3, 3, 5));
            Assert.True(AlgorithmHelper.IsIntersection(5, 1, 4, 2));
            // 1..2 and 3..4 are disjoint; the last case gives the same two intervals with reversed
            // bounds.
            Assert.False(AlgorithmHelper.IsIntersection(1, 2, 3, 4));
            Assert.False(AlgorithmHelper.IsIntersection(4, 3, 2, 1));
        }

        [Fact]
        public void LoopbackHostIsAvailable()
        {
            Assert.True(NetHelper.IsHostAvailable(IPAddress.Loopback));
        }

        [Fact]
        public void ExportFileMaskGetsItsLeadingDot()
        {
            // The setting yields the mask with its leading dot.
            Assert.Equal(".mp4", ApplicationSettings.ExportFileMask);
        }
    }
}
