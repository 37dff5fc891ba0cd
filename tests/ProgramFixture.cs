using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sony.SDScanUtility.Tests
{
    /// <summary>
    /// Runs the tool's own Program.Main on a UI thread, with the settings and the card folder in the test's folder
    /// and the helper (through the ServiceController stand-in) from the test's output folder.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        private readonly Thread uiThread;

        public readonly bool MainWindowOpenedAtStart;

        public ProgramFixture()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(CardImage.Folder, "config"));

            uiThread = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();

            MainWindowOpenedAtStart = CardImage.Until(() => MainFormController.Instance.GetStatus() == MainFormController.ShowStatus.Shown);
        }

        public MainForm Window
        {
            get { return MainFormController.Instance.MainFormInstance; }
        }

        public T OnUi<T>(Func<T> action)
        {
            return (T)HideFormController.Instance.HideFormInstance.Invoke(action);
        }

        public void Click(string button)
        {
            OnUi(() =>
            {
                ((Button)Window.Controls[button]).PerformClick();
                return 0;
            });
        }

        /// <summary>Saves the drive and opens the main window anew, as a click on the tray icon does.</summary>
        public MainForm OpenWindow(string drive)
        {
            MainFormController.Instance.CloseMainForm();
            OnUi(() =>
            {
                SettingUtil.CurrentSetting.User.Drive = drive;
                SettingUtil.SaveSetting(SettingUtil.CurrentSetting);
                return 0;
            });
            MainFormController.Instance.ShowMainForm();
            Assert.True(CardImage.Until(() => MainFormController.Instance.GetStatus() == MainFormController.ShowStatus.Shown));
            return Window;
        }

        public void Dispose()
        {
            HideFormController.Instance.HideFormInstance.BeginInvoke(new Action(Application.Exit));
            uiThread.Join(10000);
        }
    }

    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
