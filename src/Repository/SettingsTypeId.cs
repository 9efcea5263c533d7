namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// The row id of each settings object in the settings table.
    /// </summary>
    public enum SettingsTypeId
    {
        AlarmWindowSettingsId = 1,
        UserLogSettingsId = 2,
        SystemLogSettingsId = 3
    }
}
