using System;
using System.Collections.Generic;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// An IP camera or DVR. One instance stands for one physical device, since devices are
    /// compared by reference.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Key of the device row in the database.
        /// </summary>
        long Id { get; }

        /// <summary>
        /// Identifier of the device, used as a folder name in the archive.
        /// </summary>
        string DeviceId { get; }

        string Name { get; }

        string UserName { get; }

        string Password { get; }

        string IP { get; }

        int Port { get; }

        Vendor Vendor { get; }

        IEnumerable<IChannel> Channels { get; }

        /// <summary>
        /// Raised when the connection state changes; any status other than Ready means the device
        /// cannot be reached.
        /// </summary>
        event EventHandler<DeviceStatusChangedEventArgs> DeviceStatusChanged;
    }
}
