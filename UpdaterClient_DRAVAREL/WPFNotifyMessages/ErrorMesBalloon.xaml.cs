/*
 * A WPF element that shows an error message held in a dependency property and hides itself when
 * double-clicked; the text is read and written through a CLR wrapper over that property.
 */
namespace UpdaterClient_DRAVAREL.WPFNotifyMessages
{
    /// <summary>
    /// Interaction logic for ErrorMesBalloon.xaml
    /// </summary>
    public partial class ErrorMesBalloon
    {
        public string ErrorText
        {
            get
            {
                return (string)GetValue(ErrorTextProperty);
            }
            set
            {
                SetValue(ErrorTextProperty, value);
            }
        }
        public ErrorMesBalloon()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Hidden, unlike Collapsed, keeps the element's layout space while it is invisible.
        /// </summary>
        private void me_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Visibility = System.Windows.Visibility.Hidden;
        }
        public static readonly System.Windows.DependencyProperty ErrorTextProperty = System.Windows.DependencyProperty.Register("ErrorText", typeof(string), typeof(ErrorMesBalloon), new System.Windows.FrameworkPropertyMetadata(""));
	}
}
