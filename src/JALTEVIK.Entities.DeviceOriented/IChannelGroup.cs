using JALTEVIK.BusinessLogic;

namespace JALTEVIK.Entities.DeviceOriented
{
    /// <summary>
    /// A named group of channels in the channel tree.
    /// </summary>
    public interface IChannelGroup : IChannelTreeItem
    {
    }
}
