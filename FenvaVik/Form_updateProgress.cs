using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenvaVik
{
    public partial class Form_updateProgress : Form
    {
        public Form_updateProgress()
        {
            InitializeComponent();

            // Dates are compared with midnight, so 14 Dec from 00:00 onward through 19 Jan get the
            // New Year image. 20 Jan 09:00 gets the regular one.
            if( DateTime.Compare( DateTime.Now, new DateTime( DateTime.Now.Year, 12, 14)) > 0
            ||  DateTime.Compare( DateTime.Now, new DateTime( DateTime.Now.Year,  1, 20)) < 0
            ) pictureBox_Brand.Image = Properties.Resources.DRAVAREL_Brand_SplashScreen_NewYear;
            else pictureBox_Brand.Image = Properties.Resources.splash_ФоиС;
            label_CopyRight.Text = " © Альфа-Софт ООО, 1997-" + DateTime.Now.Date.Year.ToString() + ". Все права защищены.";

            this.BackColor = Color.White;
        }
        public Form_updateProgress( string company, int yearstart, Image img)
        {
            InitializeComponent();

            pictureBox_Brand.Image = img;
            // For example, yearstart 2005 gives "2005-" followed by the current year.
            label_CopyRight.Text = " © " + company + " ООО, " + yearstart + "-" + DateTime.Now.Date.Year.ToString() + ". Все права защищены.";

            this.BackColor = Color.White;
        }

        public void Set_stepName( string _stepName)
        {
            label_stepName.Text = _stepName;
            // Update paints the new text now instead of waiting for the message loop.
            this.Update();
       }
        public void Set_stepInfo( string _stepInfo)
        {
            label_stepInfo.Text = _stepInfo;
            this.Update();
        }
        public void Set_ProgressBar( ProgressBarStyle STYLE, int MIN, int MAX, int STEP)
        {
            progressBar_update.Style = STYLE;
            progressBar_update.Minimum = MIN;
            progressBar_update.Maximum = MAX;
            // Resetting Value to MIN restarts the bar on every call.
            progressBar_update.Value   = MIN;
            progressBar_update.Step    = STEP;
            progressBar_update.Update();

            this.Update();
        }
        public void PerformStep()
        {
            // The bar adds Step and stops at Maximum. MIN 0, MAX 10, STEP 3 gives 3, 6, 9, then
            // 10.
            progressBar_update.PerformStep();
            progressBar_update.Update();

            this.Update();
        }
    }
}
