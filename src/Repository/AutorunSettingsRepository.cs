/*
 * Reads and writes one autorun and autologin preference row, always the one with key 1, converting
 * the entity's short flags to the record's booleans. A static AutoMapper configuration handles
 * reads, while Update copies fields by hand. Each call opens and disposes its own context.
 */
using System;
using System.Linq;
using AutoMapper;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository {
    public class AutorunSettingsRepository : IAutorunSettingsRepository {
        #region Mapper StaticConstructor
        private static readonly MapperConfiguration Configuration;
        private static readonly IMapper Mapper;

        /// <summary>
        /// Runs once before the type is first used, so Mapper is ready for GetAutorunSettings.
        /// Convert.ToBoolean turns any nonzero flag into true, so a stored 1 gives true and 0 gives
        /// false.
        /// </summary>
        static AutorunSettingsRepository()
        {
            Configuration = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<autorun_preferences, AutorunRecord>()
                      .ForMember(ar => ar.Id, conf => conf.MapFrom(ear => ear.id))
                      .ForMember(ar => ar.IsAutorunChecked, conf => conf.MapFrom(ear => Convert.ToBoolean(ear.is_autorun_checked)))
                      .ForMember(ar => ar.IsAutoLoginChecked, conf => conf.MapFrom(ear => Convert.ToBoolean(ear.is_autologin_checked)))
                      .ForMember(ar => ar.User, conf => conf.MapFrom(ear => ear.user));
            
                // Maps in the other direction: true is written as 1 and false as 0.
                cfg.CreateMap<AutorunRecord, autorun_preferences>()
                    .ForMember(ear => ear.id, conf => conf.MapFrom(ar => ar.Id))
                    .ForMember(ear => ear.is_autorun_checked, conf => conf.MapFrom(ar => Convert.ToInt16(ar.IsAutorunChecked)))
                    .ForMember(ear => ear.is_autologin_checked, conf => conf.MapFrom(ar => Convert.ToInt16(ar.IsAutoLoginChecked)))
                    .ForMember(ear => ear.user, conf => conf.MapFrom(ar => ar.User));
            });
            Mapper = Configuration.CreateMapper();
        }
        #endregion

        #region IAutorunSettingsRepository
        public void Add(IAutorunRecord autorunRecord)
        {
                throw new NotImplementedException();
        }

        public void Update(IAutorunRecord autorunRecord)
        {
            using (var context = new JalteVikEntities())
            {
                // Updates only the row with key 1, the same row GetAutorunSettings reads, whatever
                // autorunRecord.Id holds.
                autorun_preferences autorunPrefEntity = context.autorun_preferences.Find(1);
                // Looks up the user by id in this context instead of assigning autorunRecord.User
                // directly.
                user user = context.users.FirstOrDefault(x => x.id == autorunRecord.User.id);
                autorunPrefEntity.is_autorun_checked = Convert.ToInt16(autorunRecord.IsAutorunChecked);
                autorunPrefEntity.is_autologin_checked = Convert.ToInt16(autorunRecord.IsAutoLoginChecked);
                autorunPrefEntity.user = user;
                // Saves both flags and the user link in one call, before the context is disposed.
                context.SaveChanges();
            }
        }

        public void Remove(IAutorunRecord autorunRecord) 
        {
            throw new NotImplementedException();
        }

        public IAutorunRecord GetAutorunSettings()
        {
            using (var context = new JalteVikEntities())
            {
                var autorunPrefEntity = context.autorun_preferences.Find(1);
                // Maps while the context is still open. If row 1 is missing, this returns null.
                return autorunPrefEntity == null ? null : Mapper.Map<autorun_preferences, AutorunRecord>(autorunPrefEntity);
            }
        }
        #endregion
    }
}
