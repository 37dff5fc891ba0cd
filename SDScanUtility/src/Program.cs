/*
 * Starts the program: it loads the settings, creates the hidden tray form and registers it with
 * HideFormController, starts the background thread, runs the message loop on the hidden form until
 * it exits, and then stops the thread. Any exception along the way is logged and reported in a
 * message box.
 */
using System;
using System.Windows.Forms;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// アプリケーションのエントリポイント
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 設定を読み込み、タスクトレイ用の隠しフォームと背景スレッドを起動する
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                SettingUtil.LoadSetting();

                using (HideForm hideForm = new HideForm())
                {
                    // The form is registered before the background thread starts, so messages the
                    // thread sends can already reach it.
                    HideFormController.Instance.SetHideFormInstance(hideForm);

                    BackgroundThreadController.Instance.Start();

                    Application.Run(hideForm);

                    BackgroundThreadController.Instance.Stop();
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("Exception occurred in Main.");
                TraceLib.Error(exp);
                MessageBox.Show(MultilingualResource.MultilingualResource.ErrMsgUnexpected, MultilingualResource.MultilingualResource.ApplicationName);
            }
        }
    }
}
