using System;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// Represents role.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    public interface IRole<TKey> where TKey : System.IEquatable<TKey>
    {
        /// <summary>
        /// Gets or sets role identifier.
        /// </summary>
        TKey Id { get; set; }

        /// <summary>
        /// Gets or sets role name.
        /// </summary>
        string Name { get; set; }
    }
}
