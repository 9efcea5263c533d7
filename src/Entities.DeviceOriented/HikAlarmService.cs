namespace Entities.DeviceOriented
{
    /// <summary>
    /// Alarm events of the Hik devices.
    /// </summary>
    public sealed class HikAlarmService : VendorAlarmService
    {
        private static readonly HikAlarmService _instance = new HikAlarmService();

        private HikAlarmService()
        {
        }

        public static VendorAlarmService Instance
        {
            get { return _instance; }
        }
    }
}
