/*
 * A WPF notification control that shows the text in NewVersionText and offers three ways out:
 * dismiss it, open the full update form, or open the update web page. The form must be handed in
 * through FrmUpdateMessage first. Until then the two navigation buttons do nothing. Every action
 * hides the control by collapsing it rather than removing it, so it can be shown again by
 * resetting its Visibility.
 */
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using H.NotifyIcon;

namespace UpdaterClient_DRAVAREL.WPFNotifyMessages
{
    public partial class NewVersionMesPopup: UserControl
    {
        
        public string NewVersionText
        {
            get { return (string)GetValue(NewVersionTextProperty); }
            set { SetValue(NewVersionTextProperty, value); }
        }

        /// <summary>
        /// Registered as a dependency property so it can be bound and styled; its default is an
        /// empty string.
        /// </summary>
        public static readonly DependencyProperty NewVersionTextProperty =
            DependencyProperty.Register("NewVersionText", typeof(string), typeof(NewVersionMesPopup),
                new FrameworkPropertyMetadata(""));

        private frm_UpdateMessage frmUpdateMessage;

        /// <summary>
        /// Write-only property. Both navigation handlers check this field for null before using it.
        /// </summary>
        public frm_UpdateMessage FrmUpdateMessage
        {
            set { frmUpdateMessage = value; }
        }

        public NewVersionMesPopup()
        {
            InitializeComponent();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            me.Visibility = Visibility.Collapsed;
        }

        private void OnButtonGoToInfoMessClick(object sender, RoutedEventArgs e)
        {
            if (frmUpdateMessage != null)
            {
                frmUpdateMessage.Show();
                me.Visibility = Visibility.Collapsed;
            }
        }

        private void OnButtonGoToUpdateClick(object sender, RoutedEventArgs e)
        {
            if (frmUpdateMessage != null)
            {
                
                // Opens the update page from the settings of the form's updater client.
                System.Diagnostics.Process.Start(frmUpdateMessage.Update_Client.Update_Settings.
                    Internet_Page_Address.OriginalString);
                me.Visibility = Visibility.Collapsed;
            }
        }

        private void me_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            me.Visibility = Visibility.Collapsed;
        }

    }
}
