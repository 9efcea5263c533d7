using System;
using System.Linq;
using System.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.BusinessLogic.SystemPerimeter;
using JALTEVIK.Data;
using NLog;

namespace JALTEVIK.Start
{
    /// <summary>
    /// The composition root: reads App.config, creates the real classes, sets them going and
    /// runs until Ctrl+C.
    /// </summary>
    public static class Program
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static int Main(string[] args)
        {
            LogManager.Setup().LoadConfiguration(builder =>
                builder.ForLogger().WriteToConsole("${longdate} ${level:uppercase=true} ${logger:shortName=true}: ${message}${onexception:inner= ${exception}}"));

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            Logger.Info("Export file extension: {0}, minimal archive size: {1} GB, integration: {2}",
                ApplicationSettings.ExportFileMask, ApplicationConstants.DefaultMinArchiveDirSize, ApplicationSettings.EnableIntegration);

            JalteVikEntities.CreateDatabaseIfNew();
            Logger.Info("Database ready");

            var repositoryManager = new RepositoryManager();
            IArchiveSettings archiveSettings = repositoryManager.ArchiveSettingsRepository.Entities.First();
            Logger.Info("Default record folder: {0}", archiveSettings.DefaultRecordFolder.Path);

            var systemLog = new SystemLog(new SystemLogRepository());
            var systemPerimeter = new SystemPerimeter(new DeviceRepository(), new ChannelRepository());
            systemPerimeter.Load();
            Logger.Info("Devices on the perimeter: {0}", systemPerimeter.DeviceCollection.Count());

            Logger.Info("Started, press Ctrl+C to stop");
            stop.Wait();

            systemPerimeter.CloseAllConnections();

            Logger.Info("Stopped");
            LogManager.Shutdown();
            return 0;
        }
    }
}
