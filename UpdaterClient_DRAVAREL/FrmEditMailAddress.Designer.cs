namespace UpdaterClient_DRAVAREL
{
    public partial class FrmEditMailAddress
    {
        /// <summary>
        /// Контейнер компонентов.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        /// <param name="disposing">Освобождать управляемые ресурсы.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация элементов окна.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelMailAddress = new System.Windows.Forms.Label();
            this.textBoxMailAddress = new System.Windows.Forms.TextBox();
            this.butOK = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelMailAddress
            // 
            this.labelMailAddress.AutoSize = true;
            this.labelMailAddress.Location = new System.Drawing.Point(12, 12);
            this.labelMailAddress.Name = "labelMailAddress";
            this.labelMailAddress.Size = new System.Drawing.Size(229, 13);
            this.labelMailAddress.TabIndex = 0;
            this.labelMailAddress.Text = "Адрес электронной почты администратора:";
            // 
            // textBoxMailAddress
            // 
            this.textBoxMailAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxMailAddress.Location = new System.Drawing.Point(12, 32);
            this.textBoxMailAddress.Name = "textBoxMailAddress";
            this.textBoxMailAddress.Size = new System.Drawing.Size(360, 20);
            this.textBoxMailAddress.TabIndex = 1;
            // 
            // butOK
            // 
            this.butOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.butOK.Location = new System.Drawing.Point(216, 64);
            this.butOK.Name = "butOK";
            this.butOK.Size = new System.Drawing.Size(75, 23);
            this.butOK.TabIndex = 2;
            this.butOK.Text = "OK";
            // 
            // butCancel
            // 
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.Location = new System.Drawing.Point(297, 64);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(75, 23);
            this.butCancel.TabIndex = 3;
            this.butCancel.Text = "Отмена";
            // 
            // FrmEditMailAddress
            // 
            this.AcceptButton = this.butOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ClientSize = new System.Drawing.Size(384, 99);
            this.Controls.Add(this.labelMailAddress);
            this.Controls.Add(this.textBoxMailAddress);
            this.Controls.Add(this.butOK);
            this.Controls.Add(this.butCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmEditMailAddress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Письмо администратору";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Подпись поля адреса.
        /// </summary>
        private System.Windows.Forms.Label labelMailAddress;

        /// <summary>
        /// Поле ввода адреса.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxMailAddress;

        /// <summary>
        /// Кнопка подтверждения.
        /// </summary>
        private System.Windows.Forms.Button butOK;

        /// <summary>
        /// Кнопка отмены.
        /// </summary>
        private System.Windows.Forms.Button butCancel;
    }
}
