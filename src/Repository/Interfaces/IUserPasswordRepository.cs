using JALTEVIK.BusinessLogic.Security;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// String-keyed form of the user password repository, adding access to stored password hashes.
    /// </summary>
    public interface IUserPasswordRepository<TUser> : IUserPasswordRepository<TUser, string> where TUser : class, IUser<string>
    {
        /// <summary>
        /// Gets password hash.
        /// </summary>
        /// <param name="user">An user which password hash will be received.</param>
        /// <returns>Returns password hash.</returns>
        string GetPasswordHash(TUser user);

        /// <summary>
        /// Set password hash
        /// </summary>
        /// <param name="user"></param>
        /// <param name="passwordHash"></param>
        void SetPasswordHash(TUser user, string passwordHash);
    }
}
