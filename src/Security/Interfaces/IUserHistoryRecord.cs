using System;

namespace JALTEVIK.BusinessLogic.Security.Interfaces
{
    /// <summary>
    /// Provides access to the model object of user that had logged on.
    /// </summary>
    public interface IUserHistoryRecord
    {
        /// <summary>
        /// Gets or sets identifier.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Gets or set user name.
        /// </summary>
        string UserId { get; set; }

        /// <summary>
        /// Gets or sets last logged user date.
        /// </summary>
        DateTime LastLoggedTime { get; set; }
    }
}
