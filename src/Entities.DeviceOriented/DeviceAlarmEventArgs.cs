/*
 * Alarm raised by a whole device. The device is kept private, and only its name is exposed, as
 * Source.
 */
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// An alarm of a device as a whole.
    /// </summary>
    public class DeviceAlarmEventArgs : AlarmEventArgs
    {
        private readonly IDevice _device;

        /// <summary>
        /// Not auto-stop, and timed when constructed.
        /// </summary>
        public DeviceAlarmEventArgs(IDevice device, bool isActive)
            : base(false, isActive)
        {
            _device = device;
        }

        public override AlarmEventType AlarmEventType
        {
            get { return AlarmEventType.DeviceAlarm; }
        }

        public override string Source
        {
            get { return _device.Name; }
        }
    }
}
