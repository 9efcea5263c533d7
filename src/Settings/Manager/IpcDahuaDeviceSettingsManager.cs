using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.Converter.Dahua;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Dahua;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// Settings manager of a Dahua IP camera: its network, DNS and RTSP configurations.
    /// </summary>
    public class IpcDahuaDeviceSettingsManager : DeviceSettingsManager
    {
        private readonly Guid _deviceGuid;

        public IpcDahuaDeviceSettingsManager(IDevice device, Guid deviceGuid) : base(device)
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
            /// The three structures give the network and the connection records; nothing gives the
            /// other groups.
            /// </summary>
            public void Load(HashSet<DeviceSettingsType> types)
            {
                if (!types.Contains(DeviceSettingsType.Network) && !types.Contains(DeviceSettingsType.Connections))
                    return;

                _holder.AddStructure(_deviceGuid, DahuaSdk.GetNetCfg(_device));
                _holder.AddStructure(_deviceGuid, DahuaSdk.GetDnsCfg(_device));
                _holder.AddStructure(_deviceGuid, DahuaSdk.GetRtspCfg(_device));
            }

            /// <summary>
            /// Sends each structure held for the device with the settings applied.
            /// </summary>
            public void SendForDevice(MarshalDeviceSettingCollection settings)
            {
                var netCfg = _holder.GetStructure(_deviceGuid, typeof(DhdevNetCfg));
                if (netCfg != null)
                    DahuaSdk.SetNetCfg(_device, settings.Update((DhdevNetCfg)netCfg));

                var dnsCfg = _holder.GetStructure(_deviceGuid, typeof(DhdevDnsCfg));
                if (dnsCfg != null)
                    DahuaSdk.SetDnsCfg(_device, settings.Update((DhdevDnsCfg)dnsCfg));

                var rtspCfg = _holder.GetStructure(_deviceGuid, typeof(DhdevRtspCfg));
                if (rtspCfg != null)
                    DahuaSdk.SetRtspCfg(_device, settings.Update((DhdevRtspCfg)rtspCfg));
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
