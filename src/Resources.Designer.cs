namespace JALTEVIK.BusinessLogic {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JALTEVIK.BusinessLogic.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь не найден..
        /// </summary>
        internal static string AccountNotExist {
            get {
                return ResourceManager.GetString("AccountNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Administrator.
        /// </summary>
        internal static string AdminRoleName {
            get {
                return ResourceManager.GetString("AdminRoleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обращение ко всем папкам записи без возможности доступа к ним..
        /// </summary>
        internal static string AllRecordFoldersNotAccessible {
            get {
                return ResourceManager.GetString("AllRecordFoldersNotAccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Anonymous.
        /// </summary>
        internal static string AnonymousUserName {
            get {
                return ResourceManager.GetString("AnonymousUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл: {0} не найден в базе данных записей, возможно потерян (при обнаружении в каталоге записи, рекомендуется удалить во избежани двойного учета).
        /// </summary>
        internal static string ArchiveManager_RestoreRecordFiles_CouldntRenameFileError {
            get {
                return ResourceManager.GetString("ArchiveManager_RestoreRecordFiles_CouldntRenameFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}
        ///Сведения: {1}.
        /// </summary>
        internal static string ArchivePackDirector_IOException {
            get {
                return ResourceManager.GetString("ArchivePackDirector_IOException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}
        ///Сведения: {1}.
        /// </summary>
        internal static string ArchivePackDirector_UnauthorizedAccessException {
            get {
                return ResourceManager.GetString("ArchivePackDirector_UnauthorizedAccessException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В пароле должен содержаться минимум один символ буквы или цифры..
        /// </summary>
        internal static string AtLeastOneLetterOrNumber {
            get {
                return ResourceManager.GetString("AtLeastOneLetterOrNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Старый пароль не соответствует указанному.
        /// </summary>
        internal static string CheckPasswordFail {
            get {
                return ResourceManager.GetString("CheckPasswordFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Директория не найдена..
        /// </summary>
        internal static string DirectoryNotFound {
            get {
                return ResourceManager.GetString("DirectoryNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на не удалось загрузить расположение записи (причина - потеряна связь с сервером), возможно появится запись, состоящая только из повторяющихся кадров (нет смены экрана).
        /// </summary>
        internal static string DownloadedLostConnectionException_Message {
            get {
                return ResourceManager.GetString("DownloadedLostConnectionException_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка удаления резервного файла: {0}..
        /// </summary>
        internal static string ErrorDeleteDummyFile {
            get {
                return ResourceManager.GetString("ErrorDeleteDummyFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка удаления файла: {0}..
        /// </summary>
        internal static string ErrorDeleteFile {
            get {
                return ResourceManager.GetString("ErrorDeleteFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Превышен интервал ожидания кадра.
        ///При дальнейшей работе с клиентом, рекомендуется включить резервирование.
        ///Потоки записи для ввода: {0}.
        /// </summary>
        internal static string ErrorFrameRecord {
            get {
                return ResourceManager.GetString("ErrorFrameRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка получения параметров потока. Причина: {0}..
        /// </summary>
        internal static string ErrorGettingStreamParameters {
            get {
                return ResourceManager.GetString("ErrorGettingStreamParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рекомендуется отключить резервирование для управления потоком перезаписи записей в фоновом режиме.
        ///Ошибка: {0}.
        /// </summary>
        internal static string ErrorPackageRecord {
            get {
                return ResourceManager.GetString("ErrorPackageRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка записи в резерв.
        ///Кадры для записи потеряны: {0}.
        /// </summary>
        internal static string ErrorReserve {
            get {
                return ResourceManager.GetString("ErrorReserve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка остановки процесса перезаписи файлов записи из резерва в фоновом режиме. Возможно повреждение данных на носителе. Рекомендуется перезагрузить сервер..
        /// </summary>
        internal static string ErrorStoppingPackageRecord {
            get {
                return ResourceManager.GetString("ErrorStoppingPackageRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно записать данные в файл..
        /// </summary>
        internal static string ImpossibleWriteDataToFile {
            get {
                return ResourceManager.GetString("ImpossibleWriteDataToFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введенное значение невалидно..
        /// </summary>
        internal static string NotValidArgumentValue {
            get {
                return ResourceManager.GetString("NotValidArgumentValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция не поддерживается..
        /// </summary>
        internal static string OperationNotSupported {
            get {
                return ResourceManager.GetString("OperationNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Operator.
        /// </summary>
        internal static string OperatorRoleName {
            get {
                return ResourceManager.GetString("OperatorRoleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оба объекта еще не существуют в базе данных, сначала необходимо добавить основную запись (здание, оборудование, ПРС).
        /// </summary>
        internal static string PackingNotFoundException_Message {
            get {
                return ResourceManager.GetString("PackingNotFoundException_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите пароль..
        /// </summary>
        internal static string PasswordRequired {
            get {
                return ResourceManager.GetString("PasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В пароле должен содержаться минимум один символ буквы или цифры..
        /// </summary>
        internal static string PatternAtLeastOneLetterOrNumber {
            get {
                return ResourceManager.GetString("PatternAtLeastOneLetterOrNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В пароле допускается использовать: буквы латинского алфавита (A-Z, a-z), цифры (0-9), спец. символы (_).
        /// </summary>
        internal static string PatternInvalidSymbols {
            get {
                return ResourceManager.GetString("PatternInvalidSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаблон соответствует формату IP-адреса..
        /// </summary>
        internal static string PatternIp {
            get {
                return ResourceManager.GetString("PatternIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользовательской роли с данным именем не существует в системе..
        /// </summary>
        internal static string RoleNotExist {
            get {
                return ResourceManager.GetString("RoleNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный пароль должен быть не короче {0} символов..
        /// </summary>
        internal static string ShortPassword {
            get {
                return ResourceManager.GetString("ShortPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введенное имя пользователя должно содержать не менее {0} символов..
        /// </summary>
        internal static string ShortUserName {
            get {
                return ResourceManager.GetString("ShortUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обращение к некоторым папкам записи без возможности доступа к ним..
        /// </summary>
        internal static string SomeRecordFoldersNotAccessible {
            get {
                return ResourceManager.GetString("SomeRecordFoldersNotAccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Раскладка с указанным id не найдена.
        /// </summary>
        internal static string SurveillanceGridRepository_Update_Раскладка_с_указанным_id_не_найдена {
            get {
                return ResourceManager.GetString("SurveillanceGridRepository_Update_Раскладка_с_указанным_id_не_найдена", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Log cleanup finished successfully.
        /// </summary>
        internal static string SystemLogCleaner_Success {
            get {
                return ResourceManager.GetString("SystemLogCleaner_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанное имя пользователя занято, выберите другое.
        /// </summary>
        internal static string UserNameAlreadyExist {
            get {
                return ResourceManager.GetString("UserNameAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя включает недопустимые в имени символы..
        /// </summary>
        internal static string UserNameContainsForbiddenSymbols {
            get {
                return ResourceManager.GetString("UserNameContainsForbiddenSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите имя пользователя..
        /// </summary>
        internal static string UserNameRequired {
            get {
                return ResourceManager.GetString("UserNameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь с указанным именем не найден.
        /// </summary>
        internal static string UserNotFound {
            get {
                return ResourceManager.GetString("UserNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формат записи может быть любым..
        /// </summary>
        internal static string ValidationErrorPattern {
            get {
                return ResourceManager.GetString("ValidationErrorPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Символы пробелов недопустимы во вводимых данных..
        /// </summary>
        internal static string WhitespaceForbidden {
            get {
                return ResourceManager.GetString("WhitespaceForbidden", resourceCulture);
            }
        }
    }
}
