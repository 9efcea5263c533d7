using System;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    ///     This class is used to wrap device which must be removed
    ///     Contains information about device which must be removed from the system
    /// </summary>
    public class DeviceRemovalEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor; it may be null, since the constructor does no check.
        /// </summary>
        private readonly IDevice _device;

        /// <summary>
        ///     Ctor.
        /// </summary>
        /// <param name="device">A device to be removed.</param>
        public DeviceRemovalEventArgs(IDevice device)
        {
            // The reference is stored as given, so handlers see the same device object as the
            // raiser.
            _device = device;
        }

        public IDevice Device
        {
            get { return _device; }
        }
    }
}
