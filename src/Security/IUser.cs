using System;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// Represents user.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    public interface IUser<TKey> where TKey : System.IEquatable<TKey>
    {
        /// <summary>
        /// Gets or sets user identifier.
        /// </summary>
        TKey Id { get; set; }

        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// Gets or sets user creation date.
        /// </summary>
        DateTime? CreationDate { get; set; }

        /// <summary>
        /// Gets or sets user's password hash.
        /// </summary>
        string PasswordHash { get; set; }

        /// <summary>
        /// Gets or sets user's comment.
        /// </summary>
        string Comment { get; set; }
    }
}
