/*
 * Values start at 1, so a default zero matches no named status.
 */
namespace JALTEVIK.BusinessLogic.RuleService
{
    public enum RuleStatus
    {
        Disable = 1,
        Schedule = 2,
        Active = 3
    }
}
