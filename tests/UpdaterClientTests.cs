/*
 * Exercises UpdaterClient_DRAVAREL's settings file, progress dialog and mail address dialog. The
 * settings test writes an AppUpdaterSettings file, edits it through the UpdateSettings wrapper,
 * writes settings.AppSettings back and reads it again. The dialog tests find controls by their
 * names and drive the forms from a WinForms timer, which ticks on the message loop that a modal
 * ShowDialog runs.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using UpdaterClient_DRAVAREL;
using Xunit;

namespace Tests
{
    public class UpdaterClientTests
    {
        [Fact]
        public void Settings_changed_through_UpdateSettings_round_trip_through_the_windows_1251_file()
        {
            string file = Path.Combine(Path.GetTempPath(), "updater_" + Guid.NewGuid().ToString("N") + ".xml");
            var id = Guid.NewGuid();
            AppUpdaterSettings.ToFile(new AppUpdaterSettings { ApplicationId = id.ToString(), ApplicationName = "ФоиС ФБ ГРБС", Version = "3.1.100.0", UserName = "Иванов" }, file);

            var settings = new UpdateSettings(AppUpdaterSettings.FormFile(file));
            settings.CancelVersion = new Version(3, 2, 5);
            settings.Is_Cancel_Check = true;
            settings.Internet_Page_Address = new Uri("http://update.example/ФоиС");
            AppUpdaterSettings.ToFile(settings.AppSettings, file);

            // Finding the Cyrillic name after decoding the file as code page 1251 shows that
            // ToFile writes the text in that code page.
            Assert.Contains("ФоиС ФБ ГРБС", File.ReadAllText(file, Encoding.GetEncoding(1251)));
            var again = new UpdateSettings(AppUpdaterSettings.FormFile(file));
            Assert.Equal(id, again.ApplicationId);
            Assert.Equal("ФоиС ФБ ГРБС", again.ApplicationName);
            Assert.Equal("Иванов", again.UserName);
            Assert.Equal(new Version(3, 1, 100, 0), again.Version);
            Assert.Equal(new Version(3, 2, 5), again.CancelVersion);
            Assert.True(again.Is_Cancel_Check);
            Assert.Equal(settings.Internet_Page_Address, again.Internet_Page_Address);
            Assert.Equal("ФоиС ФБ ГРБС", settings.AppSettings.ToXml().FromXml<AppUpdaterSettings>().ApplicationName);

            // Truncated XML and a missing file both make FormFile return null rather than throw.
            File.WriteAllText(file, "<AppUpdaterSettings><ApplicationName>");
            Assert.Null(AppUpdaterSettings.FormFile(file));
            File.Delete(file);
            Assert.Null(AppUpdaterSettings.FormFile(file));
        }

        [Fact]
        public void Progress_dialog_shows_the_bar_when_the_total_is_known_and_the_marquee_otherwise()
        {
            // Show and Hide are static; Hide runs in finally so a failed assert does not leave the
            // dialog open for later tests.
            FrmProgessDialog.Show();
            try
            {
                Form dialog = Application.OpenForms["FrmProgessDialog"];
                var bar = (DevExpress.XtraEditors.ProgressBarControl)dialog.Controls["progressBarControl"];
                Control label = dialog.Controls["labelControl"], marquee = dialog.Controls["marqueeProgressBarControl"];

                // With Minimum 10, Maximum 100 and Current 40, the bar takes those three values
                // and the label shows the Title.
                FrmProgessDialog.SetProgress(new WorkerState { Title = "40 из 100", Minimum = 10, Maximum = 100, Current = 40 });
                Assert.True(bar.Visible && label.Visible && !marquee.Visible);
                Assert.Equal(new[] { 10, 100, 40 }, new[] { bar.Minimum, bar.Maximum, bar.Value });
                Assert.Equal("40 из 100", label.Text);

                // A state with only a Title switches to the marquee, which shows the Title as its
                // text.
                FrmProgessDialog.SetProgress(new WorkerState { Title = "закачка файла пакета обновления..." });
                Assert.True(!bar.Visible && !label.Visible && marquee.Visible);
                Assert.Equal("закачка файла пакета обновления...", marquee.Text);
            }
            finally { FrmProgessDialog.Hide(); }
        }

        [Fact]
        public void Mail_address_dialog_is_prefilled_and_answers_OK_or_Cancel()
        {
            foreach (DialogResult answer in new[] { DialogResult.OK, DialogResult.Cancel })
                using (var dialog = new FrmEditMailAddress { MailAddress = "admin@example.org" })
                {
                    var timer = new Timer { Interval = 200 };
                    // The tick stops the timer first so it clicks only once, then presses butOK or
                    // butCancel while ShowDialog is running.
                    timer.Tick += (s, e) => { timer.Stop(); ((Button)dialog.Controls[answer == DialogResult.OK ? "butOK" : "butCancel"]).PerformClick(); };
                    timer.Start();
                    Assert.Equal(answer, dialog.ShowDialog());
                    Assert.Equal("admin@example.org", dialog.MailAddress);
                }
        }
    }
}
