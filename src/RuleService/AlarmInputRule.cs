/*
 * Alarm rule bound to one numbered alarm input of a device. The base classes handle the common
 * rule row and the record reactions. This type keeps the device and the input number and writes
 * them to alarm_input_rule when Rule.Save first adds the rule.
 */
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Data;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.RuleService
{
    public sealed class AlarmInputRule : RecordeableRule
    {
        /// <summary>
        /// This public entry creates a rule that is disabled, has no schedule and has id 0.
        /// </summary>
        public AlarmInputRule(string name, bool isRegisterEvent, IDevice device, int alarmInputNumber, ReactionWithRecord reactionWithRecord) : this(name, null, RuleStatus.Disable, isRegisterEvent, device, alarmInputNumber, 0, reactionWithRecord)
        {
        }

        internal AlarmInputRule(string name, ISchedule schedule, RuleStatus status, bool isRegisterEvent, IDevice device, int alarmInputNumber, long id, ReactionWithRecord reactionWithRecord) : base(name, schedule, status, isRegisterEvent, id, reactionWithRecord)
        {
            _device = device;
            AlarmInputNumber = alarmInputNumber;
            Name = name;
            // A default name is built only when name is null or empty and a device is given.
            // Otherwise the passed name is kept, even if it is empty.
            if (string.IsNullOrEmpty(name) && device != null)
                Name = ToName(device, alarmInputNumber);
        }

        public int AlarmInputNumber { get; set; }

        private readonly IDevice _device;
        public IDevice Device { get { return _device; } }


        internal override void DeleteRuleFromDb(JalteVikEntities db)
        {
            // A row is matched only for a positive Id, so a rule that was never stored finds
            // nothing here. The base deletion runs either way.
            var knownRule = db.alarm_input_rule.FirstOrDefault(rule => Id > 0 && rule.common_alarm_rule_id == Id);

            if (knownRule != null)
            {
                db.alarm_input_rule.Remove(knownRule);
            }

            base.DeleteRuleFromDb(db);
        }

        protected override void PerformAddToSpecificAlarmTable(JalteVikEntities db)
        {
            db.alarm_input_rule.Add(new alarm_input_rule
                                        {
                                            device_id = Device.Id,
                                            alarm_input_no = AlarmInputNumber,
                                            common_alarm_rule_id = Id
                                        });
        }

        /// <summary>
        /// A null device or a negative number shows as "не выбрано". For example, device Gate with
        /// number 2 gives "Gate: Тревожный вход 2".
        /// </summary>
        public static string ToName(IDevice device, int number)
        {
            return string.Format("{0}: Тревожный вход {1}", device != null ? device.Name : "не выбрано", number > -1 ? number.ToString() : "не выбрано");
        }
    }
}
