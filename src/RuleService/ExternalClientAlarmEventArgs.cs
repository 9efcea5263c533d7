/*
 * Adds rule and external identifiers and client text to an alarm; ReactionWithRecord detects this
 * type and copies ExternalGuid into the archive event it starts.
 */
using System;

using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.RuleService
{
    public class ExternalClientAlarmEventArgs : AlarmEventArgs
    {
        public readonly Guid AlarmRuleGuid;
        public readonly Guid ExternalGuid;

        public readonly string Client;

        /// <summary>
        /// The first base flag is always true here; isActive and the optional dateTime pass through
        /// unchanged.
        /// </summary>
        public ExternalClientAlarmEventArgs(Guid alarmRuleGuid, Guid externalGuid, string client
            , bool isActive, DateTime? dateTime = null)
            : base(true, isActive, dateTime)
        {
            AlarmRuleGuid = alarmRuleGuid;
            ExternalGuid = externalGuid;
            Client = client;
        }

        public override AlarmEventType AlarmEventType
        {
            get
            {
                return AlarmEventType.ExternalAlarm;
            }
        }

        public override string Source
        {
            get { return "Страж"; }
        }
    }
}
