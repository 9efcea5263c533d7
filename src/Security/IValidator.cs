namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// Validator of user and password.
    /// </summary>
    /// <typeparam name="T">User or specified password</typeparam>
    public interface IValidator<T>
    {
        /// <summary>
        /// Validates password or user.
        /// </summary>
        /// <param name="element">Specified password or user.</param>
        /// <returns>Validation attempt result.</returns>
        IdentityResult Validate(T element);
    }
}
