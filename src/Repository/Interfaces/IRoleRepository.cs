using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Security;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Role storage keyed by TKey; disposable, so instances must be disposed after use.
    /// </summary>
    public interface IRoleRepository<TRole, in TKey> : IDisposable where TRole : class, IRole<TKey> where TKey : System.IEquatable<TKey>
    {
        /// <summary>
        /// Creates a role in the repository
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        void Create(TRole role);

        /// <summary>
        /// Updates a role in the repository
        /// </summary>
        /// <param name="role"></param>
        void Update(TRole role);

        /// <summary>
        /// Deletes a role from the repository
        /// </summary>
        /// <param name="role"></param>
        void Delete(TRole role);

        /// <summary>
        /// Finds a role by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        TRole FindById(TKey id);

        /// <summary>
        /// Finds a role by name
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        TRole FindByName(string role);

        /// <summary>
        /// Returns all roles
        /// </summary>
        /// <returns></returns>
        IEnumerable<TRole> GetRoles();

        /// <summary>
        /// Whether a role with this name exists.
        /// </summary>
        bool RoleExists(string roleName);
    }
}
