using System;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// This is responsible for persistence and management of Roles in the storage
    /// </summary>
    /// <typeparam name="TRole"></typeparam>
    /// <typeparam name="TKey"></typeparam>
    public interface IRoleManager<TRole, in TKey> where TRole : class, IRole<TKey> where TKey : System.IEquatable<TKey>
    {
        /// <summary>
        /// Creates role in storage.
        /// </summary>
        /// <param name="role">Role to be created in storage</param>
        void Create(TRole role);

        /// <summary>
        /// Updates information about role in storage.
        /// </summary>
        /// <param name="role">Role with information to be updated in storage.</param>
        void Update(TRole role);

        /// <summary>
        /// Deletes role from storage.
        /// </summary>
        /// <param name="role">Role to be deleted from storage.</param>
        void Delete(TRole role);

        /// <summary>
        /// Verifies that role with the specified name exists in storage.
        /// </summary>
        /// <param name="roleName">Role name.</param>
        /// <returns><see langword="true"/> if matched role was found; otherwise, <see langword="false"/>.</returns>
        bool RoleExists(string roleName);

        /// <summary>
        /// Finds role by identifier.
        /// </summary>
        /// <param name="id">Role identifier.</param>
        /// <returns>Role that matches given identifier.</returns>
        TRole FindById(TKey id);

        /// <summary>
        /// Finds role by name.
        /// </summary>
        /// <param name="roleName">Role name.</param>
        /// <returns>Role that matches given name.</returns>
        TRole FindByName(string roleName);

        /// <summary>
        /// Gets all roles.
        /// </summary>
        /// <returns>All roles present in storage.</returns>
        IEnumerable<TRole> GetRoles();
    }
}
