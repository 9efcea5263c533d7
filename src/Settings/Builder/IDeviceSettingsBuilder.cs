/*
 * Builds device settings in steps: each Build call covers one settings group, and GetResult then
 * returns the MarshalDeviceSettings.
 */
using JALTEVIK.BusinessLogic.Settings.MarshalObjects;

namespace JALTEVIK.BusinessLogic.Settings.Builder
{
    public interface IDeviceSettingsBuilder
    {
        void BuildDeviceCommonSettings();
        void BuildDeviceNetworkSettings();
        void BuildChannelEncodingSettings();
        void BuildChannelWaterMarkSettings();
        MarshalDeviceSettings GetResult();
    }
}
