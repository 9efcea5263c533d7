/*
 * Alarm raised by a channel. It passes false for isAutoStop and no time, so the base stamps the
 * current time at construction.
 */
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// An alarm of a channel, such as video motion.
    /// </summary>
    public class ChannelAlarmEventArgs : AlarmEventArgs
    {
        public ChannelAlarmEventArgs(IChannel channel, ChannelAlarmTypes channelAlarmType, bool isActive)
            : base(false, isActive)
        {
            Channel = channel;
            ChannelAlarmType = channelAlarmType;
        }

        public IChannel Channel { get; private set; }

        public ChannelAlarmTypes ChannelAlarmType { get; private set; }

        public override AlarmEventType AlarmEventType
        {
            get { return AlarmEventType.ChannelAlarm; }
        }

        public override string Source
        {
            // Reads the channel name on each call; a null channel throws here.
            get { return Channel.Name; }
        }
    }
}
