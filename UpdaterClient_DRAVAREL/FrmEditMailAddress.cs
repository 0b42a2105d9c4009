namespace UpdaterClient_DRAVAREL
{
    using System.Windows.Forms;

    /// <summary>
    /// Диалог ввода адреса электронной почты администратора.
    /// </summary>
    public partial class FrmEditMailAddress : Form
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public FrmEditMailAddress()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Адрес электронной почты администратора (показывается в поле ввода).
        /// </summary>
        public string MailAddress
        {
            get { return this.textBoxMailAddress.Text.Trim(); }
            set { this.textBoxMailAddress.Text = value; }
        }
    }
}
