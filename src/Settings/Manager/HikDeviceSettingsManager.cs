using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.Converter.Hik;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.Holder;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;
using SdkWrapper.Hik;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    /// <summary>
    /// Settings manager of a Hik device: its network configuration and its RTSP configuration.
    /// </summary>
    public class HikDeviceSettingsManager : DeviceSettingsManager
    {
        private readonly Guid _deviceGuid;

        public HikDeviceSettingsManager(IDevice device, Guid deviceGuid) : base(device)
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

                _holder.AddStructure(_deviceGuid, HikSdk.GetNetCfgV30(_device));
                _holder.AddStructure(_deviceGuid, HikSdk.GetRtspCfg(_device));
            }

            /// <summary>
            /// Sends each structure held for the device with the settings applied.
            /// </summary>
            public void SendForDevice(MarshalDeviceSettingCollection settings)
            {
                var netCfg = _holder.GetStructure(_deviceGuid, typeof(NetDvrNetCfgV30));
                if (netCfg != null)
                    HikSdk.SetNetCfgV30(_device, settings.Update((NetDvrNetCfgV30)netCfg));

                var rtspCfg = _holder.GetStructure(_deviceGuid, typeof(NetDvrRtspCfg));
                if (rtspCfg != null)
                    HikSdk.SetRtspCfg(_device, settings.Update((NetDvrRtspCfg)rtspCfg));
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
