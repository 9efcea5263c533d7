using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// Stores which schedule each channel records by (table channel_schedule_correspondence). The
    /// schedules themselves are stored by the schedule repository.
    /// </summary>
    public class ScheduleSettingsRepository : IScheduleSettingsRepository
    {
        private readonly IRepositoryManager _repositoryManager;

        /// <summary>
        /// Keeps the manager only; it is built while the manager is still being constructed.
        /// </summary>
        public ScheduleSettingsRepository(IRepositoryManager repositoryManager)
        {
            _repositoryManager = repositoryManager;
        }

        /// <summary>
        /// One schedule settings object holding every schedule and the stored channel assignments.
        /// </summary>
        public IQueryable<IScheduleSettings> Entities
        {
            get
            {
                var scheduleSettings = new ScheduleSettings(_repositoryManager);
                foreach (var schedule in _repositoryManager.ScheduleRepository.Entities)
                {
                    scheduleSettings.AddSchedule(schedule);
                }

                using (var db = new JalteVikEntities())
                {
                    foreach (var correspondence in db.channel_schedule_correspondence.ToList())
                    {
                        scheduleSettings.AddOrUpdate(correspondence.channel_id, scheduleSettings.GetScheduleById(correspondence.schedule_id));
                    }
                }

                return new List<IScheduleSettings> { scheduleSettings }.AsQueryable();
            }
        }

        /// <summary>
        /// Stores the channel assignments of new settings.
        /// </summary>
        public void Create(IScheduleSettings entity)
        {
            Update(entity);
        }

        /// <summary>
        /// Replaces the stored channel assignments with those of the settings.
        /// </summary>
        public void Update(IScheduleSettings entity)
        {
            using (var db = new JalteVikEntities())
            {
                var stored = db.channel_schedule_correspondence.ToDictionary(c => c.channel_id);
                foreach (var item in entity.Items)
                {
                    channel_schedule_correspondence correspondence;
                    if (stored.TryGetValue(item.Key, out correspondence))
                    {
                        correspondence.schedule_id = item.Value.Id;
                        stored.Remove(item.Key);
                    }
                    else
                    {
                        db.channel_schedule_correspondence.Add(new channel_schedule_correspondence { channel_id = item.Key, schedule_id = item.Value.Id });
                    }
                }

                // Channels no longer in the settings lose their stored assignment.
                db.channel_schedule_correspondence.RemoveRange(stored.Values);
                db.SaveChanges();
            }
        }

        public void Delete(IScheduleSettings entity)
        {
            throw new NotSupportedException();
        }

        public IScheduleSettings GetById(long id)
        {
            throw new NotSupportedException();
        }

        public void DeleteScheduleById(long id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes the stored schedule assignment of the channel.
        /// </summary>
        public void DeleteChannelById(long id)
        {
            using (var db = new JalteVikEntities())
            {
                var correspondence = db.channel_schedule_correspondence.Find(id);
                if (correspondence != null)
                {
                    db.channel_schedule_correspondence.Remove(correspondence);
                    db.SaveChanges();
                }
            }
        }
    }
}
