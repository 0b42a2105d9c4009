/*
 * A WPF element that shows an informational message kept in a dependency property, so it can be
 * data-bound or styled, and hides itself when double-clicked.
 */
namespace UpdaterClient_DRAVAREL.WPFNotifyMessages
{
    /// <summary>
    /// Interaction logic for InformMesToolTip.xaml
    /// </summary>
    public partial class InformMesToolTip
    {
        /// <summary>
        /// The wrapper only calls GetValue and SetValue, so bindings that use InfoTextProperty
        /// directly see the same value.
        /// </summary>
        public string InfoText
        {
            get
            {
                return (string)GetValue(InfoTextProperty);
            }
            set
            {
                SetValue(InfoTextProperty, value);
            }
        }
        public InformMesToolTip()
        {
            InitializeComponent();
        }
        private void me_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Visibility = System.Windows.Visibility.Hidden;
        }
        public static readonly System.Windows.DependencyProperty InfoTextProperty = System.Windows.DependencyProperty.Register("InfoText", typeof(string), typeof(InformMesToolTip), new System.Windows.FrameworkPropertyMetadata(""));
    }
}
