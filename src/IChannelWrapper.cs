using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Represents wrapper that allows to unite instances of LocalDevice.LocalChannel and RemoteDevice.RemoteChannel classes.
    /// </summary>
    public interface IChannelWrapper: IChannelTreeItem
    {
        /// <summary>
        /// Gets wrapped object.
        /// </summary>
        IChannel Channel { get; }
    }
}
