namespace Sony.SDScanUtility
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.DriveNameLabel = new System.Windows.Forms.Label();
            this.ModelNameLabel = new System.Windows.Forms.Label();
            this.ModelNameTextLabel = new System.Windows.Forms.Label();
            this.CloseButton = new System.Windows.Forms.Button();
            this.StartButton = new System.Windows.Forms.Button();
            this.MediaStatusRichTextBox = new System.Windows.Forms.RichTextBox();
            this.MediaStatusPictureBox = new System.Windows.Forms.PictureBox();
            this.DriveListComboBox = new System.Windows.Forms.ComboBox();
            this.AutomaticNotificationCheckBox = new System.Windows.Forms.CheckBox();
            this.MainMenuStrip = new System.Windows.Forms.MenuStrip();
            ((System.ComponentModel.ISupportInitialize)(this.MediaStatusPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // DriveNameLabel
            // 
            this.DriveNameLabel.AutoSize = true;
            this.DriveNameLabel.Location = new System.Drawing.Point(23, 39);
            this.DriveNameLabel.Name = "DriveNameLabel";
            this.DriveNameLabel.Size = new System.Drawing.Size(35, 12);
            this.DriveNameLabel.TabIndex = 1;
            this.DriveNameLabel.Text = "label1";
            // 
            // ModelNameLabel
            // 
            this.ModelNameLabel.AutoSize = true;
            this.ModelNameLabel.Location = new System.Drawing.Point(252, 39);
            this.ModelNameLabel.Name = "ModelNameLabel";
            this.ModelNameLabel.Size = new System.Drawing.Size(35, 12);
            this.ModelNameLabel.TabIndex = 3;
            this.ModelNameLabel.Text = "label2";
            // 
            // ModelNameTextLabel
            // 
            this.ModelNameTextLabel.AutoSize = true;
            this.ModelNameTextLabel.Location = new System.Drawing.Point(350, 39);
            this.ModelNameTextLabel.Name = "ModelNameTextLabel";
            this.ModelNameTextLabel.Size = new System.Drawing.Size(35, 12);
            this.ModelNameTextLabel.TabIndex = 4;
            this.ModelNameTextLabel.Text = "label3";
            // 
            // CloseButton
            // 
            this.CloseButton.Location = new System.Drawing.Point(167, 154);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(75, 23);
            this.CloseButton.TabIndex = 8;
            this.CloseButton.Text = "button1";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // StartButton
            // 
            this.StartButton.Location = new System.Drawing.Point(25, 71);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(60, 30);
            this.StartButton.TabIndex = 5;
            this.StartButton.UseVisualStyleBackColor = true;
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // MediaStatusRichTextBox
            // 
            this.MediaStatusRichTextBox.Location = new System.Drawing.Point(125, 71);
            this.MediaStatusRichTextBox.Name = "MediaStatusRichTextBox";
            this.MediaStatusRichTextBox.ReadOnly = true;
            this.MediaStatusRichTextBox.Size = new System.Drawing.Size(260, 30);
            this.MediaStatusRichTextBox.TabIndex = 6;
            this.MediaStatusRichTextBox.Text = "";
            // 
            // MediaStatusPictureBox
            // 
            this.MediaStatusPictureBox.Location = new System.Drawing.Point(407, 71);
            this.MediaStatusPictureBox.Name = "MediaStatusPictureBox";
            this.MediaStatusPictureBox.Size = new System.Drawing.Size(54, 54);
            this.MediaStatusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.MediaStatusPictureBox.TabIndex = 6;
            this.MediaStatusPictureBox.TabStop = false;
            // 
            // DriveListComboBox
            // 
            this.DriveListComboBox.FormattingEnabled = true;
            this.DriveListComboBox.Location = new System.Drawing.Point(103, 39);
            this.DriveListComboBox.Name = "DriveListComboBox";
            this.DriveListComboBox.Size = new System.Drawing.Size(72, 20);
            this.DriveListComboBox.TabIndex = 2;
            this.DriveListComboBox.SelectedIndexChanged += new System.EventHandler(this.DriveListComboBox_SelectedIndexChanged);
            // 
            // AutomaticNotificationCheckBox
            // 
            this.AutomaticNotificationCheckBox.AutoSize = true;
            this.AutomaticNotificationCheckBox.Location = new System.Drawing.Point(25, 107);
            this.AutomaticNotificationCheckBox.Name = "AutomaticNotificationCheckBox";
            this.AutomaticNotificationCheckBox.Size = new System.Drawing.Size(80, 16);
            this.AutomaticNotificationCheckBox.TabIndex = 7;
            this.AutomaticNotificationCheckBox.Text = "checkBox1";
            this.AutomaticNotificationCheckBox.UseVisualStyleBackColor = true;
            this.AutomaticNotificationCheckBox.CheckedChanged += new System.EventHandler(this.AutomaticNotificationCheckBox_CheckedChanged);
            // 
            // MainMenuStrip
            // 
            this.MainMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.MainMenuStrip.Name = "MainMenuStrip";
            this.MainMenuStrip.Size = new System.Drawing.Size(488, 24);
            this.MainMenuStrip.TabIndex = 0;
            this.MainMenuStrip.Text = "menuStrip1";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 213);
            this.Controls.Add(this.AutomaticNotificationCheckBox);
            this.Controls.Add(this.DriveListComboBox);
            this.Controls.Add(this.MediaStatusPictureBox);
            this.Controls.Add(this.MediaStatusRichTextBox);
            this.Controls.Add(this.StartButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.ModelNameTextLabel);
            this.Controls.Add(this.ModelNameLabel);
            this.Controls.Add(this.DriveNameLabel);
            this.Controls.Add(this.MainMenuStrip);
            this.Name = "MainForm";
            this.Text = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.MediaStatusPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label DriveNameLabel;
        private System.Windows.Forms.Label ModelNameLabel;
        private System.Windows.Forms.Label ModelNameTextLabel;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Button StartButton;
        private System.Windows.Forms.RichTextBox MediaStatusRichTextBox;
        private System.Windows.Forms.PictureBox MediaStatusPictureBox;
        private System.Windows.Forms.ComboBox DriveListComboBox;
        private System.Windows.Forms.CheckBox AutomaticNotificationCheckBox;
        private new System.Windows.Forms.MenuStrip MainMenuStrip;
    }
}
