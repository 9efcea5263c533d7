using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Security;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// User storage keyed by TKey; disposable, so instances must be disposed after use.
    /// </summary>
    public interface IUserRepository<TUser, in TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : System.IEquatable<TKey>
    {
        /// <summary>
        /// Creates an user in the repository
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        void Create(TUser user);

        /// <summary>
        /// Updates an user in the repository
        /// </summary>
        /// <param name="user"></param>
        void Update(TUser user);

        /// <summary>
        /// Deletes an user from the repository
        /// </summary>
        /// <param name="user"></param>
        void Delete(TUser user);

        /// <summary>
        /// Finds an user by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        TUser FindById(TKey id);

        /// <summary>
        /// Finds an user by name
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        TUser FindByName(string username);

        /// <summary>
        /// Returns all users
        /// </summary>
        /// <returns></returns>
        IEnumerable<TUser> GetUsers();
    }
}
