/*
 * Generic repository contract plus one Save call for the whole data object.
 */
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using Entities.DeviceOriented;
namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    public interface ISettingsRepository<T>:IRepository<T>
    {
        void Save(T data);
    }
}
