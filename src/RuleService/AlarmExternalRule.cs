/*
 * Stores alarm rules that are raised from outside and identified by a Guid and a user Guid. The
 * base classes keep the common rule row, its schedule and status, and the record reactions. This
 * type adds one alarm_external row that links both Guids to the common rule id.
 */
using System;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.RuleService
{
    public sealed class AlarmExternalRule : RecordeableRule
    {

        public Guid Guid { get; set; }
        public Guid UserGuid { get; set; }


        public AlarmExternalRule(string name, ISchedule schedule, RuleStatus status, bool isRegisterEvent, Guid guid, Guid userGuid, ReactionWithRecord reactionWithRecord, long id = 0)
            : base(name, schedule, status, isRegisterEvent, id, reactionWithRecord)
        {
            Guid = guid;
            UserGuid = userGuid;
            Name = name;
            if (string.IsNullOrWhiteSpace(name))
                Name = ToName(name);
        }

        public AlarmExternalRule(string name, bool isRegisterEvent, Guid guid, Guid userGuid, ReactionWithRecord reactionWithRecord, long id = 0) : this(name, null, RuleStatus.Disable, isRegisterEvent, guid, userGuid, reactionWithRecord, id)
        {
        }

        /// <summary>
        /// The alarm_external row is removed before delegating, and the base classes then drop the
        /// record reactions and the common rule row. When no alarm_external row matches Id, the
        /// base deletion is skipped as well.
        /// </summary>
        internal override void DeleteRuleFromDb(JalteVikEntities db)
        {

            var knownRule = db.alarm_external.FirstOrDefault(rule => rule.common_alarm_rule_id == Id);

            if (knownRule != null)
            {
                db.alarm_external.Remove(knownRule);

                base.DeleteRuleFromDb(db);
            }
        }

        /// <summary>
        /// Rule.Save calls this right after SaveChanges on the new common rule, so Id already holds
        /// the generated key that links this row.
        /// </summary>
        protected override void PerformAddToSpecificAlarmTable(JalteVikEntities db)
        {
            db.alarm_external.Add(new alarm_external
                                      {
                                          common_alarm_rule_id = Id,
                                          user_id = UserGuid.ToString(),
                                          guid = Guid.ToString()
                                      });
        }

        /// <summary>
        /// For example, a client name of Cam1 gives "Cam1 : Внешнее".
        /// </summary>
        public static string ToName(string clientName)
        {
            return string.Format("{0} : Внешнее", clientName);
        }

    }
}
