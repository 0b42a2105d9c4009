namespace FenvaVik
{
    partial class Form_updateProgress
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof(Form_updateProgress));
            this.progressBar_update = new System.Windows.Forms.ProgressBar();
            this.label_stepInfo = new System.Windows.Forms.Label();
            this.pictureBox_Brand = new System.Windows.Forms.PictureBox();
            this.label_CopyRight = new System.Windows.Forms.Label();
            this.label_stepName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Brand)).BeginInit();
            this.SuspendLayout();
            // 
            // progressBar_update
            // 
            this.progressBar_update.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar_update.Location = new System.Drawing.Point( 0, 328);
            this.progressBar_update.Name = "progressBar_update";
            this.progressBar_update.Size = new System.Drawing.Size( 447, 17);
            this.progressBar_update.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_update.TabIndex = 1;
            // 
            // label_stepInfo
            // 
            this.label_stepInfo.AutoSize = true;
            this.label_stepInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label_stepInfo.Font = new System.Drawing.Font(
                "Arial", 9.75F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label_stepInfo.ForeColor = System.Drawing.Color.DarkBlue;
            this.label_stepInfo.Location = new System.Drawing.Point( 0, 312);
            this.label_stepInfo.Name = "label_stepInfo";
            this.label_stepInfo.Size = new System.Drawing.Size( 172, 16);
            this.label_stepInfo.TabIndex = 2;
            this.label_stepInfo.Text = "детали этапа обновления...";
            // 
            // pictureBox_Brand
            // 
            this.pictureBox_Brand.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox_Brand.Location = new System.Drawing.Point( 0, 0);
            this.pictureBox_Brand.Name = "pictureBox_Brand";
            this.pictureBox_Brand.Size = new System.Drawing.Size( 447, 268);
            this.pictureBox_Brand.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox_Brand.TabIndex = 3;
            this.pictureBox_Brand.TabStop = false;
            // 
            // label_CopyRight
            // 
            this.label_CopyRight.AutoSize = true;
            this.label_CopyRight.Dock = System.Windows.Forms.DockStyle.Top;
            this.label_CopyRight.Location = new System.Drawing.Point( 0, 268);
            this.label_CopyRight.Margin = new System.Windows.Forms.Padding(0);
            this.label_CopyRight.Name = "label_CopyRight";
            this.label_CopyRight.Size = new System.Drawing.Size( 287, 13);
            this.label_CopyRight.TabIndex = 12;
            this.label_CopyRight.Text = "© Альфа-Софт ООО, YYYY-YYYY. Все права защищены.";
            this.label_CopyRight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_stepName
            // 
            this.label_stepName.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label_stepName.Font = new System.Drawing.Font(
                "Arial", 9.75F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label_stepName.ForeColor = System.Drawing.Color.DarkBlue;
            this.label_stepName.Location = new System.Drawing.Point( 0, 285);
            this.label_stepName.Name = "label_stepName";
            this.label_stepName.Size = new System.Drawing.Size( 447, 27);
            this.label_stepName.TabIndex = 13;
            this.label_stepName.Text = "этап обновления...";
            this.label_stepName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Form_updateProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size( 447, 345);
            this.ControlBox = false;
            this.Controls.Add(this.label_stepName);
            this.Controls.Add(this.label_CopyRight);
            this.Controls.Add(this.pictureBox_Brand);
            this.Controls.Add(this.label_stepInfo);
            this.Controls.Add(this.progressBar_update);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_updateProgress";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Обновление программы";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Brand)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar_update;
        private System.Windows.Forms.Label label_stepInfo;
        private System.Windows.Forms.PictureBox pictureBox_Brand;
        private System.Windows.Forms.Label label_CopyRight;
        private System.Windows.Forms.Label label_stepName;
    }
}
