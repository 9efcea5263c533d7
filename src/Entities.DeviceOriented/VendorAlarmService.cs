using System;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// Alarm events of the devices of one vendor. The devices raise them; the rule service
    /// subscribes to the singleton of each vendor.
    /// </summary>
    public abstract class VendorAlarmService
    {
        public event EventHandler<ChannelAlarmEventArgs> ChannelAlarm;

        public event EventHandler<DeviceAlarmEventArgs> DeviceAlarm;

        public event EventHandler<DeviceAlarmInputEventArgs> DeviceAlarmInput;

        public void RaiseChannelAlarm(object sender, ChannelAlarmEventArgs e)
        {
            var handler = ChannelAlarm;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void RaiseDeviceAlarm(object sender, DeviceAlarmEventArgs e)
        {
            var handler = DeviceAlarm;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void RaiseDeviceAlarmInput(object sender, DeviceAlarmInputEventArgs e)
        {
            var handler = DeviceAlarmInput;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
