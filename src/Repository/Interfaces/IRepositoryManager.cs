/*
 * Gathers the application's repositories behind one object, so callers reach archive, schedule,
 * security, device, layout, alarm-window and log storage through a single dependency. Every member
 * is a read-only getter. Some use the plain generic IRepository contract, while others have their
 * own interfaces with extra queries.
 */
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Security;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    public interface IRepositoryManager
    {
        IArchiveEventRepository ArchiveEventRepository { get; }
        IArchiveSettingsRepository ArchiveSettingsRepository { get; }
        IRecordFileRepository RecordFileRepository { get; }
        IScheduleSettingsRepository ScheduleSettingsRepository { get; }
        /// <summary>
        /// Schedules use the plain generic contract, unlike the schedule-settings repository above.
        /// </summary>
        IRepository<ISchedule> ScheduleRepository { get; }
        IUserRepository<IUser> UserRepository { get; }
        IRoleRepository<IRole> RoleRepository { get; }
        IRepository<IRecordFolder> RecordFolderRepository { get; }
        IRepository<ISessionInfo> SessionInfoRepository { get; }
        IWindowPropertiesRepository WindowPropertiesRepository { get; }
        IRepository<IDevice> DeviceRepository { get; }
        IRepository<IChannel> ChannelRepository { get; }
        IAlarmWindowSettingsRepository AlarmWindowSettingsRepository { get; }
        IChannelRtspRepository ChannelRtspRepository { get; }
        ISystemLogSettingRepository SystemLogSettingRepository { get; }
        ISessionLogSettingRepository SessionLogSettingRepository { get; }
    }
}
