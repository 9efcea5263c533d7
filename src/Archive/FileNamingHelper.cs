using System;
using System.Globalization;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Names record files after their start time.
    /// </summary>
    public static class FileNamingHelper
    {
        /// <summary>
        /// The bare file name of a record that starts at the given time, down to the millisecond,
        /// e.g. "2024-03-01_14-03-05-120".
        /// </summary>
        public static string GenerateFileName(DateTime startTime)
        {
            return startTime.ToString("yyyy-MM-dd_HH-mm-ss-fff", CultureInfo.InvariantCulture);
        }
    }
}
