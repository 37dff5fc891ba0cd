/*
 * Drives the main window, where the user picks a drive, checks the media in it and switches popup
 * and auto-update settings, each saved through SettingUtil.CurrentSetting. The constructor sets
 * the font, builds the designer controls and fills in the localized texts. Load then fills the
 * drive list, builds the menu, lays out the controls from their measured sizes and applies the
 * saved settings, in that order. Choosing a drive or pressing Start saves the choice and starts a
 * media check. UpdateDriveList and UpdateMediaInformation are public and marshal onto the UI
 * thread, so other threads can refresh the display, and IsProgress tells the controller when the
 * form is busy.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using Sony.SDScanUtility.Properties;
using Sony.SDScanUtility.MultilingualResource;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// メインフォームクラス
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainForm()
        {
            // Set before InitializeComponent so that the designer-built controls, which set no
            // font of their own, inherit this one.
            this.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));

            InitializeComponent();

            // Stays true until Load finishes, so GetStatus reports the form as in progress while
            // it is still being set up.
            IsProgress = true;

            // Runs after InitializeComponent because it sets properties on the controls created
            // there.
            FormInitialization();
        }

        #region Event

        /// <summary>
        /// 終了イベント
        /// </summary>
        /// <param name="sender">サンダー</param>
        /// <param name="e">フォームクローズイベント引数</param>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Loadイベント
        /// </summary>
        /// <param name="sender">サンダー</param>
        /// <param name="e">イベント引数</param>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Every later step of Load reads CurrentSetting.User, so without settings the
            // application shows an error and exits instead of building the form.
            if (SettingUtil.CurrentSetting == null)
            {
                MessageBox.Show(MultilingualResource.MultilingualResource.ErrMsgUnexpected, MultilingualResource.MultilingualResource.ApplicationName);
                System.Windows.Forms.Application.Exit();
                return;
            }

            // The order matters: SetCurrentSetting searches the drive list for the saved letter,
            // so the list must be built first, and SetMenuItem reads AutoUpdateCheck, which the
            // null check above guards.
            InitializeDriveList();
            SetMenuItem();
            // Layout runs after SetString (called from the constructor) has given the AutoSize
            // labels and the check box their final text, because their measured widths and heights
            // drive every position.
            SetPositionAndSize();
            SetCurrentSetting();

            IsProgress = false;
        }

        /// <summary>
        /// Shownイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ドライブリスト選択イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void DriveListComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Marks the form busy for GetStatus during the whole save-and-check sequence; the
            // catch below lets the reset at the end be reached even when a step throws.
            IsProgress = true;

            // UpdateDriveList(false) rebuilds the list without redrawing the cached media
            // resource, because MediaCheck(true) then fetches fresh information for the new drive;
            // the rebuild detaches this handler, so it does not re-enter itself.
            try
            {
                // 無効化
                SetEnabled(false);
                // 設定ファイルを更新
                SettingUtil.CurrentSetting.User.Drive = ((ComboBoxItem)DriveListComboBox.SelectedItem).DriveLettar;
                // The letter is saved before MediaCheck because MediaCheck(true) takes the drive
                // from the settings, not from the combo box; the DropDownList style makes the
                // selected item one of the ComboBoxItem entries.
                SettingUtil.SaveSetting(SettingUtil.CurrentSetting);
                // 通知アイコンを消す
                HideFormController.Instance.ShowBalloonTip("");

                // ドライブリスト更新
                UpdateDriveList(false);

                // ドライブチェック
                MediaCheck(true);
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in SelectedIndexChanged event.");
                TraceLib.Error(exp);
            }
            finally
            {
                // Re-enabled in finally so that a failed save or check cannot leave the Start
                // button and drive list locked.
                SetEnabled(true);
            }

            IsProgress = false;
        }

        /// <summary>
        /// Startボタンクリックイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void StartButton_Click(object sender, EventArgs e)
        {
            IsProgress = true;

            // Rechecks the drive already stored in settings; nothing is saved here.
            try
            {
                // 無効化
                SetEnabled(false);
                // ドライブチェック
                MediaCheck(true);
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in start button click event.");
                TraceLib.Error(exp);
            }
            finally
            {
                SetEnabled(true);
            }

            IsProgress = false;
        }

        /// <summary>
        /// 操作ボタン等の有効・無効状態の設定
        /// </summary>
        /// <param name="value">有効にするならtrue、無効にするならfalse</param>
        private void SetEnabled(bool value)
        {
            try
            {
                // Only the Start button and the drive list are locked during a check; the Close
                // button, the check box and the menu stay usable.
                StartButton.Enabled = value;
                DriveListComboBox.Enabled = value;
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in start button enable event.");
                TraceLib.Error(exp);
            }
        }

        /// <summary>
        /// 閉じるボタンクリックイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void CloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Close raises FormClosing and disposes this modeless form; the controller then
                // treats it as gone and builds a new one the next time it is shown.
                this.Close();
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in close button click event.");
                TraceLib.Error(exp);
            }
        }

        /// <summary>
        /// 自動通報CheckBoxチェック状態変更イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void AutomaticNotificationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // 設定を保存
                SettingUtil.CurrentSetting.User.Popup = AutomaticNotificationCheckBox.Checked;
                // Saved at once on every toggle; SetCurrentSetting detaches this handler while it
                // loads the stored value, so startup does not write it back.
                SettingUtil.SaveSetting(SettingUtil.CurrentSetting);
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in CheckedChanged event.");
                TraceLib.Error(exp);
            }
        }

        /// <summary>
        /// 終了メニュー選択イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Ends the whole application, not only this window as the Close button does.
                Application.Exit();
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in exit event.");
                TraceLib.Error(exp);
            }
        }

        /// <summary>
        /// ヘルプメニュー選択イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void howtouseMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The help file path comes from the localized resources and is resolved against
                // the executable's folder.
                Help.ShowHelp(this, Application.StartupPath + "\\" + MultilingualResource.MultilingualResource.HelpFilePath);
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in help event.");
                TraceLib.Error(exp);
            }
        }

        /// <summary>
        /// 「更新確認」メニュー選択イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void manualupdateMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // 手動アップデート
                UpdateController.Instance.ManualUpdateStart(this);
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in manual update event.");
                TraceLib.Error(exp);
            }
        }

        /// <summary>
        /// 「自動更新確認」メニュー選択イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void autoupdateMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // 自動更新確認の有無を保存
                SettingUtil.CurrentSetting.User.AutoUpdateCheck = ((ToolStripMenuItem)sender).Checked;
                // With CheckOnClick set, the item toggles Checked before Click is raised, so the
                // sender already holds the new state that is stored here.
                SettingUtil.SaveSetting(SettingUtil.CurrentSetting);
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in automatic update event.");
                TraceLib.Error(exp);
            }
        }

        /// <summary>
        /// バージョンメニュー選択イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The using block disposes the About dialog once the modal ShowDialog returns;
                // CenterParent places it over this form.
                using (AboutDlg dlg = new AboutDlg())
                {
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    dlg.ShowDialog(this);
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in version event.");
                TraceLib.Error(exp);
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// 初期化
        /// </summary>
        private void FormInitialization()
        {
            // A fixed dialog border with no maximize or minimize button keeps the user from
            // changing the size that SetPositionAndSize computes.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterScreen;

            BackColor = SystemColors.Window;

            MaximizeBox = false;
            MinimizeBox = false;

            Icon = Resources.ApplicationIcon;

            DriveNameLabel.BackColor = SystemColors.Window;

            // DropDownList stops the user from typing, so every selection is a ComboBoxItem added
            // by the drive list code.
            DriveListComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            ModelNameLabel.BackColor = SystemColors.Window;

            ModelNameTextLabel.BackColor = SystemColors.Window;

            // Stays disabled until SetCurrentSetting finds a saved drive, since a check needs a
            // drive letter.
            StartButton.Enabled = false;

            MediaStatusRichTextBox.BackColor = SystemColors.Window;
            MediaStatusRichTextBox.ReadOnly = true;

            // Starts with the not-inserted image and the red default message from SetString until
            // the first media result replaces both.
            MediaStatusPictureBox.Image = Resources.Image_NotInserted;

            SetString();
        }

        /// <summary>
        /// 位置とサイズの設定
        /// </summary>
        private void SetPositionAndSize()
        {
            // The layout uses 22-pixel gaps at the edges and between rows, and 15-pixel gaps
            // between controls in a row.
            int x = 22;      // スタート位置
            int y = MainMenuStrip.Bottom + 22;      // スタート位置

            // The content width is the localized minimum, widened if the check box text is longer;
            // for example, MainFormWidth 420 with an 80-wide check box gives 420.
            int width = AutomaticNotificationCheckBox.Width < MultilingualUtility.MainFormWidth ? MultilingualUtility.MainFormWidth : AutomaticNotificationCheckBox.Width;

            StartButton.Width = MultilingualUtility.StartButtonWidth;

            // The left column is as wide as the wider of the drive label and the Start button, so
            // the second column starts after whichever is longer.
            int lwidth = Math.Max(DriveNameLabel.Width, StartButton.Width);

            DriveNameLabel.Left = x;
            StartButton.Left = x;
            AutomaticNotificationCheckBox.Left = x;

            // With a 60-wide Start button and a 35-wide label, the second column starts at 22 + 60
            // + 15 = 97.
            DriveListComboBox.Left = x + lwidth + 15; // ボタン間隔
            MediaStatusRichTextBox.Left = x + lwidth + 15; // ボタン間隔

            // Sized so that the picture box ends exactly at x + width. With width 420, button 60,
            // picture 54 and a narrower label: 420 - 60 - 15 - 54 - 15 = 276, so the box spans 97
            // to 373 and the picture 388 to 442 = 22 + 420. If the label is 20 wider than the
            // button, the left shift and this subtraction both grow by 20, and the right edge
            // stays in place.
            MediaStatusRichTextBox.Width = width - StartButton.Width - 15 - MediaStatusPictureBox.Width - 15 - (DriveNameLabel.Width > StartButton.Width ? DriveNameLabel.Width - StartButton.Width : 0);

            // The model labels follow the combo box, so they move with the left column width.
            ModelNameLabel.Left = DriveListComboBox.Right + 22;
            ModelNameTextLabel.Left = ModelNameLabel.Right + 15;

            MediaStatusPictureBox.Left = MediaStatusRichTextBox.Right + 15; // ボタン間隔

            // Centers the Close button in the content area; with width 420 and a 75-wide button it
            // sits at 22 + 210 - 37 = 195, using integer division.
            CloseButton.Left = x + width / 2 - CloseButton.Width / 2;

            // The first row is as tall as its tallest control; the branches below pin that control
            // to y and center the others inside its height.
            int height = Math.Max(Math.Max(DriveNameLabel.Height, DriveListComboBox.Height), Math.Max(ModelNameLabel.Height, ModelNameTextLabel.Height));

            // When several controls share the maximum height, the first matching branch is taken;
            // the offsets for the equal ones are zero either way.
            if (height == DriveNameLabel.Height)
            {
                DriveNameLabel.Top = y;
                DriveListComboBox.Top = y + (DriveNameLabel.Height - DriveListComboBox.Height) / 2;
                ModelNameLabel.Top = y + (DriveNameLabel.Height - ModelNameLabel.Height) / 2;
                ModelNameTextLabel.Top = y + (DriveNameLabel.Height - ModelNameTextLabel.Height) / 2;

                y += DriveNameLabel.Height;
            }
            else if (height == DriveListComboBox.Height)
            {
                // For example, a 20-high combo box with a 12-high label takes this branch, and the
                // label's top becomes y + (20 - 12) / 2 = y + 4.
                DriveNameLabel.Top = y + (DriveListComboBox.Height - DriveNameLabel.Height) / 2;
                DriveListComboBox.Top = y;
                ModelNameLabel.Top = y + (DriveListComboBox.Height - ModelNameLabel.Height) / 2;
                ModelNameTextLabel.Top = y + (DriveListComboBox.Height - ModelNameTextLabel.Height) / 2;

                y += DriveListComboBox.Height;
            }
            else if (height == ModelNameLabel.Height)
            {
                DriveNameLabel.Top = y + (ModelNameLabel.Height - DriveNameLabel.Height) / 2;
                DriveListComboBox.Top = y + (ModelNameLabel.Height - DriveListComboBox.Height) / 2;
                ModelNameLabel.Top = y;
                ModelNameTextLabel.Top = y + (ModelNameLabel.Height - ModelNameTextLabel.Height) / 2;

                y += ModelNameLabel.Height;
            }
            else
            {
                DriveNameLabel.Top = y + (ModelNameTextLabel.Height - DriveNameLabel.Height) / 2;
                DriveListComboBox.Top = y + (ModelNameTextLabel.Height - DriveListComboBox.Height) / 2;
                ModelNameLabel.Top = y + (ModelNameTextLabel.Height - ModelNameLabel.Height) / 2;
                ModelNameTextLabel.Top = y;

                y += ModelNameTextLabel.Height;
            }

            y += 22;

            StartButton.Top = y;
            MediaStatusRichTextBox.Top = y;
            // The Start button is stretched to the status box's height so the two line up in the
            // second row.
            StartButton.Height = MediaStatusRichTextBox.Height;

            // Centers the taller picture box on the status row; with heights 54 and 30 it starts
            // (54 - 30) / 2 = 12 pixels above the row.
            MediaStatusPictureBox.Top = y - (MediaStatusPictureBox.Height - MediaStatusRichTextBox.Height) / 2;

            y += MediaStatusRichTextBox.Height;
            y += 22;

            AutomaticNotificationCheckBox.Top = y;
            y += AutomaticNotificationCheckBox.Height;
            y += 22;

            CloseButton.Top = y;
            y += CloseButton.Height;
            y += 22;

            // The width adds the 22-pixel margins on both sides; the height is the running y,
            // which already includes the bottom margin.
            int formWidth = 22 + width + 22;
            int formHeight = y;

            ClientSize = new Size(formWidth, formHeight);

            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// 文字の設定
        /// </summary>
        private void SetString()
        {
            // MainForm
            Text = MultilingualResource.MultilingualResource.ApplicationName;

            DriveNameLabel.Text = MultilingualResource.MultilingualResource.Main_DriveName;
            ModelNameLabel.Text = MultilingualResource.MultilingualResource.Main_ModelName;
            // Left empty here and filled later by UpdateMediaInformationCore.
            ModelNameTextLabel.Text = string.Empty;

            StartButton.Text = MultilingualResource.MultilingualResource.Main_StartButton;
            MediaStatusRichTextBox.Text = MultilingualResource.MultilingualResource.Main_StatusDefault;
            // Red marks the no-drive state; UpdateMediaInformationCore switches to black once a
            // drive is saved.
            MediaStatusRichTextBox.ForeColor = Color.Red;
            AutomaticNotificationCheckBox.Text = MultilingualResource.MultilingualResource.Main_AutoPopup;
            CloseButton.Text = MultilingualResource.MultilingualResource.Main_CloseButton;

        }

        /// <summary>
        /// メニューの設定
        /// </summary>
        private void SetMenuItem()
        {
            // ファイル
            ToolStripMenuItem fileMenu = new ToolStripMenuItem();
            // The menu is built in code, so its Click handlers are attached here rather than in
            // the designer.
            fileMenu.Text = MultilingualResource.MultilingualResource.Menu_File;
            MainMenuStrip.Items.Add(fileMenu);
            
            ToolStripMenuItem exitItem = new ToolStripMenuItem();
            exitItem.Text = MultilingualResource.MultilingualResource.Menu_Exit;
            exitItem.Click += new EventHandler(exitMenuItem_Click);
            fileMenu.DropDownItems.Add(exitItem);

            // アップデート
            ToolStripMenuItem updateMenu = new ToolStripMenuItem();
            updateMenu.Text = MultilingualResource.MultilingualResource.Munu_Update;
            MainMenuStrip.Items.Add(updateMenu);

            ToolStripMenuItem manualupdateItem = new ToolStripMenuItem();
            manualupdateItem.Text = MultilingualResource.MultilingualResource.Menu_CheckUpdate;
            manualupdateItem.Click += new EventHandler(manualupdateMenuItem_Click);
            updateMenu.DropDownItems.Add(manualupdateItem);

            updateMenu.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem autoupdateItem = new ToolStripMenuItem();
            autoupdateItem.Text = MultilingualResource.MultilingualResource.Menu_AutoUpdateCheckSetting;
            // The initial check state comes from the settings, which is why this runs only after
            // Load's null check.
            autoupdateItem.Checked = SettingUtil.CurrentSetting.User.AutoUpdateCheck;
            autoupdateItem.CheckOnClick = true;
            autoupdateItem.Click += new EventHandler(autoupdateMenuItem_Click);
            updateMenu.DropDownItems.Add(autoupdateItem);

            // ヘルプ
            ToolStripMenuItem helpMenu = new ToolStripMenuItem();
            helpMenu.Text = MultilingualResource.MultilingualResource.Menu_Help;
            MainMenuStrip.Items.Add(helpMenu);

            ToolStripMenuItem howtouseItem = new ToolStripMenuItem();
            howtouseItem.Text = MultilingualResource.MultilingualResource.Menu_HowToUse;
            howtouseItem.Click += new EventHandler(howtouseMenuItem_Click);
            helpMenu.DropDownItems.Add(howtouseItem);

            // バージョン情報
            ToolStripMenuItem aboutMenu = new ToolStripMenuItem();
            aboutMenu.Text = MultilingualResource.MultilingualResource.Menu_Version;
            MainMenuStrip.Items.Add(aboutMenu);
            
            ToolStripMenuItem aboutVersionMenu = new ToolStripMenuItem();
            aboutVersionMenu.Text = MultilingualResource.MultilingualResource.Menu_AboutVersion;
            aboutVersionMenu.Click += new EventHandler(aboutMenuItem_Click);
            aboutMenu.DropDownItems.Add(aboutVersionMenu);
        }

        /// <summary>
        /// ドライブリストの初期化
        /// </summary>
        private void InitializeDriveList()
        {
            // Once the saved letter has been matched or inserted, isTaget stops further
            // comparisons, so its entry is added only once.
            bool isTaget = false;

            DriveListComboBox.Items.Clear();

            DriveInfo[] drives = System.IO.DriveInfo.GetDrives();

            foreach (DriveInfo drive in drives)
            {
                // Keeps the saved drive in the list even when it is missing now, at its
                // alphabetical place. For drives C:, D: and F: with E saved, C and D do not match,
                // then E < F inserts E: before F:, giving C:, D:, E:, F:.
                if (SettingUtil.CurrentSetting.User.Drive != string.Empty && !isTaget)
                {
                    if (SettingUtil.CurrentSetting.User.Drive == drive.Name[0].ToString())
                    {
                        isTaget = true;
                    }
                    else if (SettingUtil.CurrentSetting.User.Drive[0] < drive.Name[0])
                    {
                        isTaget = true;
                        DriveListComboBox.Items.Add(new ComboBoxItem(SettingUtil.CurrentSetting.User.Drive + ":", SettingUtil.CurrentSetting.User.Drive));
                    }
                }

                // The display text drops the trailing backslash (C:\ becomes C:), and the key is
                // the single letter C, the same form that is stored in settings.
                DriveListComboBox.Items.Add(new ComboBoxItem(drive.Name.TrimEnd(new char[] { '\\' }), drive.Name[0].ToString()));
            }

            // A saved letter later than every present drive, such as Z, is appended at the end.
            if (SettingUtil.CurrentSetting.User.Drive != string.Empty && !isTaget)
            {
                DriveListComboBox.Items.Add(new ComboBoxItem(SettingUtil.CurrentSetting.User.Drive + ":", SettingUtil.CurrentSetting.User.Drive));
            }
        }

        /// <summary>
        /// 設定の読み込み
        /// </summary>
        private void SetCurrentSetting()
        {
            // InitializeDriveList puts in an entry for any non-empty saved letter, so this search
            // finds it.
            if (SettingUtil.CurrentSetting.User.Drive != string.Empty)
            {
                int index = 0;

                foreach (var item in DriveListComboBox.Items)
                {
                    if (((ComboBoxItem)item).DriveLettar == SettingUtil.CurrentSetting.User.Drive)
                    {
                        // The handler is detached so that selecting the stored drive during Load
                        // does not save it again or start a progress check.
                        DriveListComboBox.SelectedIndexChanged -= new EventHandler(DriveListComboBox_SelectedIndexChanged);
                        DriveListComboBox.SelectedIndex = index;
                        DriveListComboBox.SelectedIndexChanged += new EventHandler(DriveListComboBox_SelectedIndexChanged);
                        // recheck false only redraws from GetMediaInformationResource, without
                        // starting a new scan.
                        MediaCheck(false);
                        break;
                    }
                    index++;
                }

                // Start is enabled only once a drive is saved, because a check reads that letter.
                StartButton.Enabled = true;
            }
            else
            {
                // With no saved drive nothing is selected, but the current media resource is still
                // shown.
                MediaCheck(false);
            }

            // Detached for the same reason as the drive list: loading the stored value must not
            // save it again.
            AutomaticNotificationCheckBox.CheckedChanged -= new EventHandler(AutomaticNotificationCheckBox_CheckedChanged);
            AutomaticNotificationCheckBox.Checked = SettingUtil.CurrentSetting.User.Popup;
            AutomaticNotificationCheckBox.CheckedChanged += new EventHandler(AutomaticNotificationCheckBox_CheckedChanged);
        }

        /// <summary>
        /// メディアの確認
        /// </summary>
        /// <param name="recheck">再取得する場合はtrue</param>
        private void MediaCheck(bool recheck = true)
        {
            // The false path only redraws; the true path starts RunWithProgress for the saved
            // drive and passes this form along.
            if (!recheck)
            {
                var resource = MediaInformationUtil.Instance.GetMediaInformationResource();
                UpdateMediaInformation(resource);
                return;
            }

            MediaInformationUtil.Instance.RunWithProgress(SettingUtil.CurrentSetting.User.Drive, this);
        }


        #endregion
        /// <summary>
        /// Set in the constructor and around the drive-change and Start handlers, and cleared when
        /// they finish; MainFormController.GetStatus reads it, and only this class can set it.
        /// </summary>
        public bool IsProgress
        {
            get;
            private set;
        }

        public void UpdateDriveList(bool resourceUopdate = true)
        {
            // Invoke runs this same method on the UI thread and blocks the caller until it
            // finishes, which lets other threads call it.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<bool>(UpdateDriveList), resourceUopdate);
                return;
            }

            try
            {
                // Failures are logged here and not passed back to the caller.
                UpdateDriveListCore(resourceUopdate);
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in drive list update.");
                TraceLib.Error(exp);
            }
        }

        private void UpdateDriveListCore(bool resourceUopdate = true)
        {
            // The handler is detached while the list is cleared and reselected; otherwise these
            // selection changes could raise it, and because that handler calls UpdateDriveList
            // itself, it would save and recheck again.
            DriveListComboBox.SelectedIndexChanged -= new EventHandler(DriveListComboBox_SelectedIndexChanged);

            DriveListComboBox.Items.Clear();

            // index counts the items added so far, so it equals each new item's position;
            // selectedIndex records the saved drive's position and stays -1 if there is none.
            int index = 0;
            int selectedIndex = -1;

            bool isTaget = false;

            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (SettingUtil.CurrentSetting.User.Drive != string.Empty && !isTaget)
                {
                    if (SettingUtil.CurrentSetting.User.Drive == drive.Name[0].ToString())
                    {
                        isTaget = true;
                    }
                    else if (SettingUtil.CurrentSetting.User.Drive[0] < drive.Name[0])
                    {
                        isTaget = true;
                        DriveListComboBox.Items.Add(new ComboBoxItem(SettingUtil.CurrentSetting.User.Drive + ":", SettingUtil.CurrentSetting.User.Drive));
                        // Same insertion as InitializeDriveList; with C:, D: and F: present and E
                        // saved, E: lands at position 2 and F: at 3.
                        selectedIndex = index;
                        index++;
                    }
                }

                var info = new ComboBoxItem(drive.Name.TrimEnd(new char[] { '\\' }), drive.Name[0].ToString());
                DriveListComboBox.Items.Add(info);

                if (info.DriveLettar == SettingUtil.CurrentSetting.User.Drive)
                {
                    selectedIndex = index;
                }

                index++;
            }

            // An appended entry gets position index, which by now equals the number of items
            // already added.
            if (SettingUtil.CurrentSetting.User.Drive != string.Empty && !isTaget)
            {
                DriveListComboBox.Items.Add(new ComboBoxItem(SettingUtil.CurrentSetting.User.Drive + ":", SettingUtil.CurrentSetting.User.Drive));
                selectedIndex = index;
            }

            // With no saved drive, the cleared list is left without a selection.
            if (SettingUtil.CurrentSetting.User.Drive != string.Empty)
            {
                DriveListComboBox.SelectedIndex = selectedIndex;

                // Callers that run a fresh check right after, such as the drive-change handler,
                // pass false to skip redrawing the cached resource.
                if (resourceUopdate)
                {
                    UpdateMediaInformation(MediaInformationUtil.Instance.GetMediaInformationResource());
                }
            }

            DriveListComboBox.SelectedIndexChanged += new EventHandler(DriveListComboBox_SelectedIndexChanged);
        }

        public void UpdateMediaInformation(MediaInformationResource resource)
        {
            // Same marshalling as UpdateDriveList, so media results can arrive from any thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<MediaInformationResource>(UpdateMediaInformation), resource);
                return;
            }

            try
            {
                UpdateMediaInformationCore(resource);
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Main]Exception occurred in meida information update.");
                TraceLib.Error(exp);
            }
        }

        private void UpdateMediaInformationCore(MediaInformationResource resource)
        {
            // The text color follows whether a drive is saved, matching the red default that
            // SetString sets.
            if (SettingUtil.CurrentSetting.User.Drive == string.Empty)
            {
                MediaStatusRichTextBox.ForeColor = Color.Red;
            }
            else
            {
                MediaStatusRichTextBox.ForeColor = Color.Black;
            }

            ModelNameTextLabel.Text = resource.ModelName;
            MediaStatusRichTextBox.Text = resource.StatusMessage;
            MediaStatusPictureBox.Image = resource.StatusImage;
        }

        /// <summary>
        /// ドライブリストの項目
        /// </summary>
        private class ComboBoxItem
        {
            /// <summary>
            /// 表示文字列
            /// </summary>
            public string Text
            {
                get;
                set;
            }

            /// <summary>
            /// ドライブレター
            /// </summary>
            public string DriveLettar
            {
                get;
                set;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public ComboBoxItem()
            {
                Text = string.Empty;
                DriveLettar = string.Empty;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="text">表示文字列</param>
            /// <param name="driveLettar">ドライブレター</param>
            public ComboBoxItem(string text, string driveLettar)
            {
                Text = text;
                DriveLettar = driveLettar;
            }

            /// <summary>
            /// 表示文字列を返す
            /// </summary>
            public override string ToString()
            {
                // The ComboBox shows each item's ToString because no DisplayMember is set, so Text
                // is what the user sees while DriveLettar is the key that is compared.
                return Text;
            }
        }
    }
}
