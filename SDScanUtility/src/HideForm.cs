/*
 * Runs as the program's invisible main window: it owns the notification-area icon and turns volume
 * arrival and removal broadcasts into one message per drive letter for the background thread.
 * Program passes it to Application.Run, so its message loop is the UI thread, and SetVisibleCore
 * keeps it hidden even then. Clicking the tray icon opens the main form through
 * MainFormController. UpdateTaskTaryIcon and ShowBalloonTip let other threads change the icon or
 * show a balloon by marshalling onto this form's handle, so that handle must exist before those
 * calls arrive.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sony.SDScanUtility.Properties;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// 表示しないフォーム。タスクトレイアイコンを持ち、ドライブの挿入・取り外し(WM_DEVICECHANGE)を背景スレッドに渡す
    /// </summary>
    public partial class HideForm : Form
    {
        #region 定数

        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 0x00000002;

        /// <summary>
        /// バルーンの表示時間(ms)
        /// </summary>
        private const int BalloonTipTimeout = 5000;

        #endregion

        /// <summary>
        /// DEV_BROADCAST_VOLUME
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_VOLUME
        {
            /// <summary>
            /// Follows the volume broadcast layout: size, device type at byte offset 4, reserved,
            /// then a bit mask of drive letters and flags. WndProc relies on this order when it
            /// reads the type directly at offset 4.
            /// </summary>
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            public uint dbcv_unitmask;
            public ushort dbcv_flags;
        }

        /// <summary>
        /// Owns the tray icon, so disposing the container in Dispose also disposes the icon.
        /// </summary>
        private readonly IContainer components = new Container();

        /// <summary>
        /// タスクトレイアイコン
        /// </summary>
        private readonly NotifyIcon TaskTrayIcon;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HideForm()
        {
            Text = MultilingualResource.MultilingualResource.ApplicationName;
            ShowInTaskbar = false;

            TaskTrayIcon = new NotifyIcon(components);
            TaskTrayIcon.Icon = Resources.TaskTray_NotInserted;
            TaskTrayIcon.Text = MultilingualResource.MultilingualResource.ApplicationName;
            TaskTrayIcon.Click += new EventHandler(TaskTrayIcon_Click);
            TaskTrayIcon.Visible = true;

            // 他スレッドからInvokeできるように、表示しなくてもハンドルを作る
            CreateHandle();

            // Runs after CreateHandle, so any notification setup done here can rely on the window
            // handle already existing.
            StartDeviceNotification();
        }

        /// <summary>
        /// デバイス通知の開始(Windowsでは不要。Windows以外ではスタンドインが実装する)
        /// </summary>
        partial void StartDeviceNotification();

        #region Event

        /// <summary>
        /// タスクトレイアイコンクリックイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void TaskTrayIcon_Click(object sender, EventArgs e)
        {
            try
            {
                // Failures are only logged, so a click never carries an exception into the hidden
                // form's message loop.
                MainFormController.Instance.ShowMainForm();
            }
            catch (Exception exp)
            {
                TraceLib.Error("[Hide]Exception occurred in task tray click event.");
                TraceLib.Error(exp);
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// 常に非表示
        /// </summary>
        /// <param name="value">無視</param>
        protected override void SetVisibleCore(bool value)
        {
            // The value is ignored, so Application.Run, which normally shows its main form, leaves
            // this form hidden. The handle still exists because the constructor created it.
            base.SetVisibleCore(false);
        }

        /// <summary>
        /// WM_DEVICECHANGE(ボリュームの挿入・取り外し)を背景スレッドに渡す
        /// </summary>
        /// <param name="m">メッセージ</param>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
            {
                try
                {
                    int eventType = m.WParam.ToInt32();
                    // Only volume arrivals and completed removals are handled; other event codes
                    // and non-volume devices go straight to base.WndProc. A zero LParam is
                    // rejected first, then the device type is read at offset 4 before the whole
                    // structure is marshalled.
                    if ((eventType == DBT_DEVICEARRIVAL || eventType == DBT_DEVICEREMOVECOMPLETE) &&
                        m.LParam != IntPtr.Zero &&
                        Marshal.ReadInt32(m.LParam, 4) == DBT_DEVTYP_VOLUME)
                    {
                        DEV_BROADCAST_VOLUME volume = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
                        // Each of the 26 low bits of the unit mask stands for a drive letter, with
                        // bit 0 for A. A mask of 0x14 sets bits 2 and 4 and sends two messages,
                        // for C and E, each marked as inserted or removed by the event type.
                        for (int i = 0; i < 26; i++)
                        {
                            if ((volume.dbcv_unitmask & (1u << i)) != 0)
                            {
                                BackgroundThreadController.Instance.SendMessage(new MessageData(((char)('A' + i)).ToString(), eventType == DBT_DEVICEARRIVAL));
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    TraceLib.Error("[Hide]Exception occurred in device change event.");
                    TraceLib.Error(exp);
                }
            }

            // The base handler is always called, including after a handled volume event, so
            // default processing of every message continues.
            base.WndProc(ref m);
        }

        /// <summary>
        /// タスクトレイアイコンを更新する
        /// </summary>
        /// <param name="icon">アイコン</param>
        public void UpdateTaskTaryIcon(Icon icon)
        {
            // Calls from the background thread are re-run on the UI thread through the handle
            // created in the constructor. Invoke blocks the caller until the icon is set.
            if (InvokeRequired)
            {
                Invoke(new Action<Icon>(UpdateTaskTaryIcon), icon);
                return;
            }

            TaskTrayIcon.Icon = icon;
        }

        /// <summary>
        /// バルーンを表示する(空文字の場合は表示しない)
        /// </summary>
        /// <param name="tipText">表示文字列</param>
        public void ShowBalloonTip(string tipText)
        {
            // A null or empty text returns before any cross-thread call is made.
            if (string.IsNullOrEmpty(tipText))
            {
                return;
            }

            if (InvokeRequired)
            {
                Invoke(new Action<string>(ShowBalloonTip), tipText);
                return;
            }

            TaskTrayIcon.ShowBalloonTip(BalloonTipTimeout, MultilingualResource.MultilingualResource.ApplicationName, tipText, ToolTipIcon.Info);
        }

        /// <summary>
        /// 破棄
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The icon is hidden before the container disposes it, so it is removed from the
                // notification area when the form goes away.
                TaskTrayIcon.Visible = false;
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
