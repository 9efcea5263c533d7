using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using JALTEVIK.API.Event;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Helpers;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.BusinessLogic.Utils;
using JALTEVIK.Entities.Event;
using JALTEVIK.Utils.Timers;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Поставщик free-space-manager-а
    /// </summary>
    public class ArchiveCleaner : IArchiveCleaner, IArchiveReserver
    {
        #region Константы и поля

        /// <summary>
        /// Имя файла-заполнителя
        /// </summary>
        private const string DUMMY_FILE_NAME = "dummy";

        /// <summary>
        /// Логгер
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Системный журнал
        /// </summary>
        private readonly ISystemLog _systemLog;

        #endregion

        #region Свойства и события

        /// <summary>
        /// Настройки архива
        /// </summary>
        public IArchiveSettings ArchiveSettings { get; private set; }

        /// <summary>
        /// Репозиторий
        /// </summary>
        public IRepositoryManager RepositoryManager { get; private set; }

        #endregion

        /// <param name="archiveSettings">Настройки архива</param>
        /// <param name="repositoryManager">Репозиторий</param>
        /// <param name="systemLog">Системный журнал</param>
        public ArchiveCleaner(IArchiveSettings archiveSettings, IRepositoryManager repositoryManager, ISystemLog systemLog)
        {
            _systemLog = systemLog;
            ThrowIfArgumentNull(archiveSettings);
            ThrowIfArgumentNull(repositoryManager);
            ArchiveSettings = archiveSettings;
            RepositoryManager = repositoryManager;
        }

        #region Методы

        #region Очистка архива

        /// <summary>
        /// Serializes the Clean overloads so two cleanups never pick the same oldest files. Reserve
        /// and the free-space readers do not take this lock.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Очистить архив для освобождения места
        /// </summary>
        /// <param name="size">Сколько байт необходимо освободить</param>
        /// <returns>Сколько байт осталось свободными</returns>
        public long Clean(long size)
        {
            lock (_lock)
            {
                // A zero request returns at once, before the directory check.
                if (size == 0)
                    return 0;

                // Защита от дурака
                size = size > ArchiveSettings.DefaultRecordFolder.MaxSize ? ArchiveSettings.DefaultRecordFolder.MaxSize : size;

                ThrowIfDirectoryNotExist(ArchiveSettings.DefaultRecordFolder.Path);

                // The dummy's bytes count as free, since the dummy only holds quota that
                // recordings may take.
                long initialFreeSpace = GetFreeSpace(ArchiveSettings);

                if (initialFreeSpace >= size)
                {
                    // Запрошенное место занято под dummy
                    var dummySize = ArchiveSettings.DefaultRecordFolder.MaxSize -
                                    GetDirectorySize(ArchiveSettings.DefaultRecordFolder.Path);

                    // dummySize is the quota not occupied by any file, the dummy included.
                    // Example: MaxSize 100 GB, recordings 60 GB and dummy 40 GB give free space 40
                    // GB and dummySize 0. A 10 GB request then shrinks the dummy to 30 GB.
                    if (dummySize < size)
                    {
                        CutFromFile(GetPathToDummyFile(ArchiveSettings.DefaultRecordFolder.Path), size);
                    }
                    
                    // Returns the free space measured before the dummy was cut, not the bytes
                    // released, unlike the deletion path below.
                    return initialFreeSpace;
                }

                // The dummy, when present, comes first so the reserve is given up before any
                // recording. Recordings follow, oldest write time first.
                var files = GetFilesOrderedByLastWriteTime(ArchiveSettings.DefaultRecordFolder.Path, null).ToArray();
                var availableFilesSize = files.Any() ? files.Sum(f => f.Length) : 0;

                // Deletion stops once the bytes removed reach size. The result is the bytes
                // actually deleted, dummy included. It falls short when files run out or fail to
                // delete.
                return DeleteFiles(files, size);
            }
        }

        /// <summary>
        /// Same steps as Clean(long), applied to the given folder's path and quota.
        /// </summary>
        public long Clean(IRecordFolder recordFolder, long size)
        {
            lock (_lock)
            {
                if (size == 0)
                    return 0;

                // Защита от дурака
                size = size > recordFolder.MaxSize ? recordFolder.MaxSize : size;

                ThrowIfDirectoryNotExist(recordFolder.Path);

                long initialFreeSpace = GetFreeSpace(recordFolder);

                if (initialFreeSpace >= size)
                {
                    // Запрошенное место занято под dummy
                    var dummySize = recordFolder.MaxSize -
                                    GetDirectorySize(recordFolder.Path);

                    if (dummySize < size)
                    {
                        CutFromFile(GetPathToDummyFile(recordFolder.Path), size);
                    }

                    return initialFreeSpace;
                }

                var files = GetFilesOrderedByLastWriteTime(recordFolder.Path, null).ToArray();
                var availableFilesSize = files.Any() ? files.Sum(f => f.Length) : 0;

                return DeleteFiles(files, size);
            }
        }

        /// <summary>
        /// Очистить архив для освобождения места
        /// </summary>
        /// <param name="daysCount">Количество дней</param>
        /// <returns>Сколько байт освобождено</returns>
        public long Clean(int daysCount)
        {
            lock (_lock)
            {
                // Every record folder that can be reached is aged. The dummy is left out by name, so
                // only recordings past the age limit are listed.
                var files = ArchiveSettings.RecordFolders.Where(rf => Directory.Exists(rf.Path))
                    .SelectMany(rf => GetFilesByAge(rf.Path, daysCount)).ToArray();
                var freedSpace = files.Any() ? files.Sum(f => f.Length) : 0;
                // The target equals the total size of the listed files, so every one of them is
                // deleted. Failures are logged and skipped.
                return DeleteFiles(files, freedSpace);
            }
        }

        #endregion

        #region Проверка свободного места

        /// <summary>
        /// Получить размер свободного пространства
        /// </summary>
        /// <returns></returns>
        public long GetFreeSpace()
        {
            // Sum over all record folders. A folder over its quota contributes a negative amount.
            return
                ArchiveSettings.RecordFolders.Sum(rf => GetFreeSpace(rf));
        }

        /// <summary>
        /// Free space is MaxSize minus everything in the folder except the dummy. Example: MaxSize
        /// 100 GB and a 90 GB folder holding a 30 GB dummy give 100 − 60 = 40 GB. A negative result
        /// means recordings exceed the quota.
        /// </summary>
        public long GetFreeSpace(IRecordFolder recordFolder)
        {
            var dummySize = GetFileSize(GetPathToDummyFile(recordFolder.Path));
            var size = GetDirectorySize(recordFolder.Path);
            size -= dummySize;
            return recordFolder.MaxSize - size;
        }

        /// <summary>
        /// Получить размер свободного пространства
        /// </summary>
        /// <returns></returns>
        public static long GetFreeSpace(string path, long maxSize)
        {
            if (path == "")
                return 0;

            var dummySize = GetFileSize(GetPathToDummyFile(path));
            var size = GetDirectorySize(path);
            size -= dummySize;
            return maxSize - size;
        }

        #endregion

        public static long GetDummySize(string path)
        {
            return GetFileSize(GetPathToDummyFile(path));
        }

        /// <summary>
        /// Зарезервировать место
        /// </summary>
        public void Reserve()
        {
            // A folder that cannot be made (a removed disk) is logged and left; the availability
            // check then marks it inaccessible and moves its channels.
            foreach (var folder in ArchiveSettings.RecordFolders)
            {
                try
                {
                    Reserve(folder);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Logger.Error(ex.Message);
                }
            }
        }

        public void Reserve(IRecordFolder recordFolder)
        {
            // The folder must exist before its size can be read.
            CreateDirectoryIfNotExist(recordFolder.Path);

            // Сколько осталось свободно
            var freeSpace = GetFreeSpace(recordFolder);

            // While the folder is over quota, the oldest files are deleted by the overflow amount
            // until it fits. When no file can be deleted, the folder stays over quota and gets no
            // dummy.
            while (freeSpace < 0)
            {
                if (Clean(recordFolder, Math.Abs(freeSpace)) == 0)
                {
                    return;
                }
                freeSpace = GetFreeSpace(recordFolder);
            }

            // The dummy is sized to the remaining free space, so the folder's files total exactly
            // MaxSize. Example: MaxSize 100 GB and 70 GB of recordings give a 30 GB dummy.
            CreateDummyIfNotExist(recordFolder.Path, freeSpace);
        }
        #endregion

        #region Очистка при удалении событий(в фоновом потоке)

        public static void StartCleanEventRemovedByRing()
        {
            IArchiveEventRepository ringRepository = new ArchiveEventRepository();

            // The first pass runs at once on a background thread so the caller is not blocked.
            // Later passes come from the timer.
            var thread = new Thread(ringRepository.EventRemovedByRing) {IsBackground = true};
            thread.Start();

            // Each call creates another thread and another timer. TimerAction receives the value
            // 3600.
            var timer = new TimerAction(3600, ringRepository.EventRemovedByRing, true);
            timer.Start();
        }

        void IArchiveCleaner.StartCleanEventRemovedByRing()
        {
            StartCleanEventRemovedByRing();
        }

        public delegate void FVerifyRecordFilesProgress(int totalRecordFiles, int processedRecordFiles, int inexistentFileCount);

        public IEnumerable<string> DeleteNonExistentRecordFiles(CancellationToken cancellationToken, FVerifyRecordFilesProgress verifyRecordFilesProgress, IEnumerable<IRecordFile> removedRecordFiles)
        {
            var result = new List<string>();

            try
            {
                // The input is enumerated only once; a sequence that is not a list is copied
                // first.
                var removedRecordFilesList = removedRecordFiles as IList<IRecordFile> ?? removedRecordFiles.ToList();
                var total = removedRecordFilesList.Count();
                var i = 1;

                foreach (var rf in removedRecordFilesList)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Only the database record is deleted; the file on disk is not touched.
                    RepositoryManager.RecordFileRepository.Delete(rf);
                    result.Add(rf.FilePath);
                    // The third progress value is always 0 here. The delegate must not be null.
                    verifyRecordFilesProgress(total, i++, 0);
                }
            }
            catch (OperationCanceledException)
            {
            }

            // Cancellation ends the loop quietly. The result lists the paths of the records
            // deleted so far.
            return result;
        }

        /// <summary>
        /// Here cancellation throws OperationCanceledException out of the method, unlike in
        /// DeleteNonExistentRecordFiles, and the partial list is lost.
        /// </summary>
        public IEnumerable<IRecordFile> FindNonExistentRecordFiles(CancellationToken cancellationToken, FVerifyRecordFilesProgress verifyRecordFilesProgress)
        {
            var result = new List<RecordFile>();

            var total = RepositoryManager.RecordFileRepository.GetRecordFilesCount();
            var i = 1;

            foreach (var recordFile in RepositoryManager.RecordFileRepository.GetRecordFiles())
            {
                cancellationToken.ThrowIfCancellationRequested();

                // A record counts as missing only if its file path no longer exists. Nothing is
                // deleted here.
                if (!File.Exists(recordFile.FilePath))
                    result.Add(recordFile);

                // The third progress value is the running count of missing files.
                verifyRecordFilesProgress(total, i++, result.Count);
            }

            return result;
        }
        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Выкинуть исключение, если объект null
        /// </summary>
        /// <param name="arg">Объект</param>
        private void ThrowIfArgumentNull(object arg)
        {
            if (arg == null)
            {
                // The reported parameter name is always "arg", whichever argument was null.
                throw new ArgumentNullException("arg");
            }
        }

        /// <summary>
        /// Проверить существует ли директория
        /// </summary>
        private void ThrowIfDirectoryNotExist(string path)
        {
            // The folder being cleaned is checked.
            if (!Directory.Exists(path))
            {
                Logger.Error(Resources.DirectoryNotFound + path);
                throw new DirectoryNotFoundException(Resources.DirectoryNotFound + path);
            }
        }


        /// <summary>
        /// Получить размер свободного пространства
        /// </summary>
        /// <param name="archiveSettings"></param>
        /// <returns></returns>
        private static long GetFreeSpace(IArchiveSettings archiveSettings)
        {
            var dummySize = GetFileSize(GetPathToDummyFile(archiveSettings.DefaultRecordFolder.Path));
            var folderSize = GetDirectorySize(archiveSettings.DefaultRecordFolder.Path);
            folderSize -= dummySize;
            return archiveSettings.DefaultRecordFolder.MaxSize - folderSize;
        }

        /// <summary>
        /// Получить путь к файлу-заполнителю
        /// </summary>
        /// <param name="pathToDirectory">Путь к каталогу</param>
        /// <returns></returns>
        private static string GetPathToDummyFile(string pathToDirectory)
        {
            return Path.Combine(pathToDirectory, DUMMY_FILE_NAME);
        }

        /// <summary>
        /// Узнать размер файла
        /// </summary>
        /// <param name="pathToFile">Путь к файлу</param>
        /// <returns>Если файл не найден, то 0, иначе его размер</returns>
        private static long GetFileSize(string pathToFile)
        {
            if (!File.Exists(pathToFile))
            {
                return 0;
            }

            var info = new FileInfo(pathToFile);
            return info.Length;
        }

        /// <summary>
        /// Сократить размер файла
        /// </summary>
        /// <param name="pathToFile">Путь к файлу</param>
        /// <param name="size">Сколько байт отрезать</param>
        private static void CutFromFile(string pathToFile, long size)
        {
            if (!File.Exists(pathToFile))
            {
                return;
            }

            // A cut as large as the file or larger deletes the file instead. A failed delete is
            // logged, not thrown. Example: a 30 GB dummy cut by 10 GB becomes 20 GB.
            if (GetFileSize(pathToFile) - size <= 0)
            {
                var dummyInfo = new FileInfo(pathToFile);
                try
                {
                    dummyInfo.Delete();
                }
                catch (Exception)
                {
                    Logger.Error(Resources.ErrorDeleteDummyFile);
                }
                return;
            }

            using (var fs = File.Open(pathToFile, FileMode.Open))
            {
                fs.SetLength(fs.Length - size);
            }
        }

        /// <summary>
        /// Рекурсивно получить размер папки. 
        /// </summary>
        /// <param name="pathToDirectory">Путь к папке</param>
        /// <returns>Размер папки (и вложенных)</returns>
        private static long GetDirectorySize(string pathToDirectory)
        {
            // Counts every file in all subfolders, the dummy included.
            return GetFilesByDirectory(pathToDirectory).Select(info => info.Length).DefaultIfEmpty(0).Sum();
        }

        /// <summary>
        /// Получить файлы
        /// </summary>
        /// <param name="pathToDirectory">Путь к папке</param>
        /// <returns>Файлы</returns>
        private static IEnumerable<FileInfo> GetFilesByDirectory(string pathToDirectory)
        {
            var files = Directory.GetFiles(pathToDirectory, "*.*", SearchOption.AllDirectories);
            return files.Select(name => new FileInfo(name));
        }

        /// <summary>
        /// Получить файлы по давности
        /// </summary>
        /// <param name="pathToDirectory">Путь к папке</param>
        /// <param name="daysCount">Количество дней</param>
        /// <returns>Файлы</returns>
        private static IEnumerable<FileInfo> GetFilesByAge(string pathToDirectory, int daysCount)
        {
            // Any file whose name ends with "dummy" is skipped, in any subfolder.
            var files = Directory.GetFiles(pathToDirectory, "*.*", SearchOption.AllDirectories).Where(f => !f.EndsWith(DUMMY_FILE_NAME));
            var dateTime = DateTime.Now;
            // Age is measured from the last write time against the local clock. Fractional days
            // count, so a limit of 7 means at least 168 hours.
            return files.Select(name => new FileInfo(name)).Where(f => (dateTime - f.LastWriteTime).TotalDays >= daysCount);
        }


        /// <summary>
        /// Получить файлы, упорядоченные по последней записи
        /// </summary>
        /// <param name="pathToDirectory">Путь к папке</param>
        /// <param name="busiedFiles">Занятые файлы</param>
        /// <returns>Файлы</returns>
        private static IEnumerable<FileInfo> GetFilesOrderedByLastWriteTime(string pathToDirectory, FileInfo[] busiedFiles)
        {
            // Files in busiedFiles are left out by exact full-path match. Null or empty excludes
            // nothing.
            var files = busiedFiles != null && busiedFiles.Any()
                            ? GetFilesByDirectory(pathToDirectory)
                                  .Where(f => !busiedFiles.Any(bf => bf.FullName == f.FullName))
                            : GetFilesByDirectory(pathToDirectory);

            var dummyFile = GetDummyFile(GetPathToDummyFile(pathToDirectory));

            var result = new List<FileInfo>();
            if (dummyFile != null)
            {
                result.Add(dummyFile);
            }

            var fileList = files as IList<FileInfo> ?? files.ToList();
            // Sorted by oldest last write time first, so the oldest recordings are deleted first.
            // The dummy, already first, is left out here so it is counted once.
            result.AddRange(fileList.Where(f => dummyFile == null || f.FullName != dummyFile.FullName).OrderBy(f => f.LastWriteTime));

            return result;
        }

        /// <summary>
        /// Получить файл-заполнитель
        /// </summary>
        /// <param name="pathToDummy">Путь к файлу-заполнителю</param>
        /// <returns></returns>
        private static FileInfo GetDummyFile(string pathToDummy)
        {
            return File.Exists(pathToDummy) ? new FileInfo(pathToDummy) : null;
        }


        /// <summary>
        /// Удалить файлы
        /// </summary>
        /// <param name="files">Список файлов для удаления</param>
        /// <param name="sizeToRemove">Желаемый размер информации, который необходимо удалить</param>
        /// <returns>Действительный размер информации, который удалили</returns>
        private long DeleteFiles(IEnumerable<FileInfo> files, long sizeToRemove)
        {
            var freedSizeBytes = 0L;

            foreach (var fileInfo in files)
            {
                try
                {
                    // Length is read before Delete, because the size cannot be read once the file
                    // is gone.
                    var fileLength = fileInfo.Length;
                    fileInfo.Delete();
                    freedSizeBytes += fileLength;

                    // The database record is found by full path and removed only after its file
                    // was deleted.
                    var recordFile = RepositoryManager.RecordFileRepository.FindByName(fileInfo.FullName);
                    if (recordFile != null)
                    {
                        RepositoryManager.RecordFileRepository.Delete(recordFile);
                    }
                    
                    // The target is checked only after a successful delete. A file that fails is
                    // logged and the loop moves on.
                    if (freedSizeBytes >= sizeToRemove)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(Resources.ErrorDeleteFile, fileInfo.FullName, ex.Message);
                }
            }

            return freedSizeBytes;
        }

        /// <summary>
        /// Создать директорию, если не существует
        /// </summary>
        /// <param name="directory">Директория</param>
        private static void CreateDirectoryIfNotExist(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Создать dummy, если не существует
        /// </summary>
        /// <param name="directory">Директория</param>
        /// <param name="size">Размер резервируемого места</param>
        private static void CreateDummyIfNotExist(string directory, long size)
        {
            var fullPath = Path.GetFullPath(directory);
            // The existing dummy's bytes count as available because the dummy is resized in place.
            // Example: 20 GB free on the drive and a 10 GB dummy allow a dummy of just under 30
            // GB.
            long sizeToBeFree = TotalFreeSpaceOnDrive(fullPath) + GetDummySize(directory);
            if (sizeToBeFree > size)
            {
                var pathToDummyFile = Path.Combine(directory, DUMMY_FILE_NAME);
                // Despite the method name, an existing dummy is resized to size, whether that
                // grows or shrinks it.
                using (var fileStream = File.Exists(pathToDummyFile)
                                            ? File.Open(pathToDummyFile, FileMode.Open)
                                            : File.Create(pathToDummyFile))
                {
                    try
                    {
                        fileStream.SetLength(size);
                    }
                    finally
                    {
                        fileStream.Close();
                    }
                }
                
                // Устанавливаем файл скрытым
                File.SetAttributes(pathToDummyFile, File.GetAttributes(pathToDummyFile) | FileAttributes.Hidden);

                return;
            }

            var message = string.Format(Resources.ErrorReserve, size, sizeToBeFree);
    
            Logger.Error(message);
            // When the drive cannot hold the dummy, the error is logged and thrown as an
            // ArgumentException.
            throw new ArgumentException(message);
        }

        /// <summary>
        /// Получить общий объем свободного места на диске
        /// </summary>
        /// <param name="path">Путь на диске</param>
        /// <returns>Общее количество свободных байтов на диске</returns>
        private static long TotalFreeSpaceOnDrive(string path)
        {
            var drive = DriveHelper.GetDrive(path);
            return drive.TotalFreeSpace;
        }
        #endregion
    }
}
