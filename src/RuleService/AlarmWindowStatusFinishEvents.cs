/*
 * Alarm window modes for finished events; values start at 1, so a default zero names no member.
 */
namespace JALTEVIK.BusinessLogic.RuleService
{
    public enum AlarmWindowStatusFinishEvents
    {
        ShowAlways = 1,
        Minimized = 2,
        Closed = 3
    }
}
