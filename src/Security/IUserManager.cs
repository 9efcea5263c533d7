using System;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// This is responsible for persistence and management of Users in the storage
    /// </summary>
    /// <typeparam name="TUser"></typeparam>
    /// <typeparam name="TKey"></typeparam>
    public interface IUserManager<TUser, in TKey> where TUser : class, IUser<TKey> where TKey : System.IEquatable<TKey>
    {
        /// <summary>
        /// Creates user in repository by specified password.
        /// </summary>
        /// <param name="user">User, that will be stored in repository.</param>
        /// <param name="password">User password.</param>
        /// <returns>Result of creation attempt.</returns>
        IdentityResult Create(TUser user, string password);

        /// <summary>
        /// Updates information about user in repository.
        /// </summary>
        /// <param name="user">User.</param>
        /// <returns>Result of updating attempt.</returns>
        IdentityResult Update(IUser user);

        /// <summary>
        /// Deletes user from repository.
        /// </summary>
        /// <param name="user">User for deletion.</param>
        void Delete(TUser user);

        /// <summary>
        /// Returns a flag indicating whether a specified user is in a specified role.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="roleName">Role name.</param>
        /// <returns>true if user is in role. false in other cases.</returns>
        bool IsInRole(string userId, string roleName);

        /// <summary>
        /// Gets all users.
        /// </summary>
        /// <returns>All stored users.</returns>
        IEnumerable<TUser> GetUsers();

        /// <summary>
        /// Gets user roles.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <returns>User roles or empty collection.</returns>
        IEnumerable<string> GetRoles(string userId);

        /// <summary>
        /// Finds user by specified identifier.
        /// </summary>
        /// <param name="id">User identifier.</param>
        /// <returns>Matched user or null if user wasn't found.</returns>
        TUser FindById(TKey id);

        /// <summary>
        /// Finds user by specified username.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <returns>Matched user or null if user wasn't found.</returns>
        TUser FindByName(string username);

        /// <summary>
        /// Changes user's password.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="newPassword">New password.</param>
        /// <param name="oldPassword">Current password. Necessary for verifying that invoking change password person is really current user.</param>
        /// <returns>Result of changing password attempt.</returns>
        IdentityResult ChangePassword(string userId, string newPassword, string oldPassword);

        /// <summary>
        /// Checks whether password is valid.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="password">Password that be verified.</param>
        /// <returns>true if password match user's stored password; false in other cases.</returns>
        bool CheckPassword(string userId, string password);

        /// <summary>
        /// Sets comment for user by identifier.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="comment">Comment for user.</param>
        void SetComment(string userId, string comment);

        /// <summary>
        /// Adds user to specified role.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="role">Role name.</param>
        void AddToRole(TKey userId, string role);

        /// <summary>
        /// Removes user from specified role.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="role">Role name.</param>
        void RemoveFromRole(TKey userId, string role);

        /// <summary>
        /// Gets or sets validator of user.
        /// </summary>
        IValidator<IUser> UserValidator { get; set; }

        /// <summary>
        /// Gets or sets validator of password.
        /// </summary>
        IValidator<string> PasswordValidator { get; set; }
    }
}
