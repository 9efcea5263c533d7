/*
 * One marshalled device setting with its description object, a text description and a read-only
 * flag.
 */
namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    public interface IMarshalDeviceSetting
    {
        DeviceSettingDescription DeviceSettingDescription { get; }
        string TextDescription { get; }
        bool IsReadOnly { get; }
    }
}
