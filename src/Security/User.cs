using System;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// User keyed by the GUID text the repository assigns.
    /// </summary>
    public interface IUser : IUser<string>
    {
    }

    /// <summary>
    /// The user the repositories store and return.
    /// </summary>
    public class User : IUser
    {
        public string Id { get; set; }

        public string Username { get; set; }

        public DateTime? CreationDate { get; set; }

        public string PasswordHash { get; set; }

        public string Comment { get; set; }
    }
}
