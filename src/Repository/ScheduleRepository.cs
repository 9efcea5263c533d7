/*
 * Maps schedules between the domain model and Entity Framework rows, opening a fresh
 * JalteVikEntities context for each public call. A domain schedule has a name, a holiday-date
 * list, one holiday day schedule and per-weekday day schedules of time intervals. Reading builds
 * every domain schedule in memory. Create and Update turn the domain graph into schedule,
 * daily_schedule, schedule_interval and holiday_date rows, save once, and then copy the new ids
 * back onto the domain objects through UpdateDailySchedulesIds and UpdateIntervalsIds. Interval
 * times are stored as DateTime values whose time of day carries the TimeSpan, and are read back
 * through TimeOfDay.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Enums;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Data;
using ScheduleImpl = JALTEVIK.BusinessLogic.Archive.Schedule;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class ScheduleRepository : Interfaces.IRepository<ISchedule>
    {
        /// <summary>
        /// Loads every schedule row with ToList and converts each one while the context is still
        /// open, so navigation collections are read before disposal. The returned IQueryable wraps
        /// a List, so further query operators run in memory rather than in the database.
        /// </summary>
        public IQueryable<ISchedule> Entities
        {
            get
            {
                using (var _jalteVikEntities = new JalteVikEntities())
                {
                    var result = new List<ISchedule>();
                    var efSchedules = _jalteVikEntities.schedules.ToList();
                    foreach (var efSchedule in efSchedules)
                    {
                        // Schedules read here keep the stored is_permanent flag, whereas Create
                        // always writes false.
                        var schedule = new ScheduleImpl
                        {
                            Id = efSchedule.id,
                            Name = efSchedule.name,
                            IsPermanent = efSchedule.is_permanent
                        };

                        foreach (var holidayDate in efSchedule.holiday_date)
                        {
                            schedule.AddHolidayDate(holidayDate.date);
                        }

                        // FirstOrDefault yields null when there is no holiday row, and
                        // GetHolidayScheduleFromEf then returns an empty DailySchedule with Id 0.
                        schedule.HolidaySchedule = GetHolidayScheduleFromEf(efSchedule.daily_schedule.FirstOrDefault(s => s.day_type_id == (int)DayType.Holiday));

                        foreach (var efDaySchedule in efSchedule.daily_schedule.Where(s => s.day_type_id != (int)DayType.Holiday).ToList())
                        {
                            // Non-holiday rows are taken to hold a DayOfWeek number, from 0 for
                            // Sunday to 6 for Saturday.
                            var dayOfWeek = (DayOfWeek) efDaySchedule.day_type_id;
                            schedule.AddOrUpdateDayOfWeekDailySchedule(dayOfWeek, GetDayOfWeekScheduleFromEf(efDaySchedule));
                        }

                        result.Add(schedule);
                    }
                    return result.AsQueryable();
                }
            }
        }

        /// <summary>
        /// Builds the whole row graph in memory and inserts it with one SaveChanges; is_permanent
        /// is set to false whatever the entity carries.
        /// </summary>
        public void Create(ISchedule entity)
        {
            using (var _jalteVikEntities = new JalteVikEntities())
            {
                var efSchedule = new schedule
                {
                    name = entity.Name,
                    is_permanent = false,
                    daily_schedule = GetEfDailySchedules(entity.HolidaySchedule, entity.DailyScheduleCollection),
                    holiday_date = GetEfHolidaysDates(entity.HolidayDateCollection)
                };
                _jalteVikEntities.schedules.Add(efSchedule);
                _jalteVikEntities.SaveChanges();

                // Ids are copied back only after SaveChanges, once the inserted rows carry their
                // keys, so that later Update calls can match rows by id.
                entity.Id = efSchedule.id;

                UpdateDailySchedulesIds(entity, efSchedule);
                UpdateIntervalsIds(entity, efSchedule);
            }
        }

        /// <summary>
        /// Does nothing when no row has entity.Id. The stored schedule must have a holiday day row,
        /// since First throws InvalidOperationException otherwise. All edits are staged on the
        /// tracked graph and written by the single SaveChanges.
        /// </summary>
        public void Update(ISchedule entity)
        {
            using (var _jalteVikEntities = new JalteVikEntities())
            {
                var efSchedule = _jalteVikEntities.schedules.Find(entity.Id);

                if (efSchedule != null)
                {
                    efSchedule.name = entity.Name;

                    UpdateEfHolidaySchedule(
                            efSchedule.daily_schedule.First(ds => ds.day_type_id == (int)DayType.Holiday),
                            entity.HolidaySchedule,
                            _jalteVikEntities);

                    // UpdateDailySchedule walks only the entity's weekday collection; the holiday
                    // row is handled by the call above.
                    UpdateDailySchedule(efSchedule.daily_schedule, entity, _jalteVikEntities);

                    UpdateEfHolidayDates(efSchedule.holiday_date, entity, _jalteVikEntities);

                    _jalteVikEntities.SaveChanges();

                    // Intervals added during this update get their ids only here, after saving.
                    // Without this step they would keep Id 0, and a second Update would insert
                    // them again as new rows.
                    UpdateDailySchedulesIds(entity, efSchedule);
                    UpdateIntervalsIds(entity, efSchedule);
                }
            }
        }

        /// <summary>
        /// Syncs stored holiday dates with the domain list, comparing the date part only. Example:
        /// stored days A and B with incoming days A and C keeps A, adds C to the navigation
        /// collection, and stages B for removal through the DbSet. The caller's SaveChanges applies
        /// the changes.
        /// </summary>
        private void UpdateEfHolidayDates(ICollection<holiday_date> efholidayDates, ISchedule schedule, JalteVikEntities _jalteVikEntities)
        {
            var existingDates = new List<holiday_date>();

            foreach (var hDate in schedule.HolidayDateCollection)
            {
                var efHolidayDay = efholidayDates.FirstOrDefault(hd => hd.date.Date == hDate.Date
                        && hd.schedule_id == schedule.Id);

                if (efHolidayDay == null)
                {
                    var newHDate = new holiday_date { date = hDate.Date, schedule_id = schedule.Id };
                    efholidayDates.Add(newHDate);
                    existingDates.Add(newHDate);
                }
                else
                {
                    existingDates.Add(efHolidayDay);
                }
            }

            // existingDates holds both the matched rows and the newly added ones, so a date added
            // just above is not removed in this step.
            var forRemove = efholidayDates
                .Where(efHolidayDay => !existingDates
                        .Exists(d => d.date.Date == efHolidayDay.date.Date && efHolidayDay.schedule_id == schedule.Id))
                .ToList();

            foreach (var efHolidayDay in forRemove)
            {
                _jalteVikEntities.holiday_date.Remove(efHolidayDay);
            }

        }

        /// <summary>
        /// Day schedules with Id 0 are new and get day_type_id from the dictionary key. Any other
        /// Id must already be among the schedule's rows, since First throws otherwise. Day rows are
        /// never deleted here; only their intervals are.
        /// </summary>
        private void UpdateDailySchedule(
                ICollection<daily_schedule> efDailySchedules,
                ISchedule entity,
                JalteVikEntities _jalteVikEntities)
        {
            foreach (var item in entity.DailyScheduleCollection)
            {
                var existIntervalsIds = new HashSet<long>();
                var dailySchedule = item.Value;
                daily_schedule efDaySchedule;
                if (dailySchedule.Id == 0)
                {
                    efDaySchedule = new daily_schedule { day_type_id = (long)item.Key };
                    efDailySchedules.Add(efDaySchedule);
                }
                else
                {
                    efDaySchedule = efDailySchedules.First(ds => ds.id == dailySchedule.Id);
                }

                foreach (var interval in dailySchedule.Intervals)
                {
                    // Id 0 marks an interval that has not been saved yet.
                    if (interval.Id == 0)
                    {
                        efDaySchedule.schedule_interval.Add(new schedule_interval
                        {
                            start_time = new DateTime(interval.StartTime.Ticks),
                            stop_time = new DateTime(interval.StopTime.Ticks)
                        });
                    }
                    else
                    {
                        var efInterval = efDaySchedule.schedule_interval.First(si => si.id == interval.Id);
                        // Times are reassigned only when the time of day differs, so unchanged
                        // intervals are left unmodified.
                        if (efInterval != null && IntervalChanged(efInterval, interval))
                        {
                            efInterval.start_time = new DateTime(interval.StartTime.Ticks);
                            efInterval.stop_time = new DateTime(interval.StopTime.Ticks);
                        }
                        existIntervalsIds.Add(interval.Id);
                    }
                }

                //remove
                var forRemove = efDaySchedule.schedule_interval
                                        .Where(si => !existIntervalsIds.Contains(si.id) && si.id != 0).ToList();
                // The si.id != 0 test keeps intervals added above from being removed as unknown,
                // because they have no key until SaveChanges.
                foreach (var efInterval in forRemove)
                {
                    _jalteVikEntities.schedule_interval.Remove(efInterval);
                }
            }
        }

        /// <summary>
        /// Applies the same interval sync as UpdateDailySchedule to the single holiday row. New
        /// intervals are added to the row's collection, and saved intervals that the domain no
        /// longer lists are staged for removal.
        /// </summary>
        private static void UpdateEfHolidaySchedule(daily_schedule efHolidaySchedule, IDailySchedule dailySchedule, JalteVikEntities _jalteVikEntities)
        {
            var existIntervalsIds = new HashSet<long>();

            foreach (var interval in dailySchedule.Intervals)
            {
                if (interval.Id == 0)
                {
                    efHolidaySchedule.schedule_interval.Add(new schedule_interval
                    {
                        start_time = new DateTime(interval.StartTime.Ticks),
                        stop_time = new DateTime(interval.StopTime.Ticks)
                    });
                }
                else
                {
                    var efInterval = efHolidaySchedule.schedule_interval.First(si => si.id == interval.Id);
                    if (efInterval != null && IntervalChanged(efInterval, interval))
                    {
                        efInterval.start_time = new DateTime(interval.StartTime.Ticks);
                        efInterval.stop_time = new DateTime(interval.StopTime.Ticks);
                    }
                    existIntervalsIds.Add(interval.Id);
                }
            }

            //remove
            var forRemove = efHolidaySchedule.schedule_interval
                                        .Where(si => !existIntervalsIds.Contains(si.id) && si.id != 0).ToList();
            foreach (var efInterval in forRemove)
            {
                _jalteVikEntities.schedule_interval.Remove(efInterval);
            }
        }

        /// <summary>
        /// Compares only the time of day of the stored values, so the date part of the DateTime
        /// never counts as a change.
        /// </summary>
        private static bool IntervalChanged(schedule_interval efInterval, IScheduleInterval scheduleInterval)
        {
            return efInterval.start_time.TimeOfDay != scheduleInterval.StartTime || efInterval.stop_time.TimeOfDay != scheduleInterval.StopTime;
        }

        /// <summary>
        /// A null row yields an empty schedule with Id 0. Each stored time is reduced to its time
        /// of day, so a value saved as one day plus 01:00 reads back as 01:00.
        /// </summary>
        private static IDailySchedule GetDayOfWeekScheduleFromEf(daily_schedule efDayOfWeekSchedule)
        {
            IDailySchedule dayOfWeekSchedule = new DailySchedule();
            if (efDayOfWeekSchedule == null)
                return dayOfWeekSchedule;
            dayOfWeekSchedule.Id = efDayOfWeekSchedule.id;
            foreach (var interval in efDayOfWeekSchedule.schedule_interval)
            {
                var intervalNew = new ScheduleInterval(new TimeSpan(interval.start_time.TimeOfDay.Ticks),
                                                       new TimeSpan(interval.stop_time.TimeOfDay.Ticks))
                {
                    Id = interval.id
                };
                dayOfWeekSchedule.Add(intervalNew);
            }
            return dayOfWeekSchedule;
        }

        /// <summary>
        /// Matches each domain interval to a stored interval of the same day row by start-time
        /// ticks, not by position. Example: an interval starting at 08:30 takes the id of the
        /// stored row whose time of day is 08:30. Two intervals with equal start times both get the
        /// first match's id, and a start time with no stored match makes First throw.
        /// </summary>
        private static void UpdateIntervalsIds(ISchedule schedule, schedule efSchedule)
        {
            var efhSchedule = efSchedule.daily_schedule.First(ds => ds.day_type_id == (int)DayType.Holiday);
            foreach (var interval in schedule.HolidaySchedule.Intervals)
            {
                interval.Id = efhSchedule.schedule_interval.First(si => si.start_time.TimeOfDay.Ticks == interval.StartTime.Ticks).id;
            }


            foreach (var item in schedule.DailyScheduleCollection)
            {
                var dayOfWeek = item.Key;
                var daySchedule = item.Value;
                // By now every weekday in the domain collection must have a stored row. This holds
                // after the SaveChanges in Create and in Update.
                var efDaySchedule = efSchedule.daily_schedule.First(ds => ds.day_type_id == (int)dayOfWeek);

                foreach (var interval in daySchedule.Intervals)
                {
                    interval.Id = efDaySchedule.schedule_interval.First(si => si.start_time.TimeOfDay.Ticks == interval.StartTime.Ticks).id;
                }
            }
        }

        /// <summary>
        /// Copies day-row ids onto the domain day schedules, matched by day_type_id. Create and
        /// Update call it before UpdateIntervalsIds.
        /// </summary>
        private static void UpdateDailySchedulesIds(ISchedule schedule, schedule efSchedule)
        {
            foreach (var item in schedule.DailyScheduleCollection)
            {
                var dayOfWeek = item.Key;
                var daySchedule = item.Value;

                daySchedule.Id = efSchedule.daily_schedule.First(ds => ds.day_type_id == (int)dayOfWeek).id;
            }

            schedule.HolidaySchedule.Id = efSchedule.daily_schedule.First(ds => ds.day_type_id == (int)DayType.Holiday).id;
        }

        /// <summary>
        /// Performs the same conversion as GetDayOfWeekScheduleFromEf, applied to the holiday row.
        /// </summary>
        private static IDailySchedule GetHolidayScheduleFromEf(daily_schedule holidaySchedule)
        {
            IDailySchedule dayOfWeekSchedule = new DailySchedule();
            if (holidaySchedule == null)
                return dayOfWeekSchedule;
            dayOfWeekSchedule.Id = holidaySchedule.id;
            foreach (var interval in holidaySchedule.schedule_interval)
            {
                var intervalNew = new ScheduleInterval(new TimeSpan(interval.start_time.TimeOfDay.Ticks),
                                                       new TimeSpan(interval.stop_time.TimeOfDay.Ticks))
                {
                    Id = interval.id
                };
                dayOfWeekSchedule.Add(intervalNew);
            }
            return dayOfWeekSchedule;
        }

        /// <summary>
        /// Keeps only the date part of each value, so any time of day passed in is dropped.
        /// </summary>
        private static ICollection<holiday_date> GetEfHolidaysDates(IEnumerable<DateTime> holidayDateCollection)
        {
            var efHolidayDates = new HashSet<holiday_date>();
            foreach (var date in holidayDateCollection)
            {
                var efHolidayDate = new holiday_date { date = date.Date };
                efHolidayDates.Add(efHolidayDate);
            }
            return efHolidayDates;
        }

        /// <summary>
        /// Puts the holiday row first, then one row for each weekday entry, each with its
        /// intervals; none of them has an id until saved.
        /// </summary>
        private static ICollection<daily_schedule> GetEfDailySchedules(IDailySchedule holidaySchedule, IEnumerable<KeyValuePair<DayOfWeek, IDailySchedule>> dailyScheduleCollection)
        {
            var result = new List<daily_schedule>();

            var efHolidaySchedule = new daily_schedule();
            // DayOfWeek.Saturday is 6, so the holiday row is written with day_type_id 7.
            efHolidaySchedule.day_type_id = (int)DayOfWeek.Saturday + 1;

            foreach (var interval in holidaySchedule.Intervals)
            {
                // new DateTime(Ticks) places the TimeSpan on the first day of year 1, so 08:30
                // becomes that day at 08:30; readers keep only TimeOfDay.
                efHolidaySchedule.schedule_interval.Add(new schedule_interval
                        {
                            start_time = new DateTime(interval.StartTime.Ticks),
                            stop_time = new DateTime(interval.StopTime.Ticks)
                        });
            }
            result.Add(efHolidaySchedule);

            foreach (var keyValuePair in dailyScheduleCollection)
            {
                var dayOfWeek = keyValuePair.Key;
                var dayOfWeekSchedule = keyValuePair.Value;

                var efDaySchedule = new daily_schedule();
                efDaySchedule.day_type_id = (int)dayOfWeek;

                foreach (var interval in dayOfWeekSchedule.Intervals)
                {
                    efDaySchedule.schedule_interval.Add(new schedule_interval
                    {
                        start_time = new DateTime(interval.StartTime.Ticks),
                        stop_time = new DateTime(interval.StopTime.Ticks)
                    });
                }
                result.Add(efDaySchedule);
            }

            return result;
        }

        /// <summary>
        /// An Id of 0 marks a schedule that was never saved, and then nothing is deleted. Otherwise
        /// its intervals, day rows and the schedule itself are staged for removal and deleted with
        /// one SaveChanges.
        /// </summary>
        public void Delete(ISchedule schedule)
        {
            using (var _jalteVikEntities = new JalteVikEntities())
            {
                if (schedule.Id != 0)
                {
                    // First throws InvalidOperationException when no row has this id.
                    var efSchedule = _jalteVikEntities.schedules.First(s => s.id == schedule.Id);
                    var efScheduleIntervals = efSchedule.daily_schedule.SelectMany(x => x.schedule_interval);
                    var dailySchedule = efSchedule.daily_schedule;
                    _jalteVikEntities.schedule_interval.RemoveRange(efScheduleIntervals);
                    _jalteVikEntities.daily_schedule.RemoveRange(dailySchedule);
                    _jalteVikEntities.schedules.Remove(efSchedule);
                    _jalteVikEntities.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public ISchedule GetById(long id)
        {
            throw new NotSupportedException();
        }
    }
}
