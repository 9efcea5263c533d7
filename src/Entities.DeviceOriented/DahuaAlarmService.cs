/*
 * A single Dahua alarm service, created once and exposed as a VendorAlarmService through Instance.
 * The private constructor blocks any other instance.
 */
namespace Entities.DeviceOriented
{
    /// <summary>
    /// Alarm events of the Dahua devices.
    /// </summary>
    public sealed class DahuaAlarmService : VendorAlarmService
    {
        private static readonly DahuaAlarmService _instance = new DahuaAlarmService();

        private DahuaAlarmService()
        {
        }

        public static VendorAlarmService Instance
        {
            get { return _instance; }
        }
    }
}
