/*
 * Plain entity classes for the archive tables: events and the record files they own, record
 * folders, the archive settings row, the per-channel folder and schedule links, and schedules
 * broken into daily schedules of intervals plus holiday dates. They hold no logic. Rows refer to
 * each other through id fields, and the virtual navigation properties carry the same links as
 * objects. Constructors set each collection to an empty HashSet, so items can be added to a new
 * entity before it is loaded or saved.
 */
using System;
using System.Collections.Generic;

namespace JALTEVIK.Data
{
    /// <summary>
    /// Archive event: a span of recording of one channel and the record files it owns.
    /// </summary>
    public class @event
    {
        public @event()
        {
            // Starts empty rather than null, so a new event can take record files at once.
            record_file = new HashSet<record_file>();
        }

        public long id { get; set; }
        public long channel_id { get; set; }
        public long event_type_id { get; set; }
        public DateTime start_time { get; set; }
        public DateTime? stop_time { get; set; }
        public string external_event { get; set; }

        /// <summary>
        /// Many-to-many through event_record_file: simultaneous events of a channel share files.
        /// </summary>
        public virtual ICollection<record_file> record_file { get; set; }
    }

    public class record_file
    {
        public long id { get; set; }
        public string path { get; set; }
        public DateTime start_record { get; set; }
        public DateTime? stop_record { get; set; }
        public long channel_id { get; set; }
        public long fps { get; set; }
        public long encode_mode { get; set; }
        /// <summary>
        /// Turned into a vendor by the explicit Vendor cast: 1, 2 and 3 give the known vendors, and
        /// any other id gives a new vendor with the "file" scheme.
        /// </summary>
        public long vendor { get; set; }
    }

    public class record_folder
    {
        public long id { get; set; }
        public string path { get; set; }
        public long max_size { get; set; }
    }

    public class archive_settings
    {
        public long id { get; set; }
        public string snap_shot_folder { get; set; }
        /// <summary>
        /// Snapshot counts and intervals are nullable here, while ArchiveSettings holds them as
        /// uint.
        /// </summary>
        public int? live_snap_cnt { get; set; }
        public int? live_snap_itvl { get; set; }
        public int? arch_snap_cnt { get; set; }
        public int? arch_snap_itvl { get; set; }
        public int? dev_snap_cnt { get; set; }
        public int? dev_snap_itvl { get; set; }
        public bool is_parallel_record { get; set; }
        public string record_format { get; set; }
        public string file_name_format { get; set; }
        public long package_size { get; set; }
        public long warn_threshold { get; set; }
        public long warn_threshold_percent { get; set; }
        public bool is_recycle_record { get; set; }
        public long file_store_days_limit { get; set; }
        public bool file_store_days_limit_enabled { get; set; }
        /// <summary>
        /// The record_folder row that channels without a correspondence row record to.
        /// </summary>
        public long default_record_folder_id { get; set; }
    }

    /// <summary>
    /// The record folder of a channel; a channel without a row records to the default folder.
    /// </summary>
    public class channel_record_folder_correspondence
    {
        public long channel_id { get; set; }
        public long record_folder_id { get; set; }
        /// <summary>
        /// The channel.record_folder setter changes only this navigation, not record_folder_id.
        /// </summary>
        public virtual record_folder record_folder { get; set; }
    }

    /// <summary>
    /// The recording schedule of a channel.
    /// </summary>
    public class channel_schedule_correspondence
    {
        public long channel_id { get; set; }
        public long schedule_id { get; set; }
    }

    public class schedule
    {
        public schedule()
        {
            holiday_date = new HashSet<holiday_date>();
            daily_schedule = new HashSet<daily_schedule>();
        }

        public long id { get; set; }
        public string name { get; set; }
        public bool is_permanent { get; set; }
        public virtual ICollection<holiday_date> holiday_date { get; set; }

        /// <summary>
        /// Day types 0 to 6 are the DayOfWeek values, 7 is the holiday schedule.
        /// </summary>
        public virtual ICollection<daily_schedule> daily_schedule { get; set; }
    }

    public class daily_schedule
    {
        public daily_schedule()
        {
            schedule_interval = new HashSet<schedule_interval>();
        }

        public long id { get; set; }
        public long schedule_id { get; set; }
        /// <summary>
        /// Follows DayOfWeek numbering, so Sunday is 0 and Monday is 1, and 7 marks the holiday
        /// row.
        /// </summary>
        public long day_type_id { get; set; }
        public virtual ICollection<schedule_interval> schedule_interval { get; set; }
    }

    /// <summary>
    /// Start and stop are times of day stored on 0001-01-01.
    /// </summary>
    public class schedule_interval
    {
        public long id { get; set; }
        public long daily_schedule_id { get; set; }
        /// <summary>
        /// Only the time of day counts, so 08:30 on 0001-01-01 is the offset 08:30 from midnight.
        /// ScheduleInterval needs the stop to be after the start and below 24 hours.
        /// </summary>
        public DateTime start_time { get; set; }
        public DateTime stop_time { get; set; }
    }

    public class holiday_date
    {
        public long id { get; set; }
        public long schedule_id { get; set; }
        public DateTime date { get; set; }
    }
}
