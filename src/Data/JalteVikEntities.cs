/*
 * Entity Framework Core context over a SQLite database, with one DbSet per table. The model adds
 * the join tables event_record_file and user_role, and sets the keys and delete rules that the
 * entity classes do not state themselves. CreateDatabaseIfNew is a one-time step: it builds the
 * schema and inserts fixed rows only when EnsureCreated reports that the database is new. Each
 * instance reads its connection string from the config file in OnConfiguring.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace JALTEVIK.Data
{
    /// <summary>
    /// The database of the system (SQLite). The connection string JalteVikEntities comes from the
    /// config file; navigations load lazily while the context is open.
    /// </summary>
    public class JalteVikEntities : DbContext
    {
        /// <summary>
        /// The @ prefix lets the C# keyword event serve as the name of the entity class.
        /// </summary>
        public virtual DbSet<@event> events { get; set; }
        public virtual DbSet<record_file> record_file { get; set; }
        public virtual DbSet<record_folder> record_folder { get; set; }
        public virtual DbSet<archive_settings> archive_settings { get; set; }
        public virtual DbSet<channel_record_folder_correspondence> channel_record_folder_correspondence { get; set; }
        public virtual DbSet<channel> channels { get; set; }
        public virtual DbSet<device> devices { get; set; }
        public virtual DbSet<channel_rtsp> channel_rtsp { get; set; }
        public virtual DbSet<role> roles { get; set; }
        public virtual DbSet<user> users { get; set; }
        public virtual DbSet<user_history> user_history { get; set; }
        public virtual DbSet<autorun_preferences> autorun_preferences { get; set; }
        public virtual DbSet<passwords_for_authentication> passwords_for_authentication { get; set; }
        public virtual DbSet<session_info> session_info { get; set; }
        public virtual DbSet<window_properties> window_properties { get; set; }
        public virtual DbSet<system_log> system_log { get; set; }
        public virtual DbSet<setting> settings { get; set; }
        public virtual DbSet<schedule> schedules { get; set; }
        public virtual DbSet<channel_schedule_correspondence> channel_schedule_correspondence { get; set; }
        public virtual DbSet<daily_schedule> daily_schedule { get; set; }
        public virtual DbSet<schedule_interval> schedule_interval { get; set; }
        public virtual DbSet<holiday_date> holiday_date { get; set; }
        public virtual DbSet<surv_grid> surv_grid { get; set; }
        public virtual DbSet<grid_scheme> grid_scheme { get; set; }
        public virtual DbSet<grid_channel_corespondance> grid_channel_corespondance { get; set; }
        public virtual DbSet<common_alarm_rule> common_alarm_rule { get; set; }
        public virtual DbSet<alarm_input_rule> alarm_input_rule { get; set; }
        public virtual DbSet<motion_detection_rule> motion_detection_rule { get; set; }
        public virtual DbSet<alarm_external> alarm_external { get; set; }
        public virtual DbSet<rule_reaction_with_record> rule_reaction_with_record { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Lazy-loading proxies subclass the entities at run time, so virtual navigations load
            // on first access while the context is open. If the config file has no
            // JalteVikEntities entry, the indexer returns null and reading ConnectionString
            // throws.
            optionsBuilder.UseLazyLoadingProxies()
                .UseSqlite(ConfigurationManager.ConnectionStrings["JalteVikEntities"].ConnectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Many-to-many with no navigation back from record_file. The join rows hold event_id
            // and record_file_id and are deleted with either side.
            modelBuilder.Entity<@event>()
                .HasMany(e => e.record_file).WithMany()
                .UsingEntity("event_record_file",
                    r => r.HasOne(typeof(record_file)).WithMany().HasForeignKey("record_file_id").OnDelete(DeleteBehavior.Cascade),
                    l => l.HasOne(typeof(@event)).WithMany().HasForeignKey("event_id").OnDelete(DeleteBehavior.Cascade));

            // Same pattern for users and roles. Deleting a user or a role removes only its
            // user_role rows, not the other side.
            modelBuilder.Entity<user>()
                .HasMany(u => u.roles).WithMany()
                .UsingEntity("user_role",
                    r => r.HasOne(typeof(role)).WithMany().HasForeignKey("role_id").OnDelete(DeleteBehavior.Cascade),
                    l => l.HasOne(typeof(user)).WithMany().HasForeignKey("user_id").OnDelete(DeleteBehavior.Cascade));

            modelBuilder.Entity<user_history>()
                .HasOne(h => h.user).WithMany().HasForeignKey(h => h.user_id).OnDelete(DeleteBehavior.Cascade);
            // The id is not generated, so the single row must be inserted with an explicit id, as
            // the seeding does with 1.
            modelBuilder.Entity<autorun_preferences>().Property(a => a.id).ValueGeneratedNever();
            // SetNull keeps the autorun row when its user is deleted and clears user_id instead.
            modelBuilder.Entity<autorun_preferences>()
                .HasOne(a => a.user).WithMany().HasForeignKey(a => a.user_id).OnDelete(DeleteBehavior.SetNull);

            // Keyed by channel_id, so a channel has at most one record-folder link.
            modelBuilder.Entity<channel_record_folder_correspondence>().HasKey(c => c.channel_id);
            // One-to-one with the channel as principal: deleting a channel deletes its folder
            // link.
            modelBuilder.Entity<channel>()
                .HasOne(c => c.channel_record_folder_correspondence).WithOne()
                .HasForeignKey<channel_record_folder_correspondence>(c => c.channel_id).OnDelete(DeleteBehavior.Cascade);
            // Deleting a record folder deletes every link to it, but not the channels.
            modelBuilder.Entity<channel_record_folder_correspondence>()
                .HasOne(c => c.record_folder).WithMany().HasForeignKey(c => c.record_folder_id).OnDelete(DeleteBehavior.Cascade);
            // Deleting a device deletes its channels. Their cascades then remove folder links,
            // schedule links, motion rules and recording reactions.
            modelBuilder.Entity<channel>()
                .HasOne(c => c.device).WithMany().HasForeignKey(c => c.device_id).OnDelete(DeleteBehavior.Cascade);

            // Setting ids are chosen by the caller, not generated by the database.
            modelBuilder.Entity<setting>().Property(s => s.id).ValueGeneratedNever();
            // Keyed by channel_id with no generated value, so each channel has at most one
            // schedule, under the channel's own id.
            modelBuilder.Entity<channel_schedule_correspondence>().HasKey(c => c.channel_id);
            modelBuilder.Entity<channel_schedule_correspondence>().Property(c => c.channel_id).ValueGeneratedNever();
            // HasOne with no navigation declares only the foreign key; the correspondence class
            // has no channel or schedule property.
            modelBuilder.Entity<channel_schedule_correspondence>()
                .HasOne<channel>().WithMany().HasForeignKey(c => c.channel_id).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<channel_schedule_correspondence>()
                .HasOne<schedule>().WithMany().HasForeignKey(c => c.schedule_id).OnDelete(DeleteBehavior.Cascade);
            // Deleting a schedule removes its days, their intervals and its holiday dates. The
            // next rule below also removes its channel links.
            modelBuilder.Entity<schedule>()
                .HasMany(s => s.daily_schedule).WithOne().HasForeignKey(d => d.schedule_id).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<schedule>()
                .HasMany(s => s.holiday_date).WithOne().HasForeignKey(h => h.schedule_id).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<daily_schedule>()
                .HasMany(d => d.schedule_interval).WithOne().HasForeignKey(i => i.daily_schedule_id).OnDelete(DeleteBehavior.Cascade);

            // No delete behaviour is given here, so EF Core's default for a required key applies.
            modelBuilder.Entity<surv_grid>()
                .HasOne(g => g.grid_scheme).WithMany().HasForeignKey(g => g.scheme_id);
            // Deleting a grid deletes its cells.
            modelBuilder.Entity<grid_channel_corespondance>()
                .HasOne<surv_grid>().WithMany().HasForeignKey(g => g.grid_id).OnDelete(DeleteBehavior.Cascade);

            // Also no delete behaviour; the rule's collection is the inverse navigation. Deleting
            // a device (next rule) deletes its input rules.
            modelBuilder.Entity<alarm_input_rule>()
                .HasOne(a => a.common_alarm_rule).WithMany(r => r.alarm_input_rule).HasForeignKey(a => a.common_alarm_rule_id);
            modelBuilder.Entity<alarm_input_rule>()
                .HasOne(a => a.device).WithMany().HasForeignKey(a => a.device_id).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<motion_detection_rule>()
                .HasOne(m => m.common_alarm_rule).WithMany(r => r.motion_detection_rule).HasForeignKey(m => m.common_alarm_rule_id);
            modelBuilder.Entity<motion_detection_rule>()
                .HasOne(m => m.channel).WithMany().HasForeignKey(m => m.channel_id).OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<alarm_external>()
                .HasOne(a => a.common_alarm_rule).WithMany(r => r.alarm_external).HasForeignKey(a => a.common_alarm_rule_id);
            // rule_reaction_with_record has no navigation to its rule, so only the rule side is
            // named.
            modelBuilder.Entity<rule_reaction_with_record>()
                .HasOne<common_alarm_rule>().WithMany(r => r.rule_reaction_with_record).HasForeignKey(r => r.common_alarm_rule_id);
            modelBuilder.Entity<rule_reaction_with_record>()
                .HasOne(r => r.channel).WithMany().HasForeignKey(r => r.channel_id).OnDelete(DeleteBehavior.Cascade);
        }

        /// <summary>
        /// Makes the schema from the model when the database does not exist yet, with the rows the
        /// code assumes: autorun row 1, the default record folder (a folder "records" beside the
        /// database file, created on disk) and the archive settings, the constant schedule (id 1)
        /// and the stop schedule (id 2), the roles Administrator and Operator, the grid schemes of 1,
        /// 4 (the default scheme), 6 and 13 cells.
        /// </summary>
        public static void CreateDatabaseIfNew()
        {
            // The context is disposed when seeding ends.
            using (var db = new JalteVikEntities())
            {
                // EnsureCreated returns false for an existing database and then changes nothing,
                // so seeding runs once. A later model change does not alter an existing schema.
                if (!db.Database.EnsureCreated())
                    return;

                // A relative Data Source is resolved against the current directory. For example,
                // data/main.db gives the folder data/records under that directory.
                string dataSource = new SqliteConnectionStringBuilder(db.Database.GetConnectionString()).DataSource;
                string recordFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataSource)), "records");
                // Does nothing if the folder already exists.
                Directory.CreateDirectory(recordFolder);

                db.autorun_preferences.Add(new autorun_preferences { id = 1 });
                // 10 × 1024³ = 10,737,418,240 bytes. The L suffix keeps the product in long, since
                // it is beyond the int range.
                db.record_folder.Add(new record_folder { id = 1, path = recordFolder, max_size = 10L * 1024 * 1024 * 1024 });
                // Points at folder 1 added above. The package size is 104,857,600 bytes and the
                // warning threshold is 1,073,741,824 bytes.
                db.archive_settings.Add(new archive_settings
                {
                    id = 1, default_record_folder_id = 1, record_format = "mp4", package_size = 100L * 1024 * 1024,
                    warn_threshold = 1024L * 1024 * 1024, warn_threshold_percent = 10, is_recycle_record = true,
                    file_store_days_limit = 30
                });
                // The constant schedule gets an interval on every day type; the stop schedule gets
                // none.
                db.schedules.Add(PermanentSchedule(BusinessLogic.Archive.ArchiveConstants.ConstantScheduleId, "Constant", true));
                db.schedules.Add(PermanentSchedule(BusinessLogic.Archive.ArchiveConstants.StopScheduleId, "Stop", false));
                // Role ids are new GUID strings, so they differ in each database; the names come
                // from Resources.
                db.roles.Add(new role { id = Guid.NewGuid().ToString(), name = BusinessLogic.Resources.AdminRoleName });
                db.roles.Add(new role { id = Guid.NewGuid().ToString(), name = BusinessLogic.Resources.OperatorRoleName });
                // Scheme ids are given explicitly (1 to 4). The 4-cell row takes its id, name and
                // XML from DefaultGridScheme, so that class and this row match.
                db.grid_scheme.Add(GridSchemeRow(1, "1 ячейка",
                    "<GridScheme><Row Height=\"1\" /><Column Width=\"1\" /><Cell Row=\"0\" Column=\"0\" /></GridScheme>"));
                db.grid_scheme.Add(GridSchemeRow(BusinessLogic.DefaultGridScheme.FourCellSchemeId,
                    BusinessLogic.DefaultGridScheme.FourCellSchemeName, BusinessLogic.DefaultGridScheme.FourCellSchemeXml));
                // A large cell over two rows and columns, five small ones to its right and below.
                db.grid_scheme.Add(GridSchemeRow(3, "6 ячеек",
                    "<GridScheme><Row Height=\"1\" /><Row Height=\"1\" /><Row Height=\"1\" />" +
                    "<Column Width=\"1\" /><Column Width=\"1\" /><Column Width=\"1\" />" +
                    "<Cell Row=\"0\" Column=\"0\" RowSpan=\"2\" ColumnSpan=\"2\" /><Cell Row=\"0\" Column=\"2\" />" +
                    "<Cell Row=\"1\" Column=\"2\" /><Cell Row=\"2\" Column=\"0\" /><Cell Row=\"2\" Column=\"1\" />" +
                    "<Cell Row=\"2\" Column=\"2\" /></GridScheme>"));
                // A large cell over the middle two rows and columns, twelve small ones around it.
                db.grid_scheme.Add(GridSchemeRow(4, "13 ячеек",
                    "<GridScheme><Row Height=\"1\" /><Row Height=\"1\" /><Row Height=\"1\" /><Row Height=\"1\" />" +
                    "<Column Width=\"1\" /><Column Width=\"1\" /><Column Width=\"1\" /><Column Width=\"1\" />" +
                    "<Cell Row=\"0\" Column=\"0\" /><Cell Row=\"0\" Column=\"1\" /><Cell Row=\"0\" Column=\"2\" />" +
                    "<Cell Row=\"0\" Column=\"3\" /><Cell Row=\"1\" Column=\"0\" />" +
                    "<Cell Row=\"1\" Column=\"1\" RowSpan=\"2\" ColumnSpan=\"2\" /><Cell Row=\"1\" Column=\"3\" />" +
                    "<Cell Row=\"2\" Column=\"0\" /><Cell Row=\"2\" Column=\"3\" /><Cell Row=\"3\" Column=\"0\" />" +
                    "<Cell Row=\"3\" Column=\"1\" /><Cell Row=\"3\" Column=\"2\" /><Cell Row=\"3\" Column=\"3\" /></GridScheme>"));
                // A single SaveChanges inserts every seed row, including each schedule's days and
                // intervals as one graph.
                db.SaveChanges();
            }
        }

        /// <summary>
        /// A grid_scheme row holding the scheme XML as UTF-8 bytes.
        /// </summary>
        private static grid_scheme GridSchemeRow(long id, string name, string xml)
        {
            // GetBytes writes no byte-order mark, so the stored bytes equal those
            // DefaultGridScheme builds from the same constant.
            return new grid_scheme { id = id, name = name, scheme = Encoding.UTF8.GetBytes(xml) };
        }

        /// <summary>
        /// A permanent schedule with a row for each day type 0 to 7, recording all day or never.
        /// </summary>
        private static schedule PermanentSchedule(long id, string name, bool allDay)
        {
            var result = new schedule { id = id, name = name, is_permanent = true };
            // The bound is inclusive, so the Holiday day type also gets a row.
            for (long dayType = 0; dayType <= (long)BusinessLogic.Archive.Enums.DayType.Holiday; dayType++)
            {
                var day = new daily_schedule { day_type_id = dayType };
                if (allDay)
                    day.schedule_interval.Add(new schedule_interval { start_time = DateTime.MinValue, stop_time = new DateTime(TimeSpan.FromDays(1).Ticks - TimeSpan.TicksPerSecond) });
                result.daily_schedule.Add(day);
            }
            return result;
        }
    }
}
