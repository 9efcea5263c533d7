/*
 * Schedule settings repository with extra deletes, by id, of a schedule or of a channel.
 */
using JALTEVIK.BusinessLogic.Archive.Interfaces;
namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    public interface IScheduleSettingsRepository : IRepository<IScheduleSettings>
    {
        void DeleteScheduleById(long id);
        void DeleteChannelById(long id);
    }
}
