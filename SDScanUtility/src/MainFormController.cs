/*
 * Keeps one main window for the application: it creates the window on the hidden form's thread, or
 * brings an existing window to the front instead of opening a second one. A lock serializes
 * showing and closing. A closed window counts as gone because it is disposed, so the next
 * ShowMainForm builds a new one. Drive list and media updates are forwarded only while a live form
 * exists, and GetStatus maps the form's IsProgress flag to None, Shown or Progress.
 */
using System;

namespace Sony.SDScanUtility
{
    class MainFormController
    {
        /// <summary>
        /// The private constructor leaves the static Instance as the only object.
        /// </summary>
        private MainFormController()
        {
        }

        public static MainFormController Instance
        {
            get
            {
                return _Instance;
            }
        }

        public MainForm MainFormInstance
        {
            get;
            private set;
        }

        private object MainFormLock = new object();

        public void ShowMainForm()
        {
            try
            {
                lock (MainFormLock)
                {
                    // Null means the window was never shown; disposed means it was closed. In both
                    // cases a new one is built.
                    if (MainFormInstance == null || MainFormInstance.IsDisposed)
                    {
                        ShowMainFormCore();
                    }
                    else
                    {
                        // 裏に隠れていた場合にも対処するため、Activateを使用する
                        MainFormInstance.Activate();
                        // Turning TopMost on and then off raises the window above the others
                        // without leaving it always on top.
                        MainFormInstance.TopMost = true;
                        MainFormInstance.TopMost = false;
                        MainFormInstance.Activate();
                    }
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("Exception occurred in the ShowMainForm.");
                TraceLib.Error(exp);
                // The exception is logged and then passed on to the caller.
                throw exp;
            }
        }

        private void ShowMainFormCore()
        {
            // Creation is moved onto the hidden form's UI thread; Invoke blocks, so the caller
            // keeps MainFormLock until the form exists.
            if (HideFormController.Instance.HideFormInstance.InvokeRequired)
            {
                HideFormController.Instance.HideFormInstance.Invoke(new Action(ShowMainFormCore));
                return;
            }

            MainFormInstance = new MainForm();

            // さらに裏に隠れていた場合にも対処するため、Showをparent指定にする
            MainFormInstance.Show(HideFormController.Instance.HideFormInstance);
            MainFormInstance.Activate();
            MainFormInstance.TopMost = true;
            MainFormInstance.TopMost = false;
            MainFormInstance.Activate();
        }

        public void CloseMainForm()
        {
            // Checked before InvokeRequired, which needs a live instance to call on (a closed form is disposed).
            if (MainFormInstance == null || MainFormInstance.IsDisposed)
            {
                return;
            }

            // Re-enters this method on the form's own thread, where the checks run again.
            if (MainFormInstance.InvokeRequired)
            {
                MainFormInstance.Invoke(new Action(CloseMainForm));
                return;
            }

            try
            {
                lock (MainFormLock)
                {
                    // Checked again under the lock, because the form may have closed between the
                    // first check and here.
                    if (MainFormInstance != null && !MainFormInstance.IsDisposed)
                    {
                        MainFormInstance.Close();
                    }
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("Exception occurred in the CloseMainForm.");
                TraceLib.Error(exp);
            }
        }

        public void UpdateDriveList()
        {
            try
            {
                if (MainFormInstance != null && !MainFormInstance.IsDisposed)
                {
                    // Uses the default resourceUopdate of true, so the cached media information is
                    // redrawn together with the list.
                    MainFormInstance.UpdateDriveList();
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("Exception occurred in the UpdateDriveList.");
                TraceLib.Error(exp);
                throw exp;
            }
        }

        public void UpdateMediaInformation(MediaInformationResource resource)
        {
            try
            {
                if (MainFormInstance != null && !MainFormInstance.IsDisposed)
                {
                    MainFormInstance.UpdateMediaInformation(resource);
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("Exception occurred in the UpdateMediaInformation.");
                TraceLib.Error(exp);
                throw exp;
            }
        }

        public ShowStatus GetStatus()
        {
            ShowStatus status = ShowStatus.None;

            try
            {
                if (MainFormInstance != null && !MainFormInstance.IsDisposed)
                {
                    // None when no live form exists, Progress while the form is busy, and Shown
                    // otherwise; if an exception is thrown first, the result stays None.
                    if (MainFormInstance.IsProgress)
                    {
                        status = ShowStatus.Progress;
                    }
                    else
                    {
                        status = ShowStatus.Shown;
                    }
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("Exception occurred in the GetStatus.");
                TraceLib.Error(exp);
            }

            return status;
        }

        public enum ShowStatus
        {
            None,
            Shown,
            Progress
        }

        /// <summary>
        /// Created once when the type is initialized and handed out by Instance.
        /// </summary>
        private static MainFormController _Instance = new MainFormController();
    }
}
