/*
 * Base for alarm rules whose reactions include channel recording. It keeps a ReactionWithRecord
 * and mirrors its ChannelRecordSettings into rule_reaction_with_record rows whenever Rule.Save
 * runs. It removes those rows on delete and forwards record reactions and aborts to
 * ReactionWithRecord.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Data;
using Entities.DeviceOriented;
using API;

namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// Rules that has reactions with recording
    /// So, they can perform start/stop record action
    /// </summary>
    public abstract class RecordeableRule : Rule
    {
        private readonly ReactionWithRecord _reactionWithRecord;

        protected RecordeableRule(string name, ISchedule schedule, RuleStatus status, bool isRegisterEvent, ReactionWithRecord reactionWithRecord) : base(name, schedule, status, isRegisterEvent)
        {
            _reactionWithRecord = reactionWithRecord;
        }

        protected RecordeableRule(string name, ISchedule schedule, RuleStatus status, bool isRegisterEvent, long id, ReactionWithRecord reactionWithRecord) : base(name, schedule, status, isRegisterEvent, id)
        {
            _reactionWithRecord = reactionWithRecord;
        }

        public ReactionWithRecord ReactionWithRecord { get { return _reactionWithRecord; } }

        /// <summary>
        /// Copies the channel, the duration and the two flags, storing each flag as 1 or 0. The row
        /// id and common_alarm_rule_id are left to the caller.
        /// </summary>
        private static void UpdateChannelReactionRecords(rule_reaction_with_record currentRecordReaction, ChannelRecordSettings channelRecordSettings)
        {
            currentRecordReaction.channel_id = channelRecordSettings.Channel.Id;
            currentRecordReaction.duration = channelRecordSettings.Duration;
            currentRecordReaction.is_recording = channelRecordSettings.IsRecording ? 1 : 0;
            currentRecordReaction.show_in_alarm_window = channelRecordSettings.IsShowWindow ? 1 : 0;
        }


        /// <summary>
        /// Deletes every reaction row of this rule before the base removes the common rule row.
        /// Subclasses call this after removing their own specific row.
        /// </summary>
        internal override void DeleteRuleFromDb(JalteVikEntities db)
        {
            db.rule_reaction_with_record.RemoveRange(db.rule_reaction_with_record.Where(@record => @record.common_alarm_rule_id == Id));
            base.DeleteRuleFromDb(db);
        }

        /// <summary>
        /// Performs channel record manipulation according to current settings
        /// </summary>
        /// <param name="db"></param>
        /// <param name="currentRule"></param>
        protected override void PerformSpecificRuleUpdateActions(JalteVikEntities db, common_alarm_rule currentRule)
        {
            //первоначально удаляем записи о каналах записей, которые были удалены в гриде на форме (удалены из rule.ReactionWithRecord.ChannelRecordSettings)
            var except =
                currentRule.rule_reaction_with_record.Except(
                    ReactionWithRecord.ChannelRecordSettings.Select(
                        settings =>
                        currentRule.rule_reaction_with_record.FirstOrDefault(@record => @record.id == settings.Id)));

            // except holds the stored rows whose id matches no current setting. A setting with no
            // matching row maps to null, which is not among the rows. For example, rows 1, 2 and 3
            // with settings of ids 2 and 0 remove rows 1 and 3.
            db.rule_reaction_with_record.RemoveRange(except);

            foreach (var channelRecordSettings in ReactionWithRecord.ChannelRecordSettings)
            {
                // A setting whose Id matches a stored row updates that row in place. Any other
                // setting becomes a new row.
                if (currentRule.rule_reaction_with_record.Any(@record => @record.id == channelRecordSettings.Id))
                {
                    var currentRecordReaction =
                        currentRule.rule_reaction_with_record.First(@record => @record.id == channelRecordSettings.Id);
                    UpdateChannelReactionRecords(currentRecordReaction, channelRecordSettings);
                }
                else
                {
                    var newChannelReactionRecord = new rule_reaction_with_record();

                    UpdateChannelReactionRecords(newChannelReactionRecord, channelRecordSettings);

                    newChannelReactionRecord.common_alarm_rule_id = Id;

                    var addedChannelReaction = db.rule_reaction_with_record.Add(newChannelReactionRecord).Entity;
                    // Saving here makes the database assign the new row id. That id is written
                    // back to the setting, so the next Save updates this row instead of adding
                    // another.
                    db.SaveChanges();

                    channelRecordSettings.Id = addedChannelReaction.id;
                }
            }
        }

        protected override bool PerformRecordReactions(AlarmEventArgs alarmEventArgs, RecordEventType recordEventType)
        {
            return ReactionWithRecord.PerformRecordReactions(alarmEventArgs, recordEventType);
        }

        /// <summary>
        /// Stops the record reactions, then raises RemovalCompleted so subscribers can detach.
        /// Rule.Save calls this after every save in which Status is Disable.
        /// </summary>
        public override void AbortReactions()
        {
            ReactionWithRecord.AbortRecordReactions();
            OnRemovalCompleted();
        }
    }
}
