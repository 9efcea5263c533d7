using JALTEVIK.BusinessLogic.Security;

namespace JALTEVIK.BusinessLogic.Security.Interfaces
{
    /// <summary>
    /// Locks and unlocks the application; unlocking takes the user and their password.
    /// </summary>
    public interface IBlockService
    {
        /// <summary>
        /// Block application services.
        /// </summary>
        void Block();

        /// <summary>
        /// Unblock application services.
        /// </summary>
        /// <param name="checkedUser">User.</param>
        /// <param name="pass">Password.</param>
        void UnBlock(IUser checkedUser, string pass);

        /// <summary>
        /// Gets value indicating whether the application is locked.
        /// </summary>
        bool IsBlocked { get; }
    }
}
