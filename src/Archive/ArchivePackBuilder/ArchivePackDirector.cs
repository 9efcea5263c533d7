/*
 * Runs one export. The builder checks the start, creates the output folder, counts the fragments
 * and yields the ffmpeg arguments lazily. For each argument Pack runs the children, then the
 * argument's own args, then a copy from its temporary file into its final file. Every ffmpeg call
 * goes through Run, which turns a failed process into an exception, so Pack's catch blocks choose
 * between cancellation and error. Files are deleted in the finally block, and then Finish is
 * raised.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using NLog;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    /// <summary>
    /// Runs a pack builder: each argument's children and then the argument itself go through
    /// ffmpeg, the final file is made from the temporary one, and the temporary files are deleted.
    /// </summary>
    public class ArchivePackDirector
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ArchivePackBuilderBase _builder;

        public event EventHandler<ArchivePackStartEventArgs> Start;
        public event EventHandler<ArchivePackNextEventArgs> Next;
        public event EventHandler<ArchivePackFinishEventArgs> Finish;
        public event EventHandler<ArchivePackErrorEventArgs> Error;

        public ArchivePackDirector(ArchivePackBuilderBase builder)
        {
            _builder = builder;
        }

        /// <summary>
        /// ffmpeg is started by name from PATH unless the config names a path (key FfmpegPath).
        /// </summary>
        private static string FfmpegPath
        {
            get
            {
                var path = ConfigurationManager.AppSettings["FfmpegPath"];
                return string.IsNullOrEmpty(path) ? "ffmpeg" : path;
            }
        }

        /// <summary>
        /// Packs in the calling thread; returns when the export ends, fails or is cancelled.
        /// </summary>
        public void Pack(CancellationTokenSource cancellationTokenSource)
        {
            // Set by a failed argument or by any caught error other than cancellation. It is
            // reported only through Finish, so a cancelled run finishes with false and raises no
            // Error.
            var hasError = false;
            // The final file being written, deleted with the temporary files when the run is
            // cancelled or fails; a file that was there before is not this run's.
            string unfinishedFile = null;
            try
            {
                _builder.CheckStart();
                _builder.CreateDirectoryIfNotExist();

                // The count is taken before the arguments are enumerated. Arguments that report
                // HasError are skipped without a Next, so the last Next index can stay below this
                // count.
                var count = _builder.GetCountFragments();
                OnStart(count);

                var index = 0;
                foreach (var argument in _builder.GenerateArguments(cancellationTokenSource))
                {
                    if (argument.HasError)
                    {
                        hasError = true;
                        continue;
                    }

                    // Null when the target already existed, so a file that was there before the
                    // run is not passed for deletion on failure or cancellation.
                    unfinishedFile = File.Exists(argument.File) ? null : argument.File;
                    foreach (var child in argument.Child)
                    {
                        Run(child.Args, child.IsNeedExports, cancellationTokenSource);
                    }

                    if (!string.IsNullOrEmpty(argument.Args))
                    {
                        Run(argument.Args, argument.IsNeedExports, cancellationTokenSource);
                    }

                    // Only at the top level is TempFile the file the final one is made from.
                    if (!string.IsNullOrEmpty(argument.TempFile) && argument.TempFile != argument.File &&
                        File.Exists(argument.TempFile))
                    {
                        // The streams are copied without re-encoding into the final file named in
                        // this call.
                        Run(string.Format("-i \"{0}\" -vcodec copy \"{1}\"", argument.TempFile, argument.File),
                            argument.IsNeedExports, cancellationTokenSource);
                    }

                    // Cleared once the argument is done, so a later failure keeps this finished
                    // file.
                    unfinishedFile = null;
                    OnNext(++index, count);
                }
            }
            catch (OperationCanceledException)
            {
                Logger.Info("Packing into {0} cancelled", _builder.OutputDirectory);
            }
            catch (UnauthorizedAccessException ex)
            {
                hasError = true;
                OnError(string.Format(Resources.ArchivePackDirector_UnauthorizedAccessException, ex.Message,
                    _builder.OutputDirectory));
            }
            catch (IOException ex)
            {
                hasError = true;
                OnError(string.Format(Resources.ArchivePackDirector_IOException, ex.Message, _builder.OutputDirectory));
            }
            catch (Exception ex)
            {
                hasError = true;
                OnError(ex.Message);
            }
            finally
            {
                // This also runs on success; then unfinishedFile is null and only the builder's
                // temporary files are removed.
                DeleteTempFiles(unfinishedFile);
            }

            // Raised after cleanup and outside the try, so an exception thrown by a Finish handler
            // reaches the caller.
            OnFinish(hasError);
        }

        private void Run(string args, bool isNeedExports, CancellationTokenSource cancellationTokenSource)
        {
            bool isSuccess;
            try
            {
                // -nostdin: ffmpeg must not read the keys or answers of the program's console.
                isSuccess = new PackProcess(FfmpegPath, "-nostdin " + args, cancellationTokenSource, isNeedExports).Start();
            }
            catch (AggregateException ex)
            {
                // Rethrows the inner exception with its original stack, so Pack catches it by its
                // own type, such as OperationCanceledException or IOException, rather than as
                // AggregateException.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                // Never reached; it lets isSuccess count as assigned after the catch.
                throw;
            }

            if (isSuccess)
            {
                return;
            }
            // A failed process with the token cancelled counts as cancellation only when
            // isNeedExports is false; otherwise every failure becomes an error.
            if (!isNeedExports && cancellationTokenSource != null)
            {
                cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }
            // The message names the ffmpeg arguments, and Pack's general catch passes it to Error.
            throw new InvalidOperationException(string.Format("ffmpeg завершился с ошибкой: {0}", args));
        }

        private void DeleteTempFiles(string unfinishedFile)
        {
            // Distinct drops unfinishedFile when the builder also lists it; null and empty names
            // are skipped below.
            foreach (var file in _builder.GetTempFiles().Concat(new[] { unfinishedFile }).Distinct())
            {
                try
                {
                    if (!string.IsNullOrEmpty(file) && File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception ex)
                {
                    // A file that cannot be deleted is logged, and the loop goes on to the next
                    // file.
                    Logger.Error(ex, "Temporary file {0} is not deleted", file);
                }
            }
        }

        private void OnStart(int count)
        {
            // The delegate is copied first, so an unsubscribe between the null check and the call
            // cannot leave a null handler; the other raisers do the same.
            var handler = Start;
            if (handler != null)
            {
                handler(this, new ArchivePackStartEventArgs(count));
            }
        }

        private void OnNext(int index, int count)
        {
            var handler = Next;
            if (handler != null)
            {
                handler(this, new ArchivePackNextEventArgs(index, count));
            }
        }

        private void OnFinish(bool hasError)
        {
            var handler = Finish;
            if (handler != null)
            {
                handler(this, new ArchivePackFinishEventArgs(hasError));
            }
        }

        private void OnError(string message)
        {
            Logger.Error("Packing into {0} failed: {1}", _builder.OutputDirectory, message);
            var handler = Error;
            if (handler != null)
            {
                handler(this, new ArchivePackErrorEventArgs(message));
            }
        }
    }
}
