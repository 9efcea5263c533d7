using System;
using JALTEVIK.BusinessLogic.Security.Interfaces;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// One login of a user.
    /// </summary>
    public class UserHistoryRecord : IUserHistoryRecord
    {
        public long Id { get; set; }

        public string UserId { get; set; }

        public DateTime LastLoggedTime { get; set; }
    }
}
