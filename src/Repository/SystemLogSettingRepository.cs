/*
 * Loads and saves the system-log setting through the generic settings repository under a fixed
 * type id. If no setting is stored, Load builds one that keeps logs for 30 days and flags it with
 * setCreated. Otherwise it calls resetCreated on the stored one.
 */
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class SystemLogSettingRepository : SettingsRepository<SystemLogSetting>, ISystemLogSettingRepository
    {
        /// <summary>
        /// Applied only when no stored setting exists; a stored KeepingDay is never overridden.
        /// </summary>
        const int KeepingDayDefaultValue = 30;

        protected override SettingsTypeId Id
        {
            get { return SettingsTypeId.SystemLogSettingsId; }
        }

        #region ISystemLogSettingRepository

        public ISystemLogSetting Load()
        {
            ISystemLogSetting setting = GetById((int)Id);
            if (setting == null)
            {
                setting = new SystemLogSetting { KeepingDay = SystemLogSettingRepository.KeepingDayDefaultValue };
                setting.setCreated();
            }
            else
            {
                setting.resetCreated();
            }
            setting.Id = (int)Id;
            return setting;
        }

        public void Save(ISystemLogSetting data)
        {
            // The as cast passes null to base.Save when data is not a SystemLogSetting.
            base.Save(data as SystemLogSetting);
        }

        #endregion
    }
}
