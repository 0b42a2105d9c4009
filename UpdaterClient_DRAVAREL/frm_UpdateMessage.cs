/*
 * A WinForms form that presents an available update. Both UpdateInfo and Update_Client must be
 * assigned before the form is shown, because Load and every handler dereference them. Load fills
 * the header and body text, then enables each button only when its matching settings callback is
 * set. That is why the handlers can invoke those callbacks without a null check. The opt-out,
 * postpone and download handlers follow one sequence: confirm the service is running, use the
 * client or reconnect it if it is faulted, call the service, and only after that change the local
 * settings and raise the callback. Errors are reported in message boxes and are not rethrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.ServiceModel;

namespace UpdaterClient_DRAVAREL
{
    public partial class frm_UpdateMessage : Form
    {
        private UpdateDetectedEventArgs update_info;//информация об обновлении

        public UpdateDetectedEventArgs UpdateInfo
        {
            get { return update_info; }
            set { update_info = value; }
        }

        private UpdaterClient updater_client;

        public UpdaterClient Update_Client
        {
            get { return updater_client; }
            set { updater_client = value; }
        }

        /// <summary>
        /// Stays true while Load sets the checkbox from the settings. Setting Checked from code
        /// raises CheckedChanged, and this flag stops that event from sending a change to the
        /// service.
        /// </summary>
        private bool is_start_chek = true;//производится инициализация или нет

        private string new_version_mess = "";//сообщение для displayer

        /// <summary>
        /// Rebuilt on every read, so it reflects the current client and update info. Unlike the
        /// label text, the date sits on the same line as the version. The date is formatted as
        /// two-digit day, two-digit month and four-digit year.
        /// </summary>
        public string NewVersionMess
        {
            get 
            {
                new_version_mess =
                    "Доступно обновление программного комплекса \r\n" +
                    updater_client.Update_Settings.ApplicationName +
                    "\r\n версия обновления - " + update_info.NewVersion +
                    " от - " + update_info.DateVersion.ToString("dd.MM.yyyy");
                return new_version_mess; 
            }
        }

        
        public frm_UpdateMessage()
        {
            InitializeComponent();
        }

        //загружает информацию о новой версии программы
        private void frm_UpdateMessage_Load(object sender, EventArgs e)
        {
            is_start_chek = true;
            // The header uses the same wording as NewVersionMess, but the date is on its own line.
            // This text is also reused as the body of the mail to the administrator.
            lblMessage.Text = "Доступно обновление программного комплекса \r\n" + 
                updater_client.Update_Settings.ApplicationName +
                "\r\n версия обновления - " + update_info.NewVersion +
                "\r\n от - " + update_info.DateVersion.ToString("dd.MM.yyyy");
            richEditMailText.Text = update_info.MailText;

            butDownloadUpdate.Visible = updater_client.Update_Settings.Is_Download_Enabled;
            // This assignment must come before the flag is cleared, or it would be treated as a
            // user change and sent to the service.
            checkBox_CancelMassages.Checked = updater_client.Update_Settings.Is_Cancel_Check;
            is_start_chek = false;
            // A null callback disables its button, which is what keeps the handlers from invoking
            // a missing delegate.
            if (updater_client.Update_Settings.OnSendMailNewVersion == null)
            {
                butMailToAdmin.Enabled = false;
            }
            else
            {
                butMailToAdmin.Enabled = true;
            }

            if (updater_client.Update_Settings.OnChangeCancelCheckUpdate == null)
            {
                checkBox_CancelMassages.Enabled = false;
            }
            else
            {
                checkBox_CancelMassages.Enabled = true;
            }

            if (updater_client.Update_Settings.OnChangeCancelCheckVersionUpdate == null)
            {
                butCancelForVersion.Enabled = false;
            }
            else
            {
                butCancelForVersion.Enabled = true;
            }
        }

        private void butClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Sends the "do not show again" choice to the service, then mirrors it in the local
        /// settings.
        /// </summary>
        private void checkBox_CancelMassages_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!is_start_chek)
                {
                    // Checks the service through a static call, before any use of this client's
                    // channel.
                    if (UpdaterClient.ServiceCheckStarting())
                    {
                        if (!updater_client.Client_Faulted)
                        {
                            updater_client.UpdateUserCancels(null, checkBox_CancelMassages.Checked);
                        }
                        else if (updater_client.ReConnect())
                        {
                            updater_client.UpdateUserCancels(null, checkBox_CancelMassages.Checked);
                        }
                        else
                        {
                            MessageBox.Show("Ошибка создания нового канала", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            // the service was not told: the local settings stay as they are
                            return;
                        }
                        // Turning checks off clears any postponed version, so the two settings
                        // never carry a choice at the same time.
                        updater_client.Update_Settings.Is_Cancel_Check = checkBox_CancelMassages.Checked;
                        updater_client.Update_Settings.CancelVersion = null;
                        updater_client.Update_Settings.OnChangeCancelCheckUpdate(updater_client.Update_Settings.ApplicationId, checkBox_CancelMassages.Checked);
                    }
                    else
                    {
                        MessageBox.Show("Служба ZentaVia не установлена или не запущена."
                            , "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
            catch (CommunicationException ex)
            {
                MessageBox.Show(ex.Message, "Внимание CommunicationException", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Postpones this particular version. The form closes in every outcome, including errors
        /// and a stopped service.
        /// </summary>
        private void butCancelForVersion_Click(object sender, EventArgs e)
        {
            try
            {
                // Throws if NewVersion is null or not a valid version string; the general catch
                // reports that and closes the form. Parsing also normalises the string, for
                // example "2.01" becomes "2.1".
                Version version_update = new Version(update_info.NewVersion);

                if (UpdaterClient.ServiceCheckStarting())
                {
                    if (!updater_client.Client_Faulted)
                    {
                        // A version string together with false means: skip this version, but keep
                        // update checks on.
                        updater_client.UpdateUserCancels(version_update.ToString(), false);
                    }
                    else if (updater_client.ReConnect())
                    {
                        updater_client.UpdateUserCancels(version_update.ToString(), false);
                    }
                    else
                    {
                        MessageBox.Show("Ошибка создания нового канала", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        // the service was not told: the version is not postponed locally either
                        this.Close();
                        return;
                    }

                    // The mirror image of the opt-out handler: postponing a version clears the
                    // checks-off flag.
                    updater_client.Update_Settings.CancelVersion = version_update;
                    updater_client.Update_Settings.Is_Cancel_Check = false;
                    updater_client.Update_Settings.OnChangeCancelCheckVersionUpdate(updater_client.Update_Settings.ApplicationId, version_update);
                }
                else
                {
                    MessageBox.Show("Служба ZentaVia не установлена или не запущена." 
                        , "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                this.Close();
            }
            catch (CommunicationException ex)
            {
                MessageBox.Show(ex.Message, "Внимание CommunicationException", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        private void butGoToSite_Click(object sender, EventArgs e)
        {
            Process.Start(updater_client.Update_Settings.Internet_Page_Address.OriginalString);
        }

        /// <summary>
        /// Asks for a target folder, then starts the download through the client and shows the
        /// progress dialog.
        /// </summary>
        private void butDownloadUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                if (UpdaterClient.ServiceCheckStarting())
                {
                    FolderBrowserDialog folder_browser = new FolderBrowserDialog();
                    folder_browser.ShowNewFolderButton = true;
                    // If the folder dialog is cancelled, nothing is sent and no message is shown.
                    if (folder_browser.ShowDialog() == DialogResult.OK)
                    {
                        if (!updater_client.Client_Faulted)
                        {
                            updater_client.DownloadUpdate(folder_browser.SelectedPath);
                            // The progress dialog is shown only after DownloadUpdate has returned,
                            // and it is given a title through a WorkerState.
                            FrmProgessDialog.Show();
                            WorkerState ws = new WorkerState();
                            ws.Title = "закачка файла пакета обновления...";
                            FrmProgessDialog.SetProgress(ws);
                        }
                        else if (updater_client.ReConnect())
                        {
                            updater_client.DownloadUpdate(folder_browser.SelectedPath);
                            FrmProgessDialog.Show();
                            WorkerState ws = new WorkerState();
                            ws.Title = "закачка файла пакета обновления...";
                            FrmProgessDialog.SetProgress(ws);
                        }
                        else
                        {
                            MessageBox.Show("Ошибка создания нового канала", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Служба ZentaVia не установлена или не запущена."
                        , "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (CommunicationException ex)
            {
                MessageBox.Show(ex.Message, "Внимание CommunicationException", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The progress dialog may already be visible when the exception comes, so it is
                // hidden here.
                FrmProgessDialog.Hide();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FrmProgessDialog.Hide();
            }
        }

        // отсылка сообщения администратору
        private void butMailToAdmin_Click(object sender, EventArgs e)
        {
            try
            {
                using (FrmEditMailAddress frm_mail_dialog = new FrmEditMailAddress())
                {
                    // Pre-fills the dialog with the address used last time, if there is one.
                    if (!String.IsNullOrEmpty(updater_client.Update_Settings.Email_Account))
                    {
                        frm_mail_dialog.MailAddress = updater_client.Update_Settings.Email_Account;
                    }
                    frm_mail_dialog.ShowDialog(this);

                    // Only Cancel stops here. Any other result with an empty address also ends
                    // without sending.
                    if (frm_mail_dialog.DialogResult == DialogResult.Cancel)
                    {   
                        return;
                    }
                    if (!String.IsNullOrEmpty(frm_mail_dialog.MailAddress))
                    {
                        // The address is kept in the settings so the next call can offer it again.
                        updater_client.Update_Settings.Email_Account = frm_mail_dialog.MailAddress;
                        // CR LF becomes %0D%0A, the percent-encoded line break, so the lines stay
                        // separate in the mail body of the mailto URI.
                        string new_version_str = lblMessage.Text.Replace("\r\n", "%0D%0A");
                        string mail_text = richEditMailText.Text.Replace("\r\n", "%0D%0A");

                        Process.Start("mailto:" + frm_mail_dialog.MailAddress +
                        "?subject=Пример-Софт. Центр поддержки клиентов. Доступно новое обновление." +
                        "&body=" + new_version_str +
                        "%0D%0A%0D%0A" + mail_text + ";");

                        // The callback gets the plain label and body text, not the encoded strings
                        // used in the URI.
                        updater_client.Update_Settings.OnSendMailNewVersion(updater_client.Update_Settings.ApplicationId,
                            frm_mail_dialog.MailAddress, lblMessage.Text, richEditMailText.Text);
                    
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

    }
}
