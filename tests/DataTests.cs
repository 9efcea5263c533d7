/*
 * Exercises the database-backed stores, each test on its own TestDatabase, with most stores taken
 * from a RepositoryManager and a few constructed directly. Each test writes through a store, reads
 * the data back, and asserts what survived the round trip: users and roles, login history, autorun
 * settings, device passwords, window layout, sessions, log settings, alarm window settings, record
 * folders and schedules. The Collection attribute puts the class in the same xUnit collection as
 * other classes named "Database", so xUnit does not run them in parallel with each other. Dispose
 * releases the database after every test.
 */
using System;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.SystemMaintenance;
using JALTEVIK.BusinessLogic.SystemMaintenance.Enums;
using JALTEVIK.Data;
using Xunit;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// The stores on a fresh SQLite file, through RepositoryManager where it hands them out.
    /// </summary>
    [Collection("Database")]
    public class DataTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so each test gets its own
        /// database. It is declared before _manager, so it is created first, because field
        /// initializers run in declaration order.
        /// </summary>
        private readonly TestDatabase _db = new TestDatabase();
        private readonly RepositoryManager _manager = new RepositoryManager();

        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// Creates and stores a user with a fixed hash and the current time, then returns the same
        /// object that was passed to Create. Callers read user.Id from it afterwards.
        /// </summary>
        private static User CreateUser(IUserRepository<IUser> users, string name)
        {
            var user = new User { Username = name, PasswordHash = "h0", CreationDate = DateTime.Now };
            users.Create(user);
            return user;
        }

        [Fact]
        public void UsersAndRoles()
        {
            var users = _manager.UserRepository;
            var user = CreateUser(users, "ann");
            // The user is looked up again by name instead of reusing the object, so the role is
            // attached to the row FindByName returns. The following GetRoles and IsInRole calls on
            // the original object must still see that role.
            users.AddToRole(users.FindByName("ann"), "Administrator");
            users.SetPasswordHash(user, "h1");

            Assert.Equal(new[] { "Administrator" }, users.GetRoles(user).ToArray());
            Assert.True(users.IsInRole(user, "Administrator"));
            Assert.Equal("h1", users.GetPasswordHash(user));

            // A login-history row is added for the user before the delete. GetLastUser must then
            // return null, so after the user is deleted the history no longer yields that user.
            new UserHistoryRepository().Add(new UserHistoryRecord { UserId = user.Id, LastLoggedTime = DateTime.Now });
            users.Delete(user);
            Assert.Null(users.FindById(user.Id));
            Assert.Null(new UserHistoryRepository().GetLastUser());
        }

        [Fact]
        public void LoginHistoryGivesLastUserAndLastAdmin()
        {
            var users = _manager.UserRepository;
            var admin = CreateUser(users, "admin");
            var operatorUser = CreateUser(users, "op");
            users.AddToRole(admin, "Administrator");
            users.AddToRole(operatorUser, "Operator");
            var history = new UserHistoryRepository();
            // The admin's login is five minutes older than the operator's. GetLastUser must
            // therefore return "op", while GetLastAdminUser must skip that newer row and return
            // "admin".
            history.Add(new UserHistoryRecord { UserId = admin.Id, LastLoggedTime = DateTime.Now.AddMinutes(-5) });
            history.Add(new UserHistoryRecord { UserId = operatorUser.Id, LastLoggedTime = DateTime.Now });

            Assert.Equal("op", history.GetLastUser());
            Assert.Equal("admin", history.GetLastAdminUser());
        }

        [Fact]
        public void AutorunPreferenceKeepsFlagsAndUser()
        {
            var user = CreateUser(_manager.UserRepository, "auto");
            var autorun = new AutorunSettingsRepository();
            // GetAutorunSettings gives back a record even on a fresh database, so the test edits
            // that record instead of creating one.
            var record = autorun.GetAutorunSettings();
            record.IsAutoLoginChecked = true;
            // Only the id is set on the linked user entity. The reload must come back with
            // username filled in, so the link is stored by id and resolved on read.
            record.User = new user { id = user.Id };
            autorun.Update(record);

            var loaded = autorun.GetAutorunSettings();
            Assert.True(loaded.IsAutoLoginChecked);
            // IsAutorunChecked was never set, so after the update it must still read false.
            Assert.False(loaded.IsAutorunChecked);
            Assert.Equal("auto", loaded.User.username);
        }

        [Fact]
        public void DefaultDevicePasswords()
        {
            var passwords = new PasswordsForAuthenticationRepositoryRepository();
            passwords.Create(new PasswordsRecord { Login = "admin", Password = "12345" });
            var record = passwords.GetEntities().Single();
            // A null password is stored and read back as an empty string, not as null.
            record.Password = null;
            passwords.Update(record);

            Assert.Equal("", passwords.GetById(record.Id).Password);
            passwords.Delete(record);
            // After the one created record is deleted the store is empty, so it holds no seeded
            // rows.
            Assert.Empty(passwords.GetEntities());
        }

        [Fact]
        public void WindowPropertiesSaveLoadClear()
        {
            var windows = _manager.WindowPropertiesRepository;
            windows.SaveFromSource(new[]
            {
                new WindowProperties { Left = 10, Width = 800, WindowType = WindowType.MainWindow, WindowState = System.Windows.WindowState.Maximized },
                new WindowProperties { WindowType = WindowType.SurveillanceWindow, SurveillanceGridId = 3 }
            });

            // The assertions index the list by position, so they rely on MainWindow ordering
            // before SurveillanceWindow.
            var loaded = windows.Entities.OrderBy(w => w.WindowType).ToList();
            Assert.Equal(System.Windows.WindowState.Maximized, loaded[0].WindowState);
            Assert.Equal(800, loaded[0].Width);
            Assert.Equal(3, loaded[1].SurveillanceGridId);
            windows.DeleteAll();
            Assert.Empty(windows.Entities);
        }

        [Fact]
        public void SessionInfo()
        {
            var sessions = _manager.SessionInfoRepository;
            var session = new SessionInfo { StartTime = DateTime.Now, LastLogTime = DateTime.Now };
            sessions.Create(session);
            // StopTime is set only after Create, so the Update is what must persist it.
            session.StopTime = session.StartTime.AddHours(1);
            sessions.Update(session);

            Assert.Equal(session.StopTime, sessions.GetById(session.Id).StopTime);
            // A single row shows that Update changed the existing session instead of adding a
            // second one.
            Assert.Single(sessions.Entities);
        }

        [Fact]
        public void SystemLogPurgeAndViewSettings()
        {
            using (var context = new JalteVikEntities())
            {
                // Writes one entry 40 days old and one from now. Clear(30) must return true and
                // drop only the entry older than the 30-day cutoff.
                context.system_log.Add(new system_log { datetime = DateTime.Now.AddDays(-40) });
                context.system_log.Add(new system_log { datetime = DateTime.Now });
                context.SaveChanges();
            }
            Assert.True(new SystemLogRepository().Clear(30));
            using (var context = new JalteVikEntities())
                Assert.Single(context.system_log);

            var systemLogSettings = _manager.SystemLogSettingRepository;
            // On a fresh database the keeping period loads as 30 days.
            Assert.Equal(30, systemLogSettings.Load().KeepingDay);
            var setting = systemLogSettings.Load();
            setting.KeepingDay = 7;
            systemLogSettings.Save(setting);
            Assert.Equal(7, _manager.SystemLogSettingRepository.Load().KeepingDay);

            var sessionLogSettings = _manager.SessionLogSettingRepository;
            var sessionSetting = sessionLogSettings.Load();
            // The selected type list loads empty here, as the later comparison with just { 6 }
            // shows.
            sessionSetting.SelectedTypeIDCollection.Add(6);
            sessionLogSettings.Save(sessionSetting);
            Assert.Equal(new long[] { 6 }, sessionLogSettings.Load().SelectedTypeIDCollection);
        }

        [Fact]
        public void AlarmWindowSettings()
        {
            var repository = _manager.AlarmWindowSettingsRepository;
            // IsCreated is true on the first Load from a fresh database and false after a Save, so
            // it marks settings that were never stored.
            Assert.True(repository.Load().IsCreated);
            var settings = repository.Load();
            settings.StatusOnNewEvents = AlarmWindowStatusOnNewEvents.NotShow;
            settings.SecondFinishEvents = 25;
            repository.Save(settings);

            var loaded = repository.Load();
            Assert.False(loaded.IsCreated);
            Assert.Equal(AlarmWindowStatusOnNewEvents.NotShow, loaded.StatusOnNewEvents);
            Assert.Equal(25, loaded.SecondFinishEvents);
        }

        [Fact]
        public void RecordFolders()
        {
            var folders = _manager.RecordFolderRepository;
            var folder = new RecordFolder { Path = _db.Folder, MaxSize = 5 };
            folders.Create(folder);
            folder.MaxSize = 6;
            folders.Update(folder);

            Assert.Equal(6, folders.Entities.Single(f => f.Id == folder.Id).MaxSize);
            folders.Delete(folder);
            // One folder remains after the new one is deleted, so the store already starts with a
            // folder of its own.
            Assert.Single(folders.Entities);
        }

        [Fact]
        public void SchedulesWithDailyIntervalsAndHolidays()
        {
            var schedules = _manager.ScheduleRepository;
            var schedule = new Schedule { Name = "work" };
            var monday = new DailySchedule();
            monday.Add(new ScheduleInterval(TimeSpan.FromHours(8), TimeSpan.FromHours(17)));
            schedule.AddOrUpdateDayOfWeekDailySchedule(DayOfWeek.Monday, monday);
            schedule.HolidaySchedule.Add(new ScheduleInterval(TimeSpan.FromHours(10), TimeSpan.FromHours(12)));
            schedules.Create(schedule);
            // The holiday date and the second Monday interval are added after Create, and the
            // second interval goes into the DailySchedule object already handed to the schedule.
            // Update must therefore persist changes to nested collections made in place.
            schedule.AddHolidayDate(new DateTime(2024, 1, 1));
            monday.Add(new ScheduleInterval(TimeSpan.FromHours(18), TimeSpan.FromHours(20)));
            schedules.Update(schedule);

            var loaded = schedules.Entities.Single(s => s.Id == schedule.Id);
            // Monday must hold both intervals, at 8:00 and 18:00; sorting makes the check
            // independent of load order.
            Assert.Equal(new[] { TimeSpan.FromHours(8), TimeSpan.FromHours(18) },
                         loaded.GetDailyScheduleByDayOfWeek(DayOfWeek.Monday).Intervals.Select(i => i.StartTime).OrderBy(t => t).ToArray());
            Assert.Equal(TimeSpan.FromHours(12), loaded.HolidaySchedule.Intervals.Single().StopTime);
            Assert.Equal(new DateTime(2024, 1, 1), loaded.HolidayDateCollection.Single());
            // The built-in stop schedule has no holiday intervals, so the 10:00 to 12:00 holiday
            // interval was saved only on the new schedule.
            Assert.Empty(schedules.Entities.Single(s => s.Id == ArchiveConstants.StopScheduleId).HolidaySchedule.Intervals);

            schedules.Delete(loaded);
            // Deleting the new schedule leaves exactly the two built-in schedules, identified by
            // their ArchiveConstants ids.
            Assert.Equal(new long[] { ArchiveConstants.ConstantScheduleId, ArchiveConstants.StopScheduleId }, schedules.Entities.Select(s => s.Id).OrderBy(id => id).ToArray());
        }
    }
}
