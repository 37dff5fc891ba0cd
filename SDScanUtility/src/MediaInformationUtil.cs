/*
 * Holds the last read result for the card and turns it into the status text, image and tray icon
 * the rest of the program shows. Read asks ServiceIF for the card data, maps its exceptions onto a
 * result object or a service-stopped flag, and stores both under DataLock.
 * GetMediaInformationResource converts that pair through CreateResource. RunWithProgress reads
 * behind a modal progress dialog and then updates the main form and tray; RunWithoutProgress reads
 * directly and may show a balloon. DoCancel stops a read in progress through the current
 * cancellation source.
 */
using System;
using System.Threading;
using Sony.SDScanUtility.Properties;
using Strings = Sony.SDScanUtility.MultilingualResource.MultilingualResource;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// メディア情報の取得と表示内容への変換
    /// </summary>
    internal class MediaInformationUtil
    {
        /// <summary>
        /// 残りの寿命がこの値(%)以上なら良好
        /// </summary>
        private const int GoodLifeThreshold = 50;

        /// <summary>
        /// 残りの寿命がこの値(%)以上なら注意、未満なら寿命
        /// </summary>
        private const int CautionLifeThreshold = 10;

        /// <summary>
        /// The single shared instance is created by the static initializer at the end of the class,
        /// and the private constructor prevents any other instance.
        /// </summary>
        public static MediaInformationUtil Instance
        {
            get
            {
                return _Instance;
            }
        }

        private MediaInformationUtil()
        {
        }

        /// <summary>
        /// 最後に取得したメディア情報(null:未挿入)
        /// </summary>
        private MediaInformationData Data;

        /// <summary>
        /// 最後の取得時にHelperサービスが停止していたか
        /// </summary>
        private bool ServiceStopped;

        private readonly object DataLock = new object();

        /// <summary>
        /// 実行中の読み出しの中断要求
        /// </summary>
        private CancellationTokenSource Cancellation = new CancellationTokenSource();

        /// <summary>
        /// メディア情報を設定する(null:未挿入)
        /// </summary>
        /// <param name="data">メディア情報</param>
        public void SetMediaInformationData(MediaInformationData data)
        {
            lock (DataLock)
            {
                Data = data;
                // Setting data directly clears the service-stopped flag, so the next resource
                // reflects only the given data.
                ServiceStopped = false;
            }
        }

        /// <summary>
        /// 表示内容を返す
        /// </summary>
        public MediaInformationResource GetMediaInformationResource()
        {
            lock (DataLock)
            {
                // The conversion runs inside the lock, so it always uses a matching Data and
                // ServiceStopped pair.
                return CreateResource(Data, ServiceStopped);
            }
        }

        /// <summary>
        /// 実行中の読み出しを中断する
        /// </summary>
        public void DoCancel()
        {
            Cancellation.Cancel();
        }

        /// <summary>
        /// 進捗ダイアログを表示して読み出し、メインフォームとタスクトレイを更新する
        /// </summary>
        /// <param name="drive">ドライブレター</param>
        /// <param name="owner">メインフォーム</param>
        public void RunWithProgress(string drive, MainForm owner)
        {
            // The modal dialog has to be shown on the main form's thread. Calls from other threads
            // re-enter this method there and wait until it finishes.
            if (owner.InvokeRequired)
            {
                owner.Invoke(new Action<string, MainForm>(RunWithProgress), drive, owner);
                return;
            }

            // The dialog runs Read on a worker thread and closes itself when Read ends, so
            // ShowDialog returns only after the data is stored. The service flag is always passed
            // as false, which leaves Read to query the service itself.
            using (ProgressDlg dlg = new ProgressDlg(() => Read(drive, false)))
            {
                dlg.ShowDialog(owner);
            }

            MediaInformationResource resource = GetMediaInformationResource();
            // The same resource goes to both the main form and the tray, so they always show the
            // same state.
            MainFormController.Instance.UpdateMediaInformation(resource);
            HideFormController.Instance.UpdateTaskTaryIcon(resource.TaskTrayIcon);
        }

        /// <summary>
        /// メインフォームなしで読み出し、タスクトレイを更新する(自動通報ならバルーンも)
        /// </summary>
        /// <param name="drive">ドライブレター</param>
        /// <param name="serviceDown">True:Helperサービス停止として読み出さない</param>
        public void RunWithoutProgress(string drive, bool serviceDown)
        {
            // Runs on the calling thread with no dialog. When serviceDown is true, nothing is read
            // and the result is reported as service stopped.
            Read(drive, serviceDown);

            MediaInformationResource resource = GetMediaInformationResource();
            HideFormController.Instance.UpdateTaskTaryIcon(resource.TaskTrayIcon);
            // The balloon is shown only when the user's Popup setting is on.
            if (SettingUtil.CurrentSetting.User.Popup)
            {
                HideFormController.Instance.ShowBalloonTip(resource.StatusMessage);
            }
        }

        /// <summary>
        /// Helperサービスから読み出して保持する
        /// </summary>
        private void Read(string drive, bool serviceDown)
        {
            CancellationTokenSource cancellation = new CancellationTokenSource();
            // Each read gets a fresh source, so a cancel left over from an earlier read does not
            // abort this one.
            Cancellation = cancellation;

            MediaInformationData data = null;
            bool stopped = serviceDown;
            // A null or empty drive skips the service and stores null, which CreateResource shows
            // as not inserted.
            if (!serviceDown && !string.IsNullOrEmpty(drive))
            {
                try
                {
                    data = ServiceIF.Instance.ReadSDSignature(drive, cancellation.Token);
                }
                catch (ServiceStopException)
                {
                    stopped = true;
                }
                catch (ApplicationCanceledOnProgressException)
                {
                    // A cancelled read is stored as an object with IsCancel set, so it shows as
                    // cancelled rather than as a read error.
                    data = new MediaInformationData();
                    data.IsCancel = true;
                }
                catch (Exception exp)
                {
                    TraceLib.Error("Exception occurred in reading the media information.");
                    TraceLib.Error(exp);
                    // Any other failure, such as a timeout, is logged and stored as a new empty
                    // result instead of propagating.
                    data = new MediaInformationData();
                }
            }

            lock (DataLock)
            {
                Data = data;
                ServiceStopped = stopped;
            }
        }

        /// <summary>
        /// メディア情報を表示内容にする
        /// </summary>
        /// <param name="data">メディア情報(null:未挿入)</param>
        /// <param name="serviceStopped">Helperサービス停止</param>
        internal static MediaInformationResource CreateResource(MediaInformationData data, bool serviceStopped)
        {
            MediaInformationResource resource = new MediaInformationResource();
            // The error image and error icon are the defaults. The service-stopped, unsupported
            // and read-error branches keep them; only the not-inserted branch and the life
            // branches replace them.
            resource.StatusImage = Resources.Image_Error;
            resource.TaskTrayIcon = Resources.TaskTray_Error;

            if (serviceStopped)
            {
                resource.StatusMessage = Strings.Status_ServiceStopped;
            }
            else if (data == null || !data.IsExist || data.IsCancel)
            {
                // Cancelled takes priority. Otherwise an empty Drive setting gives the default
                // main status, and any other value gives the not-inserted message.
                resource.StatusMessage = data != null && data.IsCancel ? Strings.Status_Canceled :
                                         SettingUtil.CurrentSetting.User.Drive == string.Empty ? Strings.Main_StatusDefault : Strings.Status_NotInserted;
                resource.StatusImage = Resources.Image_NotInserted;
                resource.TaskTrayIcon = Resources.TaskTray_NotInserted;
            }
            else if (data.Status == ErrorReason.NotSupportedMedia)
            {
                resource.StatusMessage = Strings.Status_NotSupported;
            }
            else if (data.Status != ErrorReason.Success || data.Data == null)
            {
                // A non-success status, or a Success status with no card values, both lead to the
                // read-error message.
                resource.StatusMessage = Strings.Status_ReadError;
            }
            else
            {
                SFGSpecificValues values = data.Data.Value;
                int life = values.RemainingLife;
                resource.ModelName = values.ProductName;
                // Life is graded against 50 and 10: 55 is good, 30 is caution and 9 is end of
                // life. In each case the percentage is formatted into the message.
                if (life >= GoodLifeThreshold)
                {
                    resource.StatusMessage = string.Format(Strings.Status_Good, life);
                    resource.StatusImage = Resources.Image_Good;
                    resource.TaskTrayIcon = Resources.TaskTray_Good;
                }
                else if (life >= CautionLifeThreshold)
                {
                    resource.StatusMessage = string.Format(Strings.Status_Caution, life);
                    resource.StatusImage = Resources.Image_Caution;
                    resource.TaskTrayIcon = Resources.TaskTray_Caution;
                }
                else
                {
                    resource.StatusMessage = string.Format(Strings.Status_EndOfLife, life);
                    resource.StatusImage = Resources.Image_EndOfLife;
                    resource.TaskTrayIcon = Resources.TaskTray_EndOfLife;
                }
            }

            return resource;
        }

        private static MediaInformationUtil _Instance = new MediaInformationUtil();
    }
}
