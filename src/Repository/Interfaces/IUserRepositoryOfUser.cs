using JALTEVIK.BusinessLogic.Security;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// String-keyed user storage with password hashes and role membership.
    /// </summary>
    public interface IUserRepository<TUser> : IUserRepository<TUser, string>, IUserPasswordRepository<TUser>, IUserRoleRepository<TUser, string>
        where TUser : class, IUser<string>
    {
    }

    /// <summary>
    /// String-keyed role storage.
    /// </summary>
    public interface IRoleRepository<TRole> : IRoleRepository<TRole, string> where TRole : class, IRole<string>
    {
    }

    /// <summary>
    /// Base of the password repository forms.
    /// </summary>
    public interface IUserPasswordRepository<TUser, TKey> where TUser : class, IUser<TKey> where TKey : System.IEquatable<TKey>
    {
    }
}
