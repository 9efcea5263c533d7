/*
 * Builds one instance of every repository the business logic uses and hands them out through the
 * IRepositoryManager properties. All sixteen repositories are created eagerly in the constructor.
 * Each property returns the same instance on every call, so everything holding one manager shares
 * those repository objects. Two of them, the archive settings and schedule settings repositories,
 * receive the manager itself, which lets them reach the other repositories through it.
 */
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class RepositoryManager : IRepositoryManager
    {
        /// <summary>
        /// Each field is readonly and set only in the constructor, so the set of repositories
        /// cannot be swapped after construction.
        /// </summary>
        private readonly IArchiveEventRepository _archiveEventRepo;
        private readonly IArchiveSettingsRepository _archiveSettingsRepo;
        private readonly IRecordFileRepository _recordFileRepo;
        private readonly IRepository<Archive.Interfaces.ISchedule> _scheduleRepo;
        private readonly IScheduleSettingsRepository _scheduleSettingsRepo;
        private readonly IUserRepository<Security.IUser> _userRepository;
        private readonly IRoleRepository<Security.IRole> _roleRepository; 
        private readonly IRepository<Archive.Interfaces.IRecordFolder> _recordFoldeRepository;
        private readonly IRepository<SystemMaintenance.Interfaces.ISessionInfo> _sessionInfoRepository;
        private readonly IWindowPropertiesRepository _windowPropertiesRepository;
        private readonly IRepository<IDevice> _deviceRepository;
        private readonly IRepository<IChannel> _channelRepository;
        private readonly IAlarmWindowSettingsRepository _alarmWindowSettingsRepository;
        private readonly IChannelRtspRepository _channelRtspRepository;
        private readonly ISystemLogSettingRepository _systemLogSettingRepository;
        private readonly ISessionLogSettingRepository _sessionLogSettingRepository;


        /// <summary>
        /// Assignment order matters for the two repositories given this. When
        /// ArchiveSettingsRepository is built, only the archive event and schedule repositories are
        /// set. When ScheduleSettingsRepository is built, the archive settings and record file
        /// repositories are set as well. Any field assigned later is still null at that point.
        /// </summary>
        public RepositoryManager()
        {
            _archiveEventRepo = new ArchiveEventRepository();
            _scheduleRepo = new ScheduleRepository();
            // The manager is passed before its constructor has finished, so this repository should
            // only store the reference and look up other repositories when they are later needed,
            // not during its own construction.
            _archiveSettingsRepo = new ArchiveSettingsRepository(this);
            _recordFileRepo = new RecordFileRepository();
            _scheduleSettingsRepo = new ScheduleSettingsRepository(this);
            _userRepository = new UserRepository();
            _roleRepository = new RoleRepository();
            _recordFoldeRepository = new RecordFolderRepository();
            _sessionInfoRepository = new SessionInfoRepository();
            _windowPropertiesRepository = new WindowPropertiesRepository();
            _deviceRepository = new DeviceRepository();
            _channelRepository = new ChannelRepository();
            _alarmWindowSettingsRepository = new AlarmWindowSettingsRepository();
            _channelRtspRepository = new ChannelRtspRepository();
            _systemLogSettingRepository = new SystemLogSettingRepository();
            _sessionLogSettingRepository = new SessionLogSettingRepository();
        }
        
        #region IRepositoryManager interface implementation

        /// <summary>
        /// The properties only return the stored fields; no repository is created or replaced on
        /// access.
        /// </summary>
        public IArchiveEventRepository ArchiveEventRepository { get { return _archiveEventRepo; } }
        public IArchiveSettingsRepository ArchiveSettingsRepository { get { return _archiveSettingsRepo; } }
        public IRecordFileRepository RecordFileRepository { get { return _recordFileRepo; } }
        public IScheduleSettingsRepository ScheduleSettingsRepository { get { return _scheduleSettingsRepo; } }
        public IRepository<Archive.Interfaces.ISchedule> ScheduleRepository { get { return _scheduleRepo; } }
        public IUserRepository<Security.IUser> UserRepository { get { return _userRepository; } }
        public IRoleRepository<Security.IRole> RoleRepository { get { return _roleRepository; } }
        public IRepository<Archive.Interfaces.IRecordFolder> RecordFolderRepository { get { return _recordFoldeRepository; } }
        public IRepository<SystemMaintenance.Interfaces.ISessionInfo> SessionInfoRepository { get { return _sessionInfoRepository; } }
        public IWindowPropertiesRepository WindowPropertiesRepository { get { return _windowPropertiesRepository; } }
        /// <summary>
        /// The device repository behind this property supports Update only; Create, Delete and
        /// GetById on it throw NotSupportedException.
        /// </summary>
        public IRepository<IDevice> DeviceRepository { get { return _deviceRepository; } }
        public IRepository<IChannel> ChannelRepository { get { return _channelRepository; } }
        public IAlarmWindowSettingsRepository AlarmWindowSettingsRepository { get { return _alarmWindowSettingsRepository; } }
        public IChannelRtspRepository ChannelRtspRepository { get { return _channelRtspRepository; } }
        public ISystemLogSettingRepository SystemLogSettingRepository { get { return _systemLogSettingRepository; } }
        public ISessionLogSettingRepository SessionLogSettingRepository { get { return _sessionLogSettingRepository; } }

        #endregion
    }
}
