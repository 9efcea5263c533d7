/*
 * Records user logins and answers which user, or which admin user, logged in last. A static
 * AutoMapper configuration maps between the database row and the business record in both
 * directions. It is built once per type and shared by all instances. Each method opens its own
 * context. Add converts the record and inserts it. Remove deletes it by Id. The two queries join
 * history to users and pick the newest last_logged entry.
 */
using System;
using System.Linq;
using AutoMapper;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.Data;
using JALTEVIK.BusinessLogic.Security;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class UserHistoryRepository : IUserHistoryRepository
    {
        private static readonly MapperConfiguration Configuration;
        private static readonly IMapper Mapper;

        /// <summary>
        /// Each map names every field pair explicitly because the column names and property names
        /// differ.
        /// </summary>
        static UserHistoryRepository()
        {
            Configuration = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<user_history, UserHistoryRecord>()
                    .ForMember(uh => uh.Id, conf => conf.MapFrom(euh => euh.id))
                    .ForMember(uh => uh.UserId, conf => conf.MapFrom(euh => euh.user_id))
                    .ForMember(uh => uh.LastLoggedTime, conf => conf.MapFrom(euh => euh.last_logged));

                cfg.CreateMap<UserHistoryRecord, user_history>()
                    .ForMember(us => us.id, conf => conf.MapFrom(us => us.Id))
                    .ForMember(us => us.user_id, conf => conf.MapFrom(us => us.UserId))
                    .ForMember(us => us.last_logged, conf => conf.MapFrom(us => us.LastLoggedTime));
            });
            Mapper = Configuration.CreateMapper();
        }

        public void Add(IUserHistoryRecord userHistoryRecord)
        {
            using (var context = new JalteVikEntities())
            {
                // The cast throws InvalidCastException for any IUserHistoryRecord that is not a
                // UserHistoryRecord.
                user_history userHistoryItem = Mapper.Map<UserHistoryRecord, user_history>((UserHistoryRecord)userHistoryRecord);
                context.user_history.Add(userHistoryItem);
                context.SaveChanges();
            }
        }

        public void Update(IUserHistoryRecord userHistoryRecord)
        {
            throw new NotImplementedException();
        }

        public void Remove(IUserHistoryRecord userHistoryRecord)
        {
            using (var context = new JalteVikEntities())
            {
                // An Id with no stored row is skipped, and nothing is saved.
                var existingItem = context.user_history.Find(userHistoryRecord.Id);
                if (existingItem != null)
                {
                    context.user_history.Remove(existingItem);
                    context.SaveChanges();
                }
            }
        }

        public string GetLastUser()
        {
            using (var context = new JalteVikEntities())
            {
                // The inner join drops history rows whose user_id has no user. Ordering by
                // last_logged descending makes FirstOrDefault the newest entry, or null when there
                // is none.
                var item = (
                    from userHistoryItem in context.user_history
                    join userItem in context.users on userHistoryItem.user_id equals userItem.id
                    select new { userHistoryItem, userItem }
                    ).OrderByDescending(h => h.userHistoryItem.last_logged).Select(h => h.userHistoryItem).FirstOrDefault();
                // The user navigation is read before the context is disposed, and a missing user
                // yields null rather than an exception.
                return item == null ? null : (item.user == null ? null : item.user.username);
            }
        }

        public string GetLastAdminUser()
        {
            using (var context = new JalteVikEntities())
            {
                // Only the first role returned for each user is compared with
                // Resources.AdminRoleName, so a user with that role listed later does not count.
                var item = (
                    from userHistoryItem in context.user_history
                    join userItem in context.users on userHistoryItem.user_id equals userItem.id
                    select new { userHistoryItem, userItem }
                    ).Where(h => String.Equals(h.userHistoryItem.user.roles.FirstOrDefault().name, 
                                        Resources.AdminRoleName)).OrderByDescending(h => h.userHistoryItem.last_logged)
                                                .Select(h => h.userItem).FirstOrDefault();
                // Returns the joined user's name directly, or null when no admin login exists.
                return item == null ? null : item.username;
            }
        }
    }
}
