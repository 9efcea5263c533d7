namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// Role keyed by the GUID text the repository assigns.
    /// </summary>
    public interface IRole : IRole<string>
    {
    }

    /// <summary>
    /// The role the repository stores and returns.
    /// </summary>
    public class Role : IRole
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
