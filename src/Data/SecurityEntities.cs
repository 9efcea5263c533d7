using System;
using System.Collections.Generic;

namespace JALTEVIK.Data
{
    public class user
    {
        public user()
        {
            roles = new HashSet<role>();
        }

        public string id { get; set; }
        public string username { get; set; }
        public string password_hash { get; set; }
        public DateTime? creation_date { get; set; }
        public string comment { get; set; }

        /// <summary>
        /// Many-to-many through user_role.
        /// </summary>
        public virtual ICollection<role> roles { get; set; }
    }

    public class role
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// One login; the rows are deleted with their user (cascade).
    /// </summary>
    public class user_history
    {
        public long id { get; set; }
        public string user_id { get; set; }
        public DateTime last_logged { get; set; }
        public virtual user user { get; set; }
    }

    /// <summary>
    /// A single row with id 1.
    /// </summary>
    public class autorun_preferences
    {
        public int id { get; set; }
        public short is_autorun_checked { get; set; }
        public short is_autologin_checked { get; set; }
        public string user_id { get; set; }
        public virtual user user { get; set; }
    }

    /// <summary>
    /// Default device login and password tried when a device is added.
    /// </summary>
    public class passwords_for_authentication
    {
        public long id { get; set; }
        public string login { get; set; }
        public string password { get; set; }
    }
}
