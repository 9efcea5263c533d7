using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using NLog;

namespace JALTEVIK.BusinessLogic.Helpers
{
    public static class DriveHelper
    {
        #region Private Fields

        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        #region Public Methods

        /// <summary>
        /// Keys are drive names such as "C:\". CD-ROM drives are skipped first, so they are never
        /// probed with a test file. Drives that are not ready or deny writes are dropped by the
        /// write probe. TotalFreeSpace ignores per-user quotas.
        /// </summary>
        public static IDictionary<string, long> GetFreeSpaceOnDrives()
        {
            var result = new Dictionary<string, long>();
            var drives = DriveInfo.GetDrives();

            foreach (var drive in drives)
            {
                if (drive.DriveType != DriveType.CDRom && IsDirectoryWritable(drive.RootDirectory.FullName))
                {
                    result[drive.Name] = drive.TotalFreeSpace;
                }
            }

            return result;
        }

        public static long GetFreeSpaceOnDrive(string path)
        {
            // Paths that start no drive's root report 0.
            var driveInfo = GetDrive(path);
            var freeSpace = 0L;
            try
            {
                if (driveInfo != null)
                {
                    // AvailableFreeSpace respects per-user quotas, unlike TotalFreeSpace. A drive
                    // that is not ready throws IOException, which is reported as 0.
                    freeSpace = driveInfo.AvailableFreeSpace;
                }
            }
            catch (IOException)
            {
                freeSpace = 0;
            }

            return (driveInfo != null ? freeSpace : 0);
        }


        public static long GetTotalSpaceOnDrive(string path)
        {
            var driveInfo = GetDrive(path);
            var totalSpace = 0L;
            try
            {
                // If no drive matched, driveInfo is null here. The catch-all also turns that case
                // into 0.
                totalSpace = driveInfo.TotalSize;
            }
            catch (Exception)
            {
                totalSpace = 0;
            }
            return (driveInfo != null ? totalSpace : 0);
        }

        /// <summary>
        /// The drive whose root is the longest start of the path: "/mnt/archive/cam1" gives
        /// "/mnt/archive" when that is mounted, else "/". Null when no drive's root starts the path.
        /// </summary>
        public static DriveInfo GetDrive(string path)
        {
            return DriveInfo.GetDrives()
                .Where(d => path == d.Name || path.StartsWith(d.Name.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                .OrderByDescending(d => d.Name.Length)
                .FirstOrDefault();
        }

        /// <summary>
        /// Check empty folder
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsFolderEmpty(string path)
        {
            // A missing folder reports false. Only files count, so a tree of empty subfolders is
            // empty.
            if (!Directory.Exists(path)) return false;
            var files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
            return !files.Any();
        }

        /// <summary>
        /// Return folder size
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long FolderSize(string path)
        {
            long size = 0;
            // A missing folder gives 0. Otherwise this is the byte total of every file in all
            // subfolders.
            if (!Directory.Exists(path)) return size;
            var files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
            size += files.Select(file => new FileInfo(file)).Sum(info => info.Length);
            return size;
        }

        /// <summary>
        /// Delete all files in directory recursive
        /// </summary>
        /// <param name="target_dir"></param>
        public static void DeleteDirectory(string target_dir)
        {
            // Attributes are reset first so read-only or hidden files can be deleted. A failed
            // attribute reset or file delete is logged and skipped, and the walk goes on.
            var files = Directory.GetFiles(target_dir);
            var dirs = Directory.GetDirectories(target_dir);

            foreach (var file in files)
            {
                try
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                }
            }

            foreach (var dir in dirs)
            {
                DeleteDirectory(dir);
            }

            // The final recursive delete removes what is left of the tree. Failures are logged,
            // not thrown, so callers cannot tell a partial delete from a full one.
            try
            {
                Directory.Delete(target_dir, true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }  
        }

        /// <summary>
        /// Check write access
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static  bool IsDirectoryWritable(string dirPath)
        {
            try
            {
                // The random name avoids clashing with existing files. DeleteOnClose removes the
                // probe file on dispose. Any exception, such as no access, a missing folder or a
                // drive that is not ready, means not writable.
                using (File.Create(Path.Combine(dirPath, Path.GetRandomFileName())
                        , 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
