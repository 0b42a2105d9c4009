namespace UpdaterClient_DRAVAREL
{
    partial class frm_UpdateMessage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_UpdateMessage));
            this.panelSettings = new System.Windows.Forms.Panel();
            this.butDownloadUpdate = new System.Windows.Forms.Button();
            this.butCancelForVersion = new System.Windows.Forms.Button();
            this.checkBox_CancelMassages = new System.Windows.Forms.CheckBox();
            this.butMailToAdmin = new System.Windows.Forms.Button();
            this.butGoToSite = new System.Windows.Forms.Button();
            this.butClose = new System.Windows.Forms.Button();
            this.panelMessage = new System.Windows.Forms.Panel();
            this.richEditMailText = new DevExpress.XtraRichEdit.RichEditControl();
            this.lblMessage = new System.Windows.Forms.Label();
            this.panelSettings.SuspendLayout();
            this.panelMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelSettings
            // 
            this.panelSettings.Controls.Add(this.butDownloadUpdate);
            this.panelSettings.Controls.Add(this.butCancelForVersion);
            this.panelSettings.Controls.Add(this.checkBox_CancelMassages);
            this.panelSettings.Controls.Add(this.butMailToAdmin);
            this.panelSettings.Controls.Add(this.butGoToSite);
            this.panelSettings.Controls.Add(this.butClose);
            this.panelSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelSettings.Location = new System.Drawing.Point(0, 492);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Size = new System.Drawing.Size(1099, 35);
            this.panelSettings.TabIndex = 0;
            // 
            // butDownloadUpdate
            // 
            this.butDownloadUpdate.Location = new System.Drawing.Point(252, 6);
            this.butDownloadUpdate.Name = "butDownloadUpdate";
            this.butDownloadUpdate.Size = new System.Drawing.Size(137, 23);
            this.butDownloadUpdate.TabIndex = 6;
            this.butDownloadUpdate.Text = "Скачать обновление";
            this.butDownloadUpdate.UseVisualStyleBackColor = true;
            this.butDownloadUpdate.Click += new System.EventHandler(this.butDownloadUpdate_Click);
            // 
            // butCancelForVersion
            // 
            this.butCancelForVersion.Location = new System.Drawing.Point(722, 6);
            this.butCancelForVersion.Name = "butCancelForVersion";
            this.butCancelForVersion.Size = new System.Drawing.Size(75, 23);
            this.butCancelForVersion.TabIndex = 5;
            this.butCancelForVersion.Text = "Отложить";
            this.butCancelForVersion.UseVisualStyleBackColor = true;
            this.butCancelForVersion.Click += new System.EventHandler(this.butCancelForVersion_Click);
            // 
            // checkBox_CancelMassages
            // 
            this.checkBox_CancelMassages.AutoSize = true;
            this.checkBox_CancelMassages.Location = new System.Drawing.Point(3, 12);
            this.checkBox_CancelMassages.Name = "checkBox_CancelMassages";
            this.checkBox_CancelMassages.Size = new System.Drawing.Size(146, 17);
            this.checkBox_CancelMassages.TabIndex = 4;
            this.checkBox_CancelMassages.Text = "больше не показывать ";
            this.checkBox_CancelMassages.UseVisualStyleBackColor = true;
            this.checkBox_CancelMassages.CheckedChanged += new System.EventHandler(this.checkBox_CancelMassages_CheckedChanged);
            // 
            // butMailToAdmin
            // 
            this.butMailToAdmin.Location = new System.Drawing.Point(395, 6);
            this.butMailToAdmin.Name = "butMailToAdmin";
            this.butMailToAdmin.Size = new System.Drawing.Size(166, 23);
            this.butMailToAdmin.TabIndex = 2;
            this.butMailToAdmin.Text = "Сообщить администратору";
            this.butMailToAdmin.UseVisualStyleBackColor = true;
            this.butMailToAdmin.Click += new System.EventHandler(this.butMailToAdmin_Click);
            // 
            // butGoToSite
            // 
            this.butGoToSite.Location = new System.Drawing.Point(567, 6);
            this.butGoToSite.Name = "butGoToSite";
            this.butGoToSite.Size = new System.Drawing.Size(149, 23);
            this.butGoToSite.TabIndex = 1;
            this.butGoToSite.Text = "Перейти к обновлению";
            this.butGoToSite.UseVisualStyleBackColor = true;
            this.butGoToSite.Click += new System.EventHandler(this.butGoToSite_Click);
            // 
            // butClose
            // 
            this.butClose.Location = new System.Drawing.Point(1021, 6);
            this.butClose.Name = "butClose";
            this.butClose.Size = new System.Drawing.Size(75, 23);
            this.butClose.TabIndex = 0;
            this.butClose.Text = "Закрыть";
            this.butClose.UseVisualStyleBackColor = true;
            this.butClose.Click += new System.EventHandler(this.butClose_Click);
            // 
            // panelMessage
            // 
            this.panelMessage.Controls.Add(this.richEditMailText);
            this.panelMessage.Controls.Add(this.lblMessage);
            this.panelMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMessage.Location = new System.Drawing.Point(0, 0);
            this.panelMessage.Name = "panelMessage";
            this.panelMessage.Size = new System.Drawing.Size(1099, 492);
            this.panelMessage.TabIndex = 1;
            // 
            // richEditMailText
            // 
            this.richEditMailText.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.Simple;
            this.richEditMailText.Appearance.Text.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.richEditMailText.Appearance.Text.Options.UseFont = true;
            this.richEditMailText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richEditMailText.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.richEditMailText.LookAndFeel.UseDefaultLookAndFeel = false;
            this.richEditMailText.Location = new System.Drawing.Point(0, 73);
            this.richEditMailText.Name = "richEditMailText";
            this.richEditMailText.ReadOnly = true;
            this.richEditMailText.ShowCaretInReadOnly = false;
            this.richEditMailText.Size = new System.Drawing.Size(1099, 419);
            this.richEditMailText.TabIndex = 1;
            this.richEditMailText.Views.SimpleView.BackColor = System.Drawing.SystemColors.ScrollBar;
            // 
            // lblMessage
            // 
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblMessage.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMessage.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblMessage.Image = global::UpdaterClient_DRAVAREL.Properties.Resources.nvalogo;
            this.lblMessage.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblMessage.Location = new System.Drawing.Point(0, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(1099, 73);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frm_UpdateMessage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1099, 527);
            this.Controls.Add(this.panelMessage);
            this.Controls.Add(this.panelSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_UpdateMessage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Оповещение службы обновления";
            this.Load += new System.EventHandler(this.frm_UpdateMessage_Load);
            this.panelSettings.ResumeLayout(false);
            this.panelSettings.PerformLayout();
            this.panelMessage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelSettings;
        private System.Windows.Forms.Panel panelMessage;
        private DevExpress.XtraRichEdit.RichEditControl richEditMailText;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button butDownloadUpdate;
        private System.Windows.Forms.Button butCancelForVersion;
        private System.Windows.Forms.CheckBox checkBox_CancelMassages;
        private System.Windows.Forms.Button butMailToAdmin;
        private System.Windows.Forms.Button butGoToSite;
        private System.Windows.Forms.Button butClose;
    }
}
