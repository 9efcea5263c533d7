/*
 * Base for builders that turn a pack description into ffmpeg arguments for exporting archive
 * fragments. Subclasses supply the start check, the argument generation, and the fragment and
 * temp-file lists, while the base works out the paths. Temporary files go straight into the pack's
 * output directory. Final names are built from the device name, the channel name and the start and
 * end times, given the configured export extension, and made unique when the pack asks for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NLog;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderException;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    public abstract class ArchivePackBuilderBase
    {
        /// <summary>
        /// Used in output file names; dots, hyphens and an underscore stand in for the colons and
        /// spaces that Windows file names cannot hold.
        /// </summary>
        protected const string DateTimePattern = "dd.MM.yyyy_HH-mm-ss";
        protected const string TimeSpanPattern = "HH_mm_ss";
        /// <summary>
        /// Raw MJPEG: it carries the recorded MJPEG, which MPEG-PS cannot, and joins byte by byte
        /// through the concat protocol.
        /// </summary>
        private const string TemporaryFileFormat = ".mjpeg";
        protected PackInfoBase packInfo;
        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign it or invoke it
        /// directly.
        /// </summary>
        public EventHandler<DownloadProgressUpdatedEventArgs> OnDownloadedProgress;

        public abstract void CheckStart();

        public abstract IEnumerable<FfmpegArgument> GenerateArguments(CancellationTokenSource cancellationTokenSource);

        public abstract int GetCountFragments();

        public abstract List<PackFragment> GetFragments();

        public abstract List<string> GetTempFiles();

        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected ArchivePackBuilderBase(PackInfoBase packInfo)
        {
            this.packInfo = packInfo;
        }

        public virtual void CreateDirectoryIfNotExist()
        {
            var tempDir = GetTempDirectory();

            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }
        }

        public virtual string OutputDirectory
        {
            get { return packInfo.OutputDirectory; }
        }

        public virtual ExportArchiveMode ExportArchiveMode
        {
            get { return ExportArchiveMode.OneFile; }
        }

        /// <summary>
        /// The temp directory is the output directory itself, so temporary files sit beside the
        /// exported files.
        /// </summary>
        protected string GetTempDirectory()
        {
            return OutputDirectory;
        }

        protected string GetTempFileName()
        {
            // A new GUID on each call keeps temporary names from colliding across fragments and
            // runs.
            return Path.Combine(GetTempDirectory(), Guid.NewGuid() + TemporaryFileFormat);
        }

        protected string GetFormatFile(string path)
        {
           // Names already ending in .mkv keep their extension; any other name gets the configured
           // export extension appended, and a null extension appends nothing.
           if (path.EndsWith(".mkv"))
                return path;
            return string.Format("{0}{1}", path, ApplicationSettings.ExportFileMask);
        }

        protected string CreateNewFileIfExist(string path)
        {
            if (packInfo.CreateNewFileIfExist)
            {
                var fileName = Path.GetFileName(path);

                if (string.IsNullOrWhiteSpace(fileName))
                {
                    // A path that ends in a separator has no file name and is rejected.
                    throw new ArgumentException();
                }

                var suffixNumber = 1;
                var fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);

                // Numbering restarts from the base name on each try: if name.mp4 exists it tries
                // name (1).mp4, then name (2).mp4, until a free name is found.
                while (File.Exists(Path.Combine(packInfo.OutputDirectory, fileName)))
                {
                    fileName = string.Format("{0} ({1}){2}", fileNameWithoutExt, suffixNumber, ApplicationSettings.ExportFileMask);
                    suffixNumber++;
                }

                return Path.Combine(Path.GetDirectoryName(path), fileName);
            }
            else
            {
                return path;
            }
        }

        protected string GetFileName(string path, IChannel channel, PackFragment fragment)
        {
            // The fragment's Start and End are times of day, added to the fragment's date with its
            // time part dropped.
            return GetFileName(path, channel,
                                  fragment.Date.Date.Add(fragment.Start), fragment.Date.Date.Add(fragment.End));
        }

        protected string GetFileName(string path, IChannel channel, DateTime start, DateTime end)
        {
            var result = Path.Combine(path, string.Format("{0}_{1}_{2}_{3}",
                                   channel.CoupledDevice.Name,
                                   channel.Name,
                                   start.ToString(DateTimePattern),
                                   end.ToString(DateTimePattern)));
            // If path is absolute, Path.Combine returns result unchanged; if it is relative, the
            // name is placed under OutputDirectory.
            return CreateNewFileIfExist(Path.Combine(OutputDirectory, GetFormatFile(result)));
        }
    }
}
