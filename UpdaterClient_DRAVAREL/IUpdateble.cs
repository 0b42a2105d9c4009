using System;
using System.ServiceModel;

namespace UpdaterClient_DRAVAREL
{
    /// <summary>
    /// Describes an application that can be registered for updates; ApplicationId is its key in
    /// every service call.
    /// </summary>
    public interface IUpdateble
    {
        Guid ApplicationId { get; }
        string ApplicationName { get; set; } //имя приложения

        string RootFolder { get; set; } //корневая папка програмного продукта
        Version Version { get; set; }
        
        string UserName { get; set; } //имя юзера использующего програмный продукт
        /// <summary>
        /// May be null when no version was declined.
        /// </summary>
        Version CancelVersion { get; set; } //версия, которую пользователь не хочет обновлять
        bool Is_Cancel_Check { get; set; } //проверка отмены обновленя пользователем для этой версии

        Uri Internet_Page_Address { get; set; } //адрес вэб-сайта
        string Email_Account { get; set; } //адрес электронка

        bool Is_Download_Enabled { get; } //разрешено ли начать обновление
        /// <summary>
        /// Saved alert state; Subscribe and Unsubscribe keep it equal to the negation of the
        /// client's subscribed flag.
        /// </summary>
        bool Is_UnSubscribed { get; set; } // показывает отмену подписки
    }
}
