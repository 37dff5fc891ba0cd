/*
 * A single shared instance runs one long-lived background task that reacts to drive insert and
 * remove events by refreshing media information, the main form, the drive list and the tray icon.
 * Start puts ProcessingOnThread on a Task. That method checks the service state and looks for the
 * configured drive among the present drives. It then does one initial information run and enters
 * the ThreadRoutineCore loop. Other callers hand events in through SendMessage, which enqueues
 * them on a MessageQueue that the loop waits on. Stop cancels the shared token source, which the
 * loop checks at the top of each pass.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sony.SDScanUtility.MultilingualResource;

namespace Sony.SDScanUtility
{
    internal class BackgroundThreadController
    {
        private Task BackgroundTask;
        /// <summary>
        /// Created once with the instance; Start hands its token to the task and the loop polls it,
        /// so after Stop cancels it the loop ends on its next pass.
        /// </summary>
        private CancellationTokenSource BackgroundTaskCancellationTokenSource = new CancellationTokenSource();
        private MessageQueue MessageQueueInstance = new MessageQueue();
        /// <summary>
        /// Milliseconds, used both as the sleep while the service is down and as the message wait
        /// timeout, so cancellation is noticed within about one interval.
        /// </summary>
        private const int MessageCheckInterval = 1000;

        public static BackgroundThreadController Instance 
        {
            get
            {
                return _Instance;
            }
        }
        private BackgroundThreadController()
        {
            ServiceRunning = false;
        }

        public void Start()
        {
            // Start may succeed only once per instance, because BackgroundTask is kept after the
            // first call and a second call throws.
            if (this.BackgroundTask != null)
            {
                throw new Exception();
            }

            // The token given to StartNew only keeps the task from starting if it is already
            // cancelled; stopping a running task relies on the loop's own check.
            this.BackgroundTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    ProcessingOnThread();
                }
                catch
                {
                    // Any exception escaping ProcessingOnThread, which logs and rethrows, ends
                    // here with a generic error box and then exits the application.
                    MessageBox.Show(MultilingualResource.MultilingualResource.ErrMsgUnexpected, MultilingualResource.MultilingualResource.ApplicationName);
                    Application.Exit();
                }
            }, BackgroundTaskCancellationTokenSource.Token);
        }

        // 背景スレッドの停止
        public void Stop()
        {
            try
            {
                if (this.BackgroundTaskCancellationTokenSource != null)
                {
                    this.BackgroundTaskCancellationTokenSource.Cancel();
                    // Waits at most 3000 ms; a timeout returns false without throwing, so Stop
                    // returns either way. If Start never ran, BackgroundTask is null and the
                    // exception is logged below.
                    this.BackgroundTask.Wait(3000);
                }
            }
            catch (Exception ex)
            {
                TraceLib.Error("Failed to stop  Background task.");
                TraceLib.Error(ex);
            }
        }

        public bool ServiceRunning { set; get; }

        private void ProcessingOnThread()
        {
            TraceLib.Trace("Background task start.");

            try
            {
                // If the service is not enabled yet, the loop below polls it once per interval
                // instead of reading messages.
                ServiceRunning = ServiceIF.Instance.IsServiceEnabled();

                string org = string.Empty;
                // org stays empty unless the configured letter equals the first character of a
                // present drive's root name; for example, Drive "E" matches "E:\".
                if (SettingUtil.CurrentSetting.User.Drive != string.Empty)
                {
                    foreach (DriveInfo d in DriveInfo.GetDrives())
                    {
                        if (d.Name[0].ToString() == SettingUtil.CurrentSetting.User.Drive)
                        {
                            org = SettingUtil.CurrentSetting.User.Drive;
                            break;
                        }
                    }
                }
                // With no drive configured and the service running, the main form is shown so a
                // drive can be chosen.
                if (SettingUtil.CurrentSetting.User.Drive == string.Empty && ServiceRunning)
                {
                    MainFormController.Instance.ShowMainForm();
                }



                HideFormController.Instance.UpdateTaskTaryIcon(Properties.Resources.TaskTray_NotInserted);
                HideFormController.Instance.ShowBalloonTip();

                // The initial run happens when the configured drive is present, or whenever the
                // service is not running; in that case, !ServiceRunning is passed as true.
                if (org != string.Empty || !ServiceRunning)
                {
                    MediaInformationUtil.Instance.RunWithoutProgress(org, !ServiceRunning);
                }

                ThreadRoutineCore();

            }
            catch (Exception ex)
            {
                TraceLib.Error("Exception occurred in Background task.");
                TraceLib.Error(ex);
                throw ex;
            }
            TraceLib.Trace("Background task end.");
        }

        private void ThreadRoutineCore()
        {
            bool autoUpdateckeck = false;

            MessageData data = null;
            MessageData old = null;
            while (true)
            {
                if (BackgroundTaskCancellationTokenSource.IsCancellationRequested)
                {
                    break;
                }

                bool msgstatus = false;
                // While the service is down, nothing is dequeued, so messages sent meanwhile stay
                // queued until the service is detected.
                if (!ServiceRunning)
                {
                    System.Threading.Thread.Sleep(MessageCheckInterval);
                    ServiceRunning = ServiceIF.Instance.IsServiceEnabled();
                }
                else
                {
                    // The local flag limits the automatic update start to one call per run of this
                    // loop.
                    if (SettingUtil.CurrentSetting.User.AutoUpdateCheck && !autoUpdateckeck)
                    {
                        UpdateController.Instance.AutoUpdateStart(HideFormController.Instance.HideFormInstance);
                        autoUpdateckeck = true;
                    }

                    // Messages that are already queued are handled without waiting; otherwise the
                    // loop blocks up to one interval for a signal.
                    if (MessageQueueInstance.Count > 0)
                    {
                        msgstatus = MessageQueueInstance.WaitOne(0);
                        msgstatus = true;
                    }
                    else
                    {
                        msgstatus = MessageQueueInstance.WaitOne(MessageCheckInterval);
                    }

                    if (msgstatus)
                    {
                        data = MessageQueueInstance.Dequeue();
                        if (data == null)
                        {
                            TraceLib.Trace("There was no event in queue.");
                            continue;
                        }
                        else
                        {
                            TraceLib.Trace(string.Format("Drive Event:{0}/{1}/{2}", data.Drvie, data.Insert, data.CreatetionTime));

                            if (old != null)
                            {
                                // Repeats of the same drive and direction within one second of the
                                // last event are dropped, and old still advances. For example, an
                                // E insert at 0.0 s is handled, one at 0.5 s is dropped, and one
                                // at 1.2 s is compared with 0.5 s and also dropped.
                                if ((data.CreatetionTime - old.CreatetionTime).TotalSeconds <= 1 
                                    && old.Drvie == data.Drvie && old.Insert == data.Insert) {

                                    old = new MessageData(data);
                                    continue;
                                }
                            }

                            // For an insert of the configured drive, the shown form gets a run
                            // with progress, the Progress state gets nothing, and otherwise a run
                            // without the form is started. The drive list is refreshed for every
                            // insert.
                            if (data.Insert)
                            {
                                if (SettingUtil.CurrentSetting.User.Drive == data.Drvie)
                                {
                                    if (MainFormController.Instance.GetStatus() == MainFormController.ShowStatus.Shown)
                                    {
                                        MediaInformationUtil.Instance.RunWithProgress(data.Drvie, MainFormController.Instance.MainFormInstance);

                                    }
                                    else if (MainFormController.Instance.GetStatus() == MainFormController.ShowStatus.Progress)
                                    {

                                    }
                                    else
                                    {
                                        // MainForm出さないで情報取得とポップアップ
                                        MediaInformationUtil.Instance.RunWithoutProgress(data.Drvie, false);
                                    }
                                }

                                // コンボボックス更新
                                MainFormController.Instance.UpdateDriveList();
                            }
                            else
                            {
                                // Removing the configured drive cancels work, closes the form,
                                // clears the stored information and resets the tray icon. Removing
                                // any other drive only refreshes the list.
                                if (SettingUtil.CurrentSetting.User.Drive == data.Drvie)
                                {
                                    MediaInformationUtil.Instance.DoCancel();
                                    // フォームを閉じる
                                    MainFormController.Instance.CloseMainForm();
                                    MediaInformationUtil.Instance.SetMediaInformationData(null);

                                    // TaskTray Update
                                    HideFormController.Instance.UpdateTaskTaryIcon(Properties.Resources.TaskTray_NotInserted);
                                }
                                else
                                {
                                    // コンボボックス更新
                                    MainFormController.Instance.UpdateDriveList();
                                }
                            }
                            // A copy is kept, so the next event is compared against this one's
                            // drive, direction and time.
                            old = new MessageData(data);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only enqueues the event; it is handled by the loop once the service is running.
        /// </summary>
        public void SendMessage(MessageData data)
        {
            this.MessageQueueInstance.Enqueue(data);
        }

        /// <summary>
        /// The constructor is private, so this field holds the only instance, and it starts with
        /// ServiceRunning false.
        /// </summary>
        private static BackgroundThreadController _Instance = new BackgroundThreadController();

    }
}
