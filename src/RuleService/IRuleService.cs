using System.Collections.Generic;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// Holds rules of each type; SaveRule changes only the loaded collection.
    /// </summary>
    public interface IRuleService
    {
        /// <summary>
        /// Loads the rules.
        /// </summary>
        void Load();

        /// <summary>
        /// Сохранение правила в коллекции правил и не сохранением в бд.
        /// </summary>
        /// <param name="rule"></param>
        void SaveRule(Rule rule);

        /// <summary>
        /// Deletes the given rule.
        /// </summary>
        void Delete(Rule rule);

        /// <summary>
        /// Rules of each type, in separate lists.
        /// </summary>
        List<AlarmInputRule> AlarmInputRules { get; }

        List<MotionDetectionRule> MotionDetectionRules { get; }
        
        List<AlarmExternalRule> AlarmExternalRules { get; }

        /// <summary>
        /// Whether any rule uses the schedule, so the schedule can be removed.
        /// </summary>
        bool IsScheduleUsedInRules(long scheduleId);

        /// <summary>
        /// Finds a rule by its type and id.
        /// </summary>
        RecordeableRule GetRule(RuleType ruleType, long idRule);

        /// <summary>
        /// Rule reactions that include recording.
        /// </summary>
        List<rule_reaction_with_record> RuleReactions { get; }
    }
}
