using System.Threading;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// The logged-in identity as the system log names it.
    /// </summary>
    public static class AccountHelper
    {
        /// <summary>
        /// The name of the current authenticated identity, or the anonymous user name.
        /// </summary>
        public static string CurrentUserIdentityName
        {
            get
            {
                var principal = Thread.CurrentPrincipal;
                return principal != null && principal.Identity != null && principal.Identity.IsAuthenticated
                    ? principal.Identity.Name
                    : Resources.AnonymousUserName;
            }
        }
    }
}
