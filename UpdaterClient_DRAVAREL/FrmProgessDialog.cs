namespace UpdaterClient_DRAVAREL
{
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;
    using System.Windows.Forms;

    /// <summary>
    /// Реализация диалого для отображения состояния процесса загрузки файла.
    /// </summary>
    public partial class FrmProgessDialog : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public FrmProgessDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Отображение окна состояния процесса загрузки файла.
        /// </summary>
        public static new void Show()
        {
            // All static members work on one shared window created with the type. Progress is
            // reset before showing so values from an earlier download do not appear. The cast
            // reaches the instance Show, which the static Show hides.
            SetProgress(new WorkerState());

            ((Control)_instance).Show();
            _instance.Focus();
        }

        /// <summary>
        /// Скрытие окна состояния процесса загрузки файла.
        /// </summary>
        public static new void Hide()
        {
            ((Control)_instance).Hide();
        }

        /// <summary>
        /// Установка состояния процесса.
        /// </summary>
        /// <param name="workerState">Состояние процесса.</param>
        public static void SetProgress(WorkerState workerState)
        {
            // Maximum above zero means the total is known, so the bar and label are shown and the
            // marquee is hidden. Zero or less shows only the marquee, with Title as its text.
            _instance.progressBarControl.Visible = _instance.labelControl.Visible = workerState.Maximum > 0;
            _instance.marqueeProgressBarControl.Visible = !_instance.progressBarControl.Visible;

            if (_instance.progressBarControl.Visible)
            {
                if (_instance.progressBarControl.Properties.Minimum != workerState.Minimum)
                {
                    _instance.progressBarControl.Properties.Minimum = workerState.Minimum;
                }

                if (_instance.progressBarControl.Properties.Maximum != workerState.Maximum)
                {
                    _instance.progressBarControl.Properties.Maximum = workerState.Maximum;
                }

                // The position is written after the range. For example, with Minimum 0, Maximum
                // 100 and Current 40, the bar shows 40 of 100.
                _instance.progressBarControl.Position = workerState.Current;
                _instance.labelControl.Text = workerState.Title;
            }
            else
            {
             _instance.marqueeProgressBarControl.Text = workerState.Title;
            }
        }

        /// <summary>
        /// Единственный экземпляр окна.
        /// </summary>
        private static FrmProgessDialog _instance = new FrmProgessDialog();
    }
}
