/*
 * Loads and saves the single alarm-window settings record through the generic settings repository,
 * keyed by a fixed settings type id. When nothing is stored, Load returns a new default object
 * flagged with setCreated; when a record is found, it calls resetCreated on it instead.
 */
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class AlarmWindowSettingsRepository : SettingsRepository<AlarmWindowSettings>,IAlarmWindowSettingsRepository
    {
        protected override SettingsTypeId Id
        {
            get { return SettingsTypeId.AlarmWindowSettingsId; }
        }

        #region IAlarmWindowSettingsRepository

        public IAlarmWindowSettings Load()
        {
            IAlarmWindowSettings settings = GetById((int)Id);
            if (settings == null)
            {
                settings = new AlarmWindowSettings();
                settings.setCreated();
            }
            else
            {
                settings.resetCreated();
            }
            // The fixed type id is set on both paths, so new and loaded objects carry the same
            // key.
            settings.Id = (int)Id;
            return settings;
        }

        public void Save(IAlarmWindowSettings data)
        {
            // The as cast gives null for any other IAlarmWindowSettings implementation, and
            // base.Save then receives that null.
            base.Save(data as AlarmWindowSettings);
        }

        #endregion
    }
}
