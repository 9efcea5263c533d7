/*
 * Entity classes for session times, saved window positions, the system log and stored settings
 * objects. The context maps each one by convention, with id as key.
 */
using System;

namespace JALTEVIK.Data
{
    public class session_info
    {
        public long id { get; set; }
        public DateTime start_time { get; set; }
        /// <summary>
        /// Nullable, so a session without an end time can be stored.
        /// </summary>
        public DateTime? stop_time { get; set; }
        public DateTime last_log_time { get; set; }
    }

    public class window_properties
    {
        public long id { get; set; }
        public double left { get; set; }
        public double top { get; set; }
        public double height { get; set; }
        public double width { get; set; }
        public long window_type_id { get; set; }
        /// <summary>
        /// Nullable, with no navigation, so the model gives it no foreign key.
        /// </summary>
        public long? surv_grid_id { get; set; }
        public long window_state { get; set; }
    }

    public class system_log
    {
        public long id { get; set; }
        public DateTime datetime { get; set; }
        public long event_type_id { get; set; }
        public string user_name { get; set; }
        public string message { get; set; }
        /// <summary>
        /// Plain nullable ids with no navigation, so the model sets no foreign key or cascade on
        /// them.
        /// </summary>
        public long? device_id { get; set; }
        public long? channel_id { get; set; }
    }

    /// <summary>
    /// A stored settings object: id is its SettingsTypeId, value the serialised object.
    /// </summary>
    public class setting
    {
        public long id { get; set; }
        public string value { get; set; }
    }
}
