/*
 * Builds the version dialog entirely in code: an icon, the application name, a formatted version
 * line and one OK button, all at fixed pixel positions inside a 320 by 120 client area. The OK
 * button returns DialogResult.OK and is both the accept and the cancel button, so Enter, Escape
 * and a click all close the dialog the same way.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sony.SDScanUtility.Properties;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// バージョン情報ダイアログ
    /// </summary>
    public class AboutDlg : Form
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AboutDlg()
        {
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            Text = MultilingualResource.MultilingualResource.Menu_AboutVersion;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            BackColor = SystemColors.Window;
            ClientSize = new Size(320, 120);

            PictureBox iconPictureBox = new PictureBox();
            iconPictureBox.Image = Resources.ApplicationIcon.ToBitmap();
            iconPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            iconPictureBox.SetBounds(22, 22, 32, 32);

            Label nameLabel = new Label();
            nameLabel.AutoSize = true;
            nameLabel.Text = MultilingualResource.MultilingualResource.ApplicationName;
            nameLabel.Location = new Point(70, 22);

            Label versionLabel = new Label();
            versionLabel.AutoSize = true;
            // Application.ProductVersion fills the placeholder in the localized About_Version
            // format string.
            versionLabel.Text = string.Format(MultilingualResource.MultilingualResource.About_Version, Application.ProductVersion);
            versionLabel.Location = new Point(70, 44);

            Button okButton = new Button();
            okButton.Text = MultilingualResource.MultilingualResource.About_OKButton;
            okButton.DialogResult = DialogResult.OK;
            // The button is placed relative to the bottom-right corner. With the 320 by 120 client
            // size it sits at x 223, y 75, which leaves 22 pixels to the right and bottom edges
            // (223 + 75 = 298, 75 + 23 = 98).
            okButton.SetBounds(ClientSize.Width - 97, ClientSize.Height - 45, 75, 23);

            Controls.AddRange(new Control[] { iconPictureBox, nameLabel, versionLabel, okButton });
            AcceptButton = okButton;
            CancelButton = okButton;
        }
    }
}
