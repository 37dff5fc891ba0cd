/*
 * A modal wait dialog that runs a given action on the thread pool once the dialog is shown, and
 * closes itself when the action ends. The Completed flag, set only on the UI thread, is what
 * allows it to close: OnFormClosing cancels every close request until then. As a result, the
 * caller's ShowDialog returns only after the work has finished.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// 進捗ダイアログ。表示後に処理を別スレッドで実行し、終了したら閉じる
    /// </summary>
    internal class ProgressDlg : Form
    {
        /// <summary>
        /// 実行する処理
        /// </summary>
        private readonly Action Work;

        /// <summary>
        /// 処理の終了
        /// </summary>
        private bool Completed;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="work">実行する処理</param>
        public ProgressDlg(Action work)
        {
            Work = work;

            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            Text = MultilingualResource.MultilingualResource.ApplicationName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // With no control box there is no close button for the user, and the marquee bar shows
            // activity without a known amount.
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = SystemColors.Window;
            ClientSize = new Size(300, 90);

            Label messageLabel = new Label();
            messageLabel.AutoSize = true;
            messageLabel.Text = MultilingualResource.MultilingualResource.Progress_Reading;
            messageLabel.Location = new Point(22, 18);

            ProgressBar progressBar = new ProgressBar();
            progressBar.Style = ProgressBarStyle.Marquee;
            progressBar.SetBounds(22, 48, 256, 20);

            Controls.AddRange(new Control[] { messageLabel, progressBar });
            Shown += new EventHandler(ProgressDlg_Shown);
        }

        /// <summary>
        /// Shownイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void ProgressDlg_Shown(object sender, EventArgs e)
        {
            try
            {
                // Starting from Shown rather than from the constructor means the window is on
                // screen before the work begins. The continuation runs whether the action
                // succeeded or threw. It posts back with BeginInvoke, so Completed is set and
                // Close is called on the UI thread.
                Task.Run(Work).ContinueWith(task => BeginInvoke(new Action(() =>
                {
                    Completed = true;
                    Close();
                })));
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Progress]Exception occurred in shown event.");
                TraceLib.Error(exp);
                // If starting the work fails, the dialog is released at once so that ShowDialog
                // does not wait forever.
                Completed = true;
                Close();
            }
        }

        /// <summary>
        /// 処理が終わるまで閉じない
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Any close request before completion is cancelled.
            e.Cancel = !Completed;
            base.OnFormClosing(e);
        }
    }
}
