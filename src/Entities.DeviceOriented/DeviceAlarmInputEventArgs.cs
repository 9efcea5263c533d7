/*
 * Signal on a numbered alarm input of a device. It keeps the device and input number for handlers
 * and gives the device name as Source.
 */
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// A signal on an alarm input of a device.
    /// </summary>
    public class DeviceAlarmInputEventArgs : AlarmEventArgs
    {
        /// <summary>
        /// Passes false for isAutoStop and no time, so the base uses DateTime.Now.
        /// </summary>
        public DeviceAlarmInputEventArgs(IDevice device, int alarmInputNumber, bool isActive)
            : base(false, isActive)
        {
            Device = device;
            AlarmInputNumber = alarmInputNumber;
        }

        public IDevice Device { get; private set; }

        public int AlarmInputNumber { get; private set; }

        public override AlarmEventType AlarmEventType
        {
            get { return AlarmEventType.DeviceAlarmInput; }
        }

        public override string Source
        {
            get { return Device.Name; }
        }
    }
}
