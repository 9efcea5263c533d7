namespace JALTEVIK.BusinessLogic.Settings.MarshalObjects
{
    using System.Collections.Generic;

    /// <summary>
    /// The IMarshalDeviceSettingSingleWithAllowedValues interface.
    /// </summary>
    public interface IMarshalDeviceSettingSingleWithAllowedValues<T> : IMarshalDeviceSetting
    {
        /// <summary>
        /// Gets the allowed values.
        /// </summary>
        IEnumerable<T> AllowedValues { get; }

        /// <summary>
        /// Gets or sets the selected value.
        /// </summary>
        T SelectedValue { get; set; }
    }
}
