using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// A vendor's settings manager bound to one device and one holder: it loads the vendor's
    /// structures into the holder and sends them back with the settings applied. No converter
    /// handles channel settings, so channels load and send nothing.
    /// </summary>
    public abstract class VendorDeviceSettingsManager : IDeviceSettingsManager
    {
        protected readonly IDevice Device;
        protected readonly Guid DeviceGuid;
        protected readonly DeviceSettingsHolder Holder;

        protected VendorDeviceSettingsManager(IDevice device, Guid deviceGuid, DeviceSettingsHolder holder)
        {
            Device = device;
            DeviceGuid = deviceGuid;
            Holder = holder;
        }

        /// <summary>
        /// The vendor's structures give the network and the connection records; nothing gives the
        /// other groups.
        /// </summary>
        public void Load(HashSet<DeviceSettingsType> types)
        {
            if (types.Contains(DeviceSettingsType.Network) || types.Contains(DeviceSettingsType.Connections))
            {
                LoadStructures();
            }
        }

        public abstract void SendForDevice(MarshalDeviceSettingCollection settings);

        public void Load(Guid channelGuid, HashSet<ChannelSettingsType> types)
        {
        }

        public void SendForChannel(Guid channelGuid, MarshalDeviceSettingCollection settings)
        {
        }

        /// <summary>
        /// Reads each of the vendor's structures from the device into the holder.
        /// </summary>
        protected abstract void LoadStructures();

        /// <summary>
        /// Sends the structure of type T held for the device, with the settings applied by update,
        /// and holds it as sent, so a later save starts from it. Nothing is sent when the holder
        /// has no such structure.
        /// </summary>
        protected void Send<T>(Func<T, T> update, Action<IDevice, T> send)
        {
            var structure = Holder.GetStructure(DeviceGuid, typeof(T));
            if (structure != null)
            {
                var updated = update((T)structure);
                send(Device, updated);
                Holder.AddStructure(DeviceGuid, updated);
            }
        }
    }
}
