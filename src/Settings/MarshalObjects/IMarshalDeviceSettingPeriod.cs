/*
 * A device setting that holds a start and an end of the same type T.
 */
namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    public interface IMarshalDeviceSettingPeriod<T> : IMarshalDeviceSetting
    {
        T Start { get; set; }
        T End { get; set; }
    }
}
