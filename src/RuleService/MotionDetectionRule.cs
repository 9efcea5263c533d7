/*
 * Binds an alarm rule to a single channel for motion detection and stores that link as a
 * motion_detection_rule row keyed by the rule's Id. Both public constructors pass Id 0, and the
 * second also passes no schedule and a disabled status; the internal one takes an explicit id.
 * Adding the rule writes the channel link row, and deleting removes that row before the base
 * deletion runs.
 */
using System;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Data;


namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// Правило по детекции движения
    /// </summary>
    public sealed class MotionDetectionRule : RecordeableRule
    {
        private readonly IChannel _channel;

        public MotionDetectionRule(string name, ISchedule schedule, RuleStatus status, bool isRegisterEvent, IChannel channel, ReactionWithRecord reactionWithRecord)
            : this(name, schedule, status, isRegisterEvent, channel, 0, reactionWithRecord)
        {
        }

        public MotionDetectionRule(string name, bool isRegisterEvent, IChannel channel
            , ReactionWithRecord reactionWithRecord)
            : this(name, null, RuleStatus.Disable, isRegisterEvent, channel, 0, reactionWithRecord)
        {
        }

        internal MotionDetectionRule(string name, ISchedule schedule, RuleStatus status, bool isRegisterEvent, IChannel channel, long id, ReactionWithRecord reactionWithRecord)
            : base(name, schedule, status, isRegisterEvent, id, reactionWithRecord)
        {
            _channel = channel;
            Name = name;

            // A null or empty name is replaced by one built from the channel; if the channel is
            // also null, the given name stays.
            if (String.IsNullOrEmpty(name) && channel != null)
            {
                Name = ToName(channel);
            }
        }

        public IChannel Channel
        {
            get { return _channel; }
        }

        internal override void DeleteRuleFromDb(JalteVikEntities db)
        {
            // FirstOrDefault tolerates a missing row, and only the first matching row is removed.
            var motionDetectionRule = db.motion_detection_rule.FirstOrDefault(r => r.common_alarm_rule_id == Id);

            if (motionDetectionRule != null)
            {
                db.motion_detection_rule.Remove(motionDetectionRule);
            }

            base.DeleteRuleFromDb(db);
        }

        protected override void PerformAddToSpecificAlarmTable(JalteVikEntities db)
        {
            db.motion_detection_rule.Add(new motion_detection_rule
            {
                channel_id = Channel.Id,
                common_alarm_rule_id = Id
            });
        }

        /// <summary>
        /// For example, device "Cam1" with channel "Ch2" gives "Cam1 Ch2 : Детектор движения"; a
        /// null channel puts "не выбрано" in both places.
        /// </summary>
        public new static string ToName(IChannel channel)
        {
            return String.Format("{0} {1} : Детектор движения",
                channel != null ? channel.CoupledDevice.Name : "не выбрано",
                channel != null ? channel.Name : "не выбрано");
        }
    }
}
