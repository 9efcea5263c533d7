using JALTEVIK.BusinessLogic.Security.Interfaces;
using System.Collections.Generic;
using System.Security.Principal;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// Account operations for the UI: registration, roles, login, logout and password change.
    /// Results come back as IdentityResult rather than exceptions, so callers must check them.
    /// Passwords passed to Register, Login and ChangePassword are already encrypted. Login has two
    /// forms, with and without a password. The current user is given by CurrentIdentity, and the
    /// password and user validators can be replaced. CheckPassword returns false when the user does
    /// not exist, and GetLastUser may return null or an empty value.
    /// </summary>
    public interface IAccountController
    {
        /// <summary>
        /// Registers the user by username with already encrypted password given and makes him to SetPasswordHash the role based on.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <param name="password">Encrypted password.</param>
        /// <param name="role">Role.</param>
        /// <returns>Result of registration attempts.</returns>
        IdentityResult Register(string username, string password, string role, string comment);

        /// <summary>
        /// Unregisters the user by username.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <returns>Result of unregistration attempts.</returns>
        IdentityResult UnRegister(string username);

        /// <summary>
        /// Adds the user to specific role by username.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <param name="role">Role.</param>
        /// <returns>Result of adding user to role attempts.</returns>
        IdentityResult AddUserToRole(string username, string role);

        /// <summary>
        /// Removes the user from specific role by username.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <param name="role">Role.</param>
        /// <returns>Result of removing user from role attempts.</returns>
        IdentityResult RemoveUserFromRole(string username, string role);

        /// <summary>
        /// Logs in user by username and password.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <param name="password">Encrypted password.</param>
        /// <returns>Result of login procedure.</returns>
        IdentityResult Login(string username, string password);

        /// <summary>
        /// Logs in user by username.
        /// </summary>
        /// <param name="username">User name</param>
        /// <returns>Result of login procedure</returns>
        IdentityResult Login(string username);

        /// <summary>
        /// Returns roles by username.
        /// </summary>
        /// <param name="username"></param>
        /// <returns>List of roles.</returns>
        IEnumerable<string> GetUserRoles(string username);

        /// <summary>
        /// Updates account of user.
        /// </summary>
        /// <param name="id">User identifier.</param>
        /// <param name="role">New role of user.</param>
        /// <param name="comment">Comment.</param>
        /// <returns>Result of update attempts.</returns>
        IdentityResult UpdateAccount(string id, string role, string comment);

        /// <summary>
        /// Changes password of user with specified username.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="newPassword">Encrypted new password.</param>
        /// <param name="oldPassword">Encrypted old password.</param>
        /// <returns>Result of changing password attempts.</returns>
        IdentityResult ChangePassword(string userName, string newPassword, string oldPassword);

        /// <summary>
        /// Logs out (reset) current user.
        /// </summary>
        void Logout();

        /// <summary>
        /// Gets user by identifier.
        /// </summary>
        /// <param name="id">User identifier.</param>
        /// <returns>User, whose identifier corresponds to given identifier.</returns>
        IUser FindUserById(string id);

        /// <summary>
        /// Gets user by username.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <returns>User, whose username corresponds to given username.</returns>
        IUser FindUserByName(string userName);

        /// <summary>
        /// Gets all users.
        /// </summary>
        /// <returns>All users.</returns>
        IEnumerable<IUser> GetUsers();

        /// <summary>
        /// Gets all roles.
        /// </summary>
        /// <returns>All roles.</returns>
        IEnumerable<IRole> GetRoles();

        /// <summary>
        /// Gets or sets validator of password.
        /// </summary>
        IValidator<string> PasswordValidator { get; set; }

        /// <summary>
        /// Gets or sets validator of user.
        /// </summary>
        IValidator<IUser> UserValidator { get; set; }

        /// <summary>
        /// Gets current executing user.
        /// </summary>
        IIdentity CurrentIdentity { get; }

        /// <summary>
        /// Tries to find user by identifier and verifies provided password against user's stored password.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="password">Password to verify.</param>
        /// <returns>Result of checking. Returns false whether user doesn't exist.</returns>
        bool CheckPassword(string userId, string password);

        /// <summary>
        /// Returns last logged user name.
        /// </summary>
        /// <returns>User name, empty value or null.</returns>
        string GetLastUser();
    }
}
