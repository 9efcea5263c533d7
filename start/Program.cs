/*
 * Acts as the entry point and composition root. It sets console logging, then builds the objects
 * in the order they depend on each other: database, repositories, perimeter, archive settings,
 * archive and rule services. It registers shared services with a SingletonServiceLocator and makes
 * that locator ServiceLocator.Current. The main thread then blocks on one ManualResetEventSlim
 * until Ctrl+C sets it. After that it stops recording and closes the device connections.
 */
using System;
using System.Linq;
using System.Threading;
using CommonServiceLocator;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.Settings.Builder;
using JALTEVIK.BusinessLogic.Settings.Facade;
using JALTEVIK.BusinessLogic.Settings.Manager;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.BusinessLogic.SystemPerimeter;
using JALTEVIK.Data;
using JALTEVIK.Utils;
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
            // Only console output is configured. Exception text is added to a line only when the
            // log call carries an exception.
            LogManager.Setup().LoadConfiguration(builder =>
                builder.ForLogger().WriteToConsole("${longdate} ${level:uppercase=true} ${logger:shortName=true}: ${message}${onexception:inner= ${exception}}"));

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                // Cancelling the event keeps the process alive after Ctrl+C, so Main returns from
                // stop.Wait and runs the shutdown steps. Without it the process would end at once
                // and skip them.
                e.Cancel = true;
                stop.Set();
            };

            Logger.Info("Export file extension: {0}, minimal archive size: {1} GB, integration: {2}",
                ApplicationSettings.ExportFileMask, ApplicationConstants.DefaultMinArchiveDirSize, ApplicationSettings.EnableIntegration);

            // The database is created before any repository reads from it below.
            JalteVikEntities.CreateDatabaseIfNew();
            Logger.Info("Database ready");
            Logger.Info("Grid schemes: {0}", new GridSchemeRepository().Entities.Count());

            var repositoryManager = new RepositoryManager();
            var systemLog = new SystemLog(new SystemLogRepository());
            var systemPerimeter = new SystemPerimeter(repositoryManager.DeviceRepository, repositoryManager.ChannelRepository);
            systemPerimeter.Load();
            Logger.Info("Devices on the perimeter: {0}", systemPerimeter.DeviceCollection.Count());

            // First throws if there are no archive settings rows, so startup needs at least one.
            IArchiveSettings archiveSettings = repositoryManager.ArchiveSettingsRepository.Entities.First();
            Logger.Info("Default record folder: {0}", archiveSettings.DefaultRecordFolder.Path);

            var deviceSettingsFacade = new DeviceSettingsFacade(new DeviceSettingsManagerHelper(systemPerimeter),
                new DeviceSettingsBuilderHelper(systemPerimeter));

            // Archive, in the wiring order of the archive: the cleaner, the record service, the
            // manager (restore, reserve), the services registered (the planner before it starts its
            // jobs), the alarm rules, the record folders, the planner, the controller and the manual
            // record controllers.
            var archiveCleaner = new ArchiveCleaner(archiveSettings, repositoryManager, systemLog);
            var recordService = new RecordService(archiveSettings, new PackageRecordStrategyProvider(archiveSettings, repositoryManager),
                new RecordThreadProvider(), archiveCleaner, systemLog);
            var archiveManager = new ArchiveManager(repositoryManager, new ArchiveWorker(archiveSettings, archiveCleaner, archiveCleaner, recordService), systemPerimeter);
            archiveManager.Restore();
            archiveManager.Reserve();
            // Starts the static clean-up of events removed by ring overwrite.
            ArchiveCleaner.StartCleanEventRemovedByRing();
            var alarmWindowMessageService = new AlarmWindowMessageService();
            var ruleService = new RuleService(archiveSettings, systemPerimeter, systemLog, alarmWindowMessageService);
            var serviceLocator = new SingletonServiceLocator();
            serviceLocator.Register<IArchiveSettings>(archiveSettings);
            serviceLocator.Register<IArchiveCleaner>(archiveCleaner);
            serviceLocator.Register<IArchiveManager>(archiveManager);
            serviceLocator.Register<ISystemPerimeter>(systemPerimeter);
            serviceLocator.Register<IAlarmWindowMessageService>(alarmWindowMessageService);
            // The planner is registered as a factory, not as an instance. It is built on the first
            // request for IRecordPlanner. The locator's Lazy makes a request from another thread
            // during construction wait for that same planner.
            serviceLocator.Register<IRecordPlanner>(() => new RecordPlanner(repositoryManager, archiveSettings, archiveManager, systemPerimeter));
            // From here ServiceLocator.Current gives this locator. This line must come before the
            // GetInstance call below, which creates the planner.
            ServiceLocator.SetLocatorProvider(() => serviceLocator);

            // Alarm rules, after the devices and the archive settings are loaded and the alarm
            // window service, the archive manager and the perimeter are registered; each
            // alarm-window message goes to the console.
            alarmWindowMessageService.NewMessage += (sender, e) =>
                Logger.Info("Alarm window: {0} from {1} at {2}, active: {3}", e.AlarmEventType, e.Source, e.DateTime, e.IsActive);
            ruleService.Load();
            Logger.Info("Alarm rules: {0} alarm input, {1} motion detection, {2} external",
                ruleService.AlarmInputRules.Count, ruleService.MotionDetectionRules.Count, ruleService.AlarmExternalRules.Count);

            var archiveSettingsManager = new ArchiveSettingsManager(archiveSettings, systemPerimeter, repositoryManager, ruleService, systemLog);
            archiveSettingsManager.AddManagerHandlers();
            archiveSettingsManager.UpdateRecordFoldersAvailability();
            // The error handling runs only when at least one record folder is unavailable after
            // the check just above.
            if (!archiveSettingsManager.AreAllRecordFoldersAvailable())
            {
                archiveSettingsManager.ProcessRecordFoldersAvailabilityErrors();
            }
            // This first request for IRecordPlanner runs the factory registered above, so the
            // planner and its jobs start here.
            var recordPlanner = ServiceLocator.Current.GetInstance<IRecordPlanner>();
            var archiveController = new ArchiveController(repositoryManager);
            ManualRecordControllerHelper.Initialize(new ManualRecordController.ManualRecordControllerManager(archiveManager, systemPerimeter));
            Logger.Info("Archive ready, recording into {0}", archiveSettings.DefaultRecordFolder.Path);

            Logger.Info("Started, press Ctrl+C to stop");
            // Blocks until the Ctrl+C handler sets the event.
            stop.Wait();

            // Shutdown starts with the planner. It then stops manual and archive recording and
            // disposes the record service. Device connections are closed only after that.
            recordPlanner.Dispose();
            ManualRecordControllerHelper.StopAllRecords();
            archiveManager.StopAllRec();
            recordService.Dispose();

            systemPerimeter.CloseAllConnections();

            Logger.Info("Stopped");
            // Shutdown flushes NLog targets so the last messages reach the console before the
            // process exits.
            LogManager.Shutdown();
            return 0;
        }
    }
}
