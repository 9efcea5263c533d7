/*
 * Declares a contract that pairs a read-only channel with a settable StreamTypes value named
 * RecStream.
 */
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive
{
    public interface IChannelRecordSettings
    {
        IChannel Channel { get; }

        StreamTypes RecStream { get; set; }
    }
}
