namespace UpdaterClient_DRAVAREL
{
    /// <summary>
    /// Реализация обратного вызова для службы обновлений.
    /// </summary>
    public class UpdateServiceCallback : IUpdateServiceCallback
    {
        /// <summary>
        /// Клиент обновлений.
        /// </summary>
        private UpdaterClient update_client;   
         
        /// <summary>
        /// Окно сообщения о необходимости обновления.
        /// </summary>
        private frm_UpdateMessage frmUpdateMessage;
         
        /// <summary>
        /// Gets or sets клиент обновлений.
        /// </summary>
        public UpdaterClient Update_Client
        {
            get { return update_client; }
            // Must be assigned before the service delivers any callback, because every handler
            // below dereferences update_client without a null check.
            set { update_client = value; }
        }
        /// <summary>
        /// Событие "Обновление обнаружено".
        /// Отображение уведомления "Доступно обновление".
        /// </summary>
        /// <param name="eventArgs">Аргументы события.</param>
        public void OnUpdateDetected(UpdateDetectedEventArgs eventArgs)
        {
            if (eventArgs.BoolValue)
            {
                // Only one update message window is kept: the earlier one is closed before a newer
                // detection replaces it, so repeated detections do not stack windows.
                if (this.frmUpdateMessage != null)
                {
                    frmUpdateMessage.Close();
                }

                this.frmUpdateMessage = new frm_UpdateMessage();
                this.frmUpdateMessage.UpdateInfo = eventArgs;
                this.frmUpdateMessage.Update_Client = this.update_client;
                // UpdateInfo and Update_Client are set before the notification is shown, so the
                // window is complete when the user opens it.
                this.update_client.ShowNewVersionNotify(frmUpdateMessage.NewVersionMess, this.frmUpdateMessage);            
            }
            else if (eventArgs.DownloadUrl == null)
            {
                // When BoolValue is false, a null DownloadUrl is read as an unreachable server.
                // Otherwise the service's own ErrorMessage is shown.
                this.update_client.ShowErrorNotify("Недоступен сервер обновлений ООО Пример-Софт. \r\n Проверьте подключение вашего компьютера к сети интернет. \r\n Полная информация содержится в журнале ZentaVia_Log.");
            }
            else
            {
                this.update_client.ShowInfoNotify(eventArgs.ErrorMessage);
            }
        }

        /// <summary>
        /// Событие "Пакет обновления загружен".
        /// Отображение уведомления о результате загрузки.
        /// </summary>
        /// <param name="eventArgs">Аргументы события.</param>
        public void OnUpdateDownloaded(UpdateDownloadedEventArgs eventArgs)
        {
            if (eventArgs.BoolValue)
            {
                // The progress window is hidden and any update message closed on success and
                // failure alike, so neither outlives the download.
                FrmProgessDialog.Hide();
                if (this.frmUpdateMessage != null)
                {
                    frmUpdateMessage.Close();
                }

                this.update_client.ShowInfoNotify("Пакет обновлений сохранен успешно в - " + eventArgs.DownloadFilePath);
            }
            else
            {
                FrmProgessDialog.Hide();
                if (this.frmUpdateMessage != null)
                {
                    frmUpdateMessage.Close();
                }

                this.update_client.ShowErrorNotify("Сбой загрузки пакета обновление. Пакет не удалось загрузить в настоящий момент. Полная информация содержится в журнале ZentaVia_Log.");
            }
        }

        /// <summary>
        /// Событие "Регистрация успешно завершилась".
        /// Отображение уведомления "Приложение зарегистрировано".
        /// </summary>
        /// <param name="eventArgs">Аргументы события.</param>
        public void OnApplicationRegistered(ApplicationRegisteredEventArgs eventArgs)
        {
            if (eventArgs.BoolValue)
            {
                // CurrentVersion must parse as System.Version; a malformed or null string makes
                // the Version constructor throw here.
                this.update_client.ShowInfoNotify("Программа обновлена до версии - " + UpdaterClient.ConvertVersion(new System.Version(eventArgs.CurrentVersion)));
            }
            else
            {
                this.update_client.ShowErrorNotify(eventArgs.ErrorMessage);
            }
        }

        /// <summary>
        /// Событие "Обновление установлено".
        /// </summary>
        /// <param name="eventArgs">Аргументы события.</param>
        public void OnUpdateInstalled(UpdateInstalledEventArgs eventArgs)
        {            
        }
    }
}
