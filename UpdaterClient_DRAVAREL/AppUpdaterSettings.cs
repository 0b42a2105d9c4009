namespace UpdaterClient_DRAVAREL
{
    /// <summary>
    /// Класс для работы с настройками обновлений.
    /// </summary>
    public class AppUpdaterSettings
    {
        /// <summary>
        /// Gets or sets идентификатор приложения.
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets имя приложения.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets корневая папка приложения.
        /// </summary>
        public string RootFolder { get; set; }

        /// <summary>
        /// Gets or sets версия приложения.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets пользователь приложения.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets версия отмены.
        /// </summary>
        public string CancelVersion { get; set; }

        /// <summary>
        /// Gets or sets is_Cancel_Check.
        /// </summary>
        public bool Is_Cancel_Check { get; set; }

        /// <summary>
        /// Gets or sets интернет-страница приложения.
        /// </summary>
        public string Internet_Page_Address { get; set; }

        /// <summary>
        /// Gets or sets email аккаунт.
        /// </summary>
        public string Email_Account { get; set; }  

        /// <summary>
        /// Gets or sets a value indicating whether the download enable.
        /// </summary>
        /// <value>
        /// true if download enable, false if.
        /// </value>
        public bool Is_Download_Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the unsubscribed.
        /// </summary>
        /// <value>
        /// true if unsubscribed, false if.
        /// </value>
        public bool Is_UnSubscribed { get; set; }
        
        /// <summary>
        /// Чтение настроек из файла по указанному пути.
        /// </summary>
        /// <param name="filePath">Путь к файлу.</param>
        /// <returns>Сформированные параметры из файла.</returns>
        public static AppUpdaterSettings FormFile(string filePath)
        {
            // Shares the XmlExtensions type argument with ToFile, so any change to the settings
            // type affects reading and writing alike.
            return XmlExtensions.FromFile<AppUpdaterSettings>(filePath);
        }

        /// <summary>
        /// Запись конфигурационного файла.
        /// </summary>
        /// <param name="updaterSettings">Конфигурация обновлений.</param>
        /// <param name="filePath">Путь к файлу.</param>
        public static void ToFile(AppUpdaterSettings updaterSettings, string filePath)
        {
            // The settings object and path go straight to XmlExtensions; what happens on null or
            // an unwritable path depends on it.
            XmlExtensions.ToFile<AppUpdaterSettings>(updaterSettings, filePath);
        }
    }
}
