namespace JALTEVIK.BusinessLogic.SystemMaintenance.Enums
{
    /// <summary>
    /// Типы окон
    /// </summary>
    public enum WindowType
    {
        /// <summary>
        /// Главное окно.
        /// </summary>
        MainWindow = 1, 

        /// <summary>
        /// Окно видеонаблюдения.
        /// </summary>
        SurveillanceWindow, 
    }
}
