/*
 * Holds one ffmpeg job: the argument string, a temporary and a final file path, nested child jobs,
 * an export flag and an error flag. The constructors with arguments all chain into the
 * four-argument one, while the bool-only one builds an error marker.
 */
using System.Collections.Generic;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    public class FfmpegArgument
    {
        public string Args { get; private set; }
        public string TempFile { get; private set; }
        public string File { get; private set; }

        public bool HasError { get; private set; }

        /// <summary>
        /// The list is created with the object and never replaced, so callers share this one list
        /// and can add to it through Child.
        /// </summary>
        private readonly List<FfmpegArgument> _child =new List<FfmpegArgument>();
        public List<FfmpegArgument> Child
        {
            get { return _child; }
        }

        public FfmpegArgument(string args, string tempFile, string file, List<FfmpegArgument> child)
        {
            Args = args;
            TempFile = tempFile;
            File = file;
            // A null child list leaves Child empty, never null; given children are copied in by
            // AddRange.
            if (child != null)
            {
                Child.AddRange(child);
            }
        }

        /// <summary>
        /// isDeleteInputFile is accepted for the callers that name it; the runner deletes the
        /// temporary files at the end in any case.
        /// </summary>
        public FfmpegArgument(string args, string tempFile, string file,bool isNeedExports = false, bool isDeleteInputFile = false)
            : this(args, tempFile, file, null)
        {
            IsNeedExports = isNeedExports;
        }

        public FfmpegArgument(string args,  string file)
            : this(args, "", file, null)
        {
        }
        /// <summary>
        /// Only HasError is set here: Args, TempFile and File stay null and Child stays empty.
        /// </summary>
        public  FfmpegArgument(bool hasError)
        {
            HasError = hasError;
        }
        public bool IsNeedExports { get; private set; }
    }
}
