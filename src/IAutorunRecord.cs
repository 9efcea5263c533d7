namespace JALTEVIK.BusinessLogic
{
    using JALTEVIK.Data;

    /// <summary>
    /// Autorun settings for one user: starting with the operating system and, optionally, skipping
    /// the login window.
    /// </summary>
    public interface IAutorunRecord
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Флаг запуска приложения VSS при запуске операционной системы
        /// </summary>
        bool IsAutorunChecked { get; set; }

        /// <summary>
        /// Флаг входа в режим просмотра минуя окно ввода логина и пароля
        /// </summary>
        bool IsAutoLoginChecked { get; set; }

        /// <summary>
        /// Пользователь, который может запускать VSS на компьютере
        /// </summary>
        user User { get; set; }
    }
}
