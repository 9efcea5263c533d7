/*
 * A setting with a selected value of type T and get-only allowed minimum and maximum values.
 */
namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    public interface IMarshalDeviceSettingSingleWithAllowedRange<T> : IMarshalDeviceSetting
    {
        T SelectedValue { get; set; }
        T MinAllowedValue { get; }
        T MaxAllowedValue { get; }
    }
}
