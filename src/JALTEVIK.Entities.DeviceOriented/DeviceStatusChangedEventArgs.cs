/*
 * Event data carrying the device status a DeviceStatusChanged event reports; the value is set at
 * construction and read-only afterwards.
 */
using System;

namespace JALTEVIK.Entities.DeviceOriented
{
    public class DeviceStatusChangedEventArgs : EventArgs
    {
        public DeviceStatusChangedEventArgs(DeviceStatuses deviceStatus)
        {
            DeviceStatus = deviceStatus;
        }

        /// <summary>
        /// The new status.
        /// </summary>
        public DeviceStatuses DeviceStatus { get; private set; }
    }
}
