namespace JALTEVIK.BusinessLogic.SystemLog
{
    using System.Collections.Generic;

    /// <summary>
    /// The SessionLogSetting interface.
    /// </summary>
    public interface ISessionLogSetting : IBaseObject
    {
        /// <summary>
        /// Gets or sets the selected type id collection.
        /// </summary>
        List<long> SelectedTypeIDCollection { get; set; }

        /// <summary>
        /// Gets or sets the number records.
        /// </summary>
        int NumberRecords { get; set; }
    }
}
