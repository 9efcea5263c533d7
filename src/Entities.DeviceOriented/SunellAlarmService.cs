/*
 * Holds the single alarm service for Sunell devices, created at type initialization and returned
 * by Instance as its base type.
 */
namespace Entities.DeviceOriented
{
    /// <summary>
    /// Alarm events of the Sunell devices.
    /// </summary>
    public sealed class SunellAlarmService : VendorAlarmService
    {
        private static readonly SunellAlarmService _instance = new SunellAlarmService();

        /// <summary>
        /// Private, so callers share _instance and cannot create their own.
        /// </summary>
        private SunellAlarmService()
        {
        }

        public static VendorAlarmService Instance
        {
            get { return _instance; }
        }
    }
}
