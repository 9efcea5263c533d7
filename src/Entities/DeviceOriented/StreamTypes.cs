namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// Stream types of a channel. The database ids are mapped explicitly (GetDbId,
    /// SurveillanceGridRepository), not taken from these values.
    /// </summary>
    public enum StreamTypes
    {
        Auto,
        Main,
        Additional,
        Sub,
        Js,
        /// <summary>
        /// Has no database id.
        /// </summary>
        Primary
    }
}
