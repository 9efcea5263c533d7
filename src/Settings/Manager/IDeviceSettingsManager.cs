/*
 * Loads device or channel settings for the requested types, and sends a settings collection for a
 * device or, given its Guid, for a channel.
 */
using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Settings.Enums;
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;

namespace JALTEVIK.BusinessLogic.Settings.Manager
{
    public interface IDeviceSettingsManager
    {
        void Load(HashSet<DeviceSettingsType> types);
        void SendForDevice(MarshalDeviceSettingCollection settings);
        void Load(Guid channelGuid, HashSet<ChannelSettingsType> types);
        void SendForChannel(Guid channelGuid, MarshalDeviceSettingCollection settings);
    }
}
