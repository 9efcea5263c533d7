namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// How many days the system log keeps and how many records its view shows.
    /// </summary>
    public class SystemLogSetting : BaseObject, ISystemLogSetting
    {
        [Attributes.SettingForSave("KeepingDay")]
        public int KeepingDay { get; set; }

        [Attributes.SettingForSave("NumberRecords")]
        public int NumberRecords { get; set; }
    }
}
