using System.Collections.Generic;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Window properties storage with bulk delete and bulk save.
    /// </summary>
    public interface IWindowPropertiesRepository : IRepository<IWindowProperties>
    {
        /// <summary>
        /// Deletes window properties.
        /// </summary>
        void DeleteAll();

        /// <summary>
        /// Creates(or updates as Create based on Update in this case) entities from specified collection.
        /// </summary>
        /// <param name="windowsProperties"></param>
        void SaveFromSource(IEnumerable<IWindowProperties> windowsProperties);
    }
}
