using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Data;
using Entities;
using Entities.DeviceOriented;
using API;
using CommonServiceLocator;
using NLog;

namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// Base for all alarm rules. A rule holds its status, schedule and logging flag, decides on
    /// each alarm whether to react, and mirrors itself into common_alarm_rule plus a type-specific
    /// table.
    /// </summary>
    public abstract class Rule
    {
        /// <summary>
        /// Filled only by base Rule class 
        /// </summary>
        protected Rule(string name, ISchedule schedule, RuleStatus status, bool isRegisterEvent)
            : this(name, schedule, status, isRegisterEvent, 0)
        {
            // This constructor marks a rule that is not yet in the database, so the first Save
            // inserts it. It overrides the true set by the chained constructor.
            WasSavedToDb = false;
        }

        protected Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IAlarmWindowMessageService _alarmWindowMessageService;

        protected Rule(string name, ISchedule schedule, RuleStatus status, bool isRegisterEvent, long id)
        {
            Schedule = schedule;
            Status = status;
            IsRegisterEvent = isRegisterEvent;
            Id = id;
            Name = name;
            _alarmWindowMessageService = ServiceLocator.Current.GetInstance<IAlarmWindowMessageService>();
            // A rule built with an id is taken to be loaded from the database, so Save updates it
            // instead of inserting.
            WasSavedToDb = true;
        }

        public ISchedule Schedule { get; set; }

        public RuleStatus Status { get; set; }

        public bool IsRegisterEvent { get; set; }

        public long Id { get; protected set; }

        internal bool WasSavedToDb { get; private set; }

        public string Name { get; set; }

        /// <summary>
        /// Action that must be performed after rule remove
        /// So cleanup can be done
        /// </summary>
        public event EventHandler RemovalCompleted;

        /// <summary>
        /// Action, that NEEDS to be fired after removing
        /// To clean unwanted attaches
        /// </summary>
        protected virtual void OnRemovalCompleted()
        {
            var handler = RemovalCompleted;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Saves new or updates existing rule in db
        /// </summary>
        /// <param name="db">Database context</param>
        /// <param name="additionIsPerformed">Is rule was created</param>
        /// <param name="changeIsPerformed">Is rule was updated</param>
        internal void Save(JalteVikEntities db, out bool additionIsPerformed, out bool changeIsPerformed)
        {
            additionIsPerformed = false;
            changeIsPerformed = false;

            // A rule that is flagged as saved but whose row is gone falls through to the insert
            // branch and gets a new Id.
            if (WasSavedToDb && db.common_alarm_rule.Any(rule => rule.id == Id))
            {
                var currentRule = db.common_alarm_rule.First(rule => rule.id == Id);

                if (currentRule == null)
                {
                    return;
                }

                long currentStatus = currentRule.common_alarm_rule_status_id;
                // changeIsPerformed is true only for Disable to Active, Schedule kept as Schedule,
                // or Disable to Schedule with a different schedule id. All other status
                // transitions report no change.
                if ((currentStatus == (long)RuleStatus.Disable && Status == RuleStatus.Active)
                    ||
                    (currentStatus == (long)RuleStatus.Schedule && Status == RuleStatus.Schedule))
                {
                    changeIsPerformed = true;
                }

                if (!changeIsPerformed)
                {
                    // A null Schedule counts as schedule id 0, as UpdateCommonReactionSettings
                    // stores it.
                    changeIsPerformed = currentStatus == (long) RuleStatus.Disable && Status == RuleStatus.Schedule &&
                                        !((Schedule == null ? 0 : Schedule.Id) == currentRule.schedule_id);
                }


                UpdateCommonReactionSettings(currentRule);
                PerformSpecificRuleUpdateActions(db, currentRule);
            }
            else
            {
                var newRule = new common_alarm_rule();
                UpdateCommonReactionSettings(newRule);
                newRule = db.common_alarm_rule.Add(newRule).Entity;
                // SaveChanges must run before Id is read so the generated key is known. The
                // specific table rows and channel reactions below store that Id as their foreign
                // key.
                db.SaveChanges();
                Id = newRule.id;
                PerformAddToSpecificAlarmTable(db);
                PerformSpecificRuleUpdateActions(db, newRule);
                WasSavedToDb = true;
                additionIsPerformed = true;
            }

            // Saving a disabled rule stops any running recording reactions. For recordable rules
            // this also raises RemovalCompleted.
            if (Status == RuleStatus.Disable)
            {
                AbortReactions();
            }
        }

        /// <summary>
        /// Actions that must be done in order to clear database from obsolete rule
        /// </summary>
        /// <param name="db"></param>
        internal virtual void DeleteRuleFromDb(JalteVikEntities db)
        {
            var knownRule = db.common_alarm_rule.FirstOrDefault(rule => rule.id == Id);

            if (knownRule != null)
            {
                db.common_alarm_rule.Remove(knownRule);
            }
        }

        /// <summary>
        /// Updates fields in db that is common for ALL alarms
        /// </summary>
        /// <param name="currentRule"></param>
        private void UpdateCommonReactionSettings(common_alarm_rule currentRule)
        {
            // schedule_id is stored only for scheduled rules. 0 means no schedule, so a schedule
            // set on an active or disabled rule is not persisted.
            currentRule.schedule_id = Status == RuleStatus.Schedule && Schedule != null ? Schedule.Id : 0;
            currentRule.common_alarm_rule_status_id = (long) Status;
            currentRule.is_register_event = (IsRegisterEvent ? 1 : 0);
            currentRule.name = Name;
        }

        /// <summary>
        /// A holiday date takes precedence over the weekday plan. If there is no holiday schedule,
        /// or the date is not a holiday, the schedule for the alarm's day of week is used. Interval
        /// bounds are inclusive at both ends: an alarm at exactly 18:00 matches an interval from
        /// 09:00 to 18:00.
        /// </summary>
        private bool CheckSchedule(AlarmEventArgs alarmEventArgs)
        {
            var result = false;
            IDailySchedule dailySchedule = null;
            if (Schedule == null)
            {
                return false;
            }

            if (Schedule.HolidayDateCollection != null)
            {
                if (Schedule.HolidayDateCollection.Any(time => time.Date == alarmEventArgs.DateTime.Date))
                {
                    dailySchedule = Schedule.HolidaySchedule;
                }
            }

            if (dailySchedule == null && Schedule.DailyScheduleCollection != null)
            {
                try
                {
                    // First throws when no entry exists for that weekday. The catch turns that
                    // into "not in schedule".
                    dailySchedule =
                        Schedule.DailyScheduleCollection.First(pair => pair.Key == alarmEventArgs.DateTime.DayOfWeek)
                                .Value;
                }
                catch (InvalidOperationException)
                {
                }
            }

            if (dailySchedule != null)
            {
                var intervalsList = dailySchedule.Intervals;
                if (intervalsList.Any(interval =>
                                      interval.StartTime <= alarmEventArgs.DateTime.TimeOfDay &&
                                      alarmEventArgs.DateTime.TimeOfDay <=
                                      interval.StopTime))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Set after a reaction fired while the alarm was inside the schedule. It makes the next
        /// inactive alarm end the reactions even if the schedule window has passed.
        /// </summary>
        private bool _previousScheduleCheckResult = false;

        /// <summary>
        /// Disabled rules never react. After an in-schedule trigger, further active alarms are
        /// ignored until an inactive alarm arrives. That inactive alarm always runs the reactions,
        /// and logs when IsRegisterEvent is set. It shows the window only when the rule is still
        /// scheduled and inside an interval.
        /// </summary>
        public void CheckAndPerformReactions(AlarmEventArgs alarmEventArgs, RecordEventType recordEventType, Action systemLogAction = null)
        {
            if (Status == RuleStatus.Disable)
            {
                return;
            }

            if (_previousScheduleCheckResult)
            {
                if (alarmEventArgs.IsActive)
                {
                    return;
                }

                _previousScheduleCheckResult = false;
                var isContinue = CheckSchedule(alarmEventArgs);
                if (IsShowWindow() && Status == RuleStatus.Schedule)
                {
                    if (isContinue)
                    {
                        _alarmWindowMessageService.RaiseEvent(alarmEventArgs);
                    }
                }

                PerformReactions(alarmEventArgs, recordEventType);
                SystemLogActionExecution(systemLogAction);
                return;
            }

            var isInInterval = CheckSchedule(alarmEventArgs);

            // Active rules react regardless of schedule. isInInterval is still computed, so an
            // Active rule sets the latch only when a schedule also matches. Only an active alarm
            // sets the latch; an alarm end leaves it clear for the next alarm.
            if (Status == RuleStatus.Active ||
                (Status == RuleStatus.Schedule && isInInterval))
            {

                if (IsShowWindow())
                {
                    _alarmWindowMessageService.RaiseEvent(alarmEventArgs);
                }

                PerformReactions(alarmEventArgs, recordEventType);
                _previousScheduleCheckResult = isInInterval && alarmEventArgs.IsActive;
                SystemLogActionExecution(systemLogAction);
            }
        }

        private void SystemLogActionExecution(Action systemLogAction)
        {
            if (IsRegisterEvent && systemLogAction != null)
                systemLogAction();
        }

        /// <summary>
        /// Only the three listed rule types supply channel settings. Any other subclass never shows
        /// the alarm window.
        /// </summary>
        private bool IsShowWindow()
        {
            IEnumerable<ChannelRecordSettings> channelRecordSettings = new List<ChannelRecordSettings>();

            if (this is MotionDetectionRule)
            {
                var motionDetectionRule = (MotionDetectionRule) this;
                channelRecordSettings = motionDetectionRule.ReactionWithRecord.ChannelRecordSettings;
            }
            else if (this is AlarmInputRule)
            {
                var alarmInputRule = (AlarmInputRule)this;
                channelRecordSettings = alarmInputRule.ReactionWithRecord.ChannelRecordSettings;
            }
            else if (this is AlarmExternalRule)
            {
                var alarmExternalRule = (AlarmExternalRule)this;
                channelRecordSettings = alarmExternalRule.ReactionWithRecord.ChannelRecordSettings;
            }

            return channelRecordSettings.Any(r => r.IsShowWindow);
        }

        /// <summary>
        /// Perform all reactions by command (except reaction with schedule - it is processed on a upper level)
        /// </summary>
        /// <param name="alarmEventArgs"></param>
        /// <param name="recordEventType"></param>
        protected void PerformReactions(AlarmEventArgs alarmEventArgs, RecordEventType recordEventType)
        {
            PerformRecordReactions(alarmEventArgs, recordEventType);
            OnAlarmEvent(alarmEventArgs);
        }

        //fill on upper object reaction factory
        public event EventHandler<AlarmEventArgs> AlarmEvent;

        /// <summary>
        /// Performs any modifications in db, specific for current alarm type. Typically related changes in conn. tables
        /// </summary>
        /// <param name="db"></param>
        /// <param name="currentRule"></param>
        protected abstract void PerformSpecificRuleUpdateActions(JalteVikEntities db, common_alarm_rule currentRule);

        protected abstract void PerformAddToSpecificAlarmTable(JalteVikEntities db);

        /// <summary>
        /// Performs all recording manipulations for current alarm (given in parameter), which are derived from current alarm instance
        /// </summary>
        /// <returns>Действие выполнено</returns>
        /// This method is defined only in reaction records manipulator rules instances
        protected abstract bool PerformRecordReactions(AlarmEventArgs alarmEventArgs, RecordEventType recordEventType);

        /// <summary>
        /// Performs all aborting actions according to record settings
        /// By command or by timeout
        /// </summary>
        /// 
        /// This function is defined only in reaction records manipulator rules instances
        public abstract void AbortReactions();

        //fill on upper object reaction factory
        protected virtual void OnAlarmEvent(AlarmEventArgs e)
        {
            var handler = AlarmEvent;
            if (handler != null) handler(this, e);
        }
    }
}
