using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.Converter.Sunell;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Sunell;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// Settings manager of a Sunell device: its host network parameters and its port parameters.
    /// </summary>
    public class SunellDeviceSettingsManager : DeviceSettingsManager
    {
        private readonly Guid _deviceGuid;

        public SunellDeviceSettingsManager(IDevice device, Guid deviceGuid) : base(device)
        {
            _deviceGuid = deviceGuid;
        }

        public override IDeviceSettingsManager CreateManager(DeviceSettingsHolder holder)
        {
            return new Manager(Device, _deviceGuid, holder);
        }

        private class Manager : IDeviceSettingsManager
        {
            private readonly IDevice _device;
            private readonly Guid _deviceGuid;
            private readonly DeviceSettingsHolder _holder;

            public Manager(IDevice device, Guid deviceGuid, DeviceSettingsHolder holder)
            {
                _device = device;
                _deviceGuid = deviceGuid;
                _holder = holder;
            }

            /// <summary>
            /// Both structures give the network and the connection records; nothing gives the
            /// other groups.
            /// </summary>
            public void Load(HashSet<DeviceSettingsType> types)
            {
                if (!types.Contains(DeviceSettingsType.Network) && !types.Contains(DeviceSettingsType.Connections))
                    return;

                _holder.AddStructure(_deviceGuid, SunellSdk.GetHostNetworkParam(_device));
                _holder.AddStructure(_deviceGuid, SunellSdk.GetDevicePortParam(_device));
            }

            /// <summary>
            /// Sends each structure held for the device with the settings applied.
            /// </summary>
            public void SendForDevice(MarshalDeviceSettingCollection settings)
            {
                var networkParam = _holder.GetStructure(_deviceGuid, typeof(HostNetworkParam));
                if (networkParam != null)
                    SunellSdk.SetHostNetworkParam(_device, settings.Update((HostNetworkParam)networkParam));

                var portParam = _holder.GetStructure(_deviceGuid, typeof(DevicePortParam));
                if (portParam != null)
                    SunellSdk.SetDevicePortParam(_device, settings.Update((DevicePortParam)portParam));
            }

            /// <summary>
            /// No converter handles channel settings, so nothing is loaded.
            /// </summary>
            public void Load(Guid channelGuid, HashSet<ChannelSettingsType> types)
            {
            }

            /// <summary>
            /// No converter handles channel settings, so nothing is sent.
            /// </summary>
            public void SendForChannel(Guid channelGuid, MarshalDeviceSettingCollection settings)
            {
            }
        }
    }
}
