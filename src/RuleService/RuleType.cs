/*
 * AlarmInputRule is zero, so an unset RuleType reads as AlarmInputRule.
 */
namespace JALTEVIK.BusinessLogic.RuleService
{
    public enum RuleType
    {
        AlarmInputRule = 0,
        MotionDetectionRule = 1,
        AlarmExternalRule = 2
    }
}
