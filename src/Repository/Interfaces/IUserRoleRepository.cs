using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Security;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Links users to roles by role name.
    /// </summary>
    public interface IUserRoleRepository<TUser, TKey> where TUser : class, IUser<TKey> where TKey : System.IEquatable<TKey>
    {
        /// <summary>
        /// Returns the roles that user belongs to
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        IEnumerable<string> GetRoles(TUser user);

        /// <summary>
        /// Adds a user to a role
        /// </summary>
        /// <param name="user"></param>
        /// <param name="role"></param>
        void AddToRole(TUser user, string role);

        /// <summary>
        /// Removes a user from a role
        /// </summary>
        /// <param name="user"></param>
        /// <param name="role"></param>
        void RemoveFromRole(TUser user, string role);

        /// <summary>
        /// Flag indicating whether a user is in a specified role
        /// </summary>
        /// <param name="user"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        bool IsInRole(TUser user, string role);
    }
}
