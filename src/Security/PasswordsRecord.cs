using JALTEVIK.BusinessLogic.Security.Interfaces;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// A default device login and password.
    /// </summary>
    public class PasswordsRecord : IPasswordsRecord
    {
        public long Id { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }
}
