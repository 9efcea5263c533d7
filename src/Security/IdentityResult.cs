namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// Result of an account operation.
    /// </summary>
    public class IdentityResult
    {
    }
}
