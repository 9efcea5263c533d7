/*
 * Stop is zero, so an unset PerformedActions value reads as Stop.
 */
namespace JALTEVIK.BusinessLogic.RuleService
{
    public enum PerformedActions
    {
        Stop = 0,
        Start = 1
    }
}
