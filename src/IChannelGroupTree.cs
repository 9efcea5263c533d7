namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// The whole tree is reached through Root. Groups and channels below it share IChannelTreeItem.
    /// </summary>
    public interface IChannelGroupTree
    {
        /// <summary>
        /// Возвращает корневой объект коллекции.
        /// </summary>
        IChannelTreeItem Root { get; }
    }
}
