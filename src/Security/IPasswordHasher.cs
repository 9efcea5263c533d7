namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// Service to verify password against user's stored password
    /// </summary>
    public interface IPasswordHasher
    {
        /// <summary>
        /// Hashes the provided password.
        /// </summary>
        /// <param name="password">Password that will be hashed.</param>
        /// <returns>Hashed password.</returns>
        string HashPassword(string password);

        /// <summary>
        /// Provides password verifying to user's stored password.
        /// </summary>
        /// <param name="hashedPassword">Password from user's repository.</param>
        /// <param name="providedPassword">Provided password that must be verified.</param>
        /// <returns>Result of verifying.</returns>
        bool VerifyHashedPassword(string hashedPassword, string providedPassword);
    }
}
