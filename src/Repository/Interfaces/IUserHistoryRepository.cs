using System.Linq;
using JALTEVIK.BusinessLogic.Security.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Storage of login history; used to find the last logged-in user and the last admin.
    /// </summary>
    public interface IUserHistoryRepository
    {
        /// <summary>
        /// Add record to log rercord collection
        /// </summary>
        /// <param name="userHistoryRecord"></param>
        void Add(IUserHistoryRecord userHistoryRecord);

        /// <summary>
        /// Update record in log rercord collection
        /// </summary>
        /// <param name="userHistoryRecord"></param>
        void Update(IUserHistoryRecord userHistoryRecord);

        /// <summary>
        /// Remove log record from log rercord collection
        /// </summary>
        /// <param name="userHistoryRecord"></param>
        void Remove(IUserHistoryRecord userHistoryRecord);

        /// <summary>
        /// Get last logged user name
        /// </summary>
        /// <returns>User name or empty value</returns>
        string GetLastUser();

        /// <summary>
        /// Get last logged user name with role - Admin.
        /// </summary>
        /// <returns>User name or empty value</returns>
        string GetLastAdminUser();
    }
}
