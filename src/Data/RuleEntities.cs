/*
 * Entity classes for alarm rules. A common_alarm_rule owns four collections: alarm inputs of
 * devices, motion detection on channels, external triggers, and channel recordings to react with.
 * Each child row points back through common_alarm_rule_id. Keys and delete rules are set in the
 * context's model, and the navigations are virtual so that lazy-loading proxies can fill them.
 */
using System.Collections.Generic;

namespace JALTEVIK.Data
{
    /// <summary>
    /// Alarm rule; schedule_id 0 means no schedule, so it is no foreign key.
    /// </summary>
    public class common_alarm_rule
    {
        /// <summary>
        /// A rule created in code starts with empty, not null, collections, so children can be
        /// added before it is saved.
        /// </summary>
        public common_alarm_rule()
        {
            alarm_input_rule = new HashSet<alarm_input_rule>();
            motion_detection_rule = new HashSet<motion_detection_rule>();
            alarm_external = new HashSet<alarm_external>();
            rule_reaction_with_record = new HashSet<rule_reaction_with_record>();
        }

        public long id { get; set; }
        public string name { get; set; }
        public long common_alarm_rule_status_id { get; set; }
        public long schedule_id { get; set; }
        public long is_register_event { get; set; }
        public virtual ICollection<alarm_input_rule> alarm_input_rule { get; set; }
        public virtual ICollection<motion_detection_rule> motion_detection_rule { get; set; }
        public virtual ICollection<alarm_external> alarm_external { get; set; }
        public virtual ICollection<rule_reaction_with_record> rule_reaction_with_record { get; set; }
    }

    /// <summary>
    /// One trigger: the numbered alarm input of a device. Deleting the device deletes this row.
    /// </summary>
    public class alarm_input_rule
    {
        public long id { get; set; }
        public long common_alarm_rule_id { get; set; }
        public long device_id { get; set; }
        public int alarm_input_no { get; set; }
        public virtual device device { get; set; }
        public virtual common_alarm_rule common_alarm_rule { get; set; }
    }

    /// <summary>
    /// One trigger: motion on a channel. Deleting the channel deletes this row.
    /// </summary>
    public class motion_detection_rule
    {
        public long id { get; set; }
        public long common_alarm_rule_id { get; set; }
        public long channel_id { get; set; }
        public virtual channel channel { get; set; }
        public virtual common_alarm_rule common_alarm_rule { get; set; }
    }

    /// <summary>
    /// Rule raised by an external client; user_id is the client's user GUID, not users.id.
    /// </summary>
    public class alarm_external
    {
        public long id { get; set; }
        public long common_alarm_rule_id { get; set; }
        public string user_id { get; set; }
        public string guid { get; set; }
        public virtual common_alarm_rule common_alarm_rule { get; set; }
    }

    public class rule_reaction_with_record
    {
        public long id { get; set; }
        public long common_alarm_rule_id { get; set; }
        public long channel_id { get; set; }
        public int duration { get; set; }
        public long is_recording { get; set; }
        /// <summary>
        /// Nullable, unlike is_recording, so a row may leave it unset.
        /// </summary>
        public long? show_in_alarm_window { get; set; }
        /// <summary>
        /// The class has a navigation to its channel but none to its rule, only the id.
        /// </summary>
        public virtual channel channel { get; set; }
    }
}
