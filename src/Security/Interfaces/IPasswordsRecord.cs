namespace JALTEVIK.BusinessLogic.Security.Interfaces
{
    /// <summary>
    /// Provides access to the model object of login/password for authentication.
    /// </summary>
    public interface IPasswordsRecord
    {
        #region Properties

        /// <summary>
        /// Gets or sets identifier.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Gets or sets login.
        /// </summary>
        string Login { get; set; }

        /// <summary>
        /// Gets or sets password
        /// </summary>
        string Password { get; set; }

        #endregion
    }
}
