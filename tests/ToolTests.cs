/*
 * UI tests that drive the shared ProgramFixture: each opens the main window with a saved drive,
 * clicks buttons by control name and reads control text on the UI thread. Card arrivals and
 * removals go through CardImage calls and are awaited by polling with CardImage.Until on the
 * resource MediaInformationUtil holds. State such as the saved drive and the shown resource
 * carries from test to test because all tests share one running program, so each card test uses
 * its own drive letter.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Strings = Sony.SDScanUtility.MultilingualResource.MultilingualResource;

namespace Sony.SDScanUtility.Tests
{
    /// <summary>
    /// The tool's jobs, run through its own classes as Program joins them, with the helper service in the process.
    /// </summary>
    [Collection("program")]
    public class ToolTests
    {
        /// <summary>
        /// xUnit gives every test in the collection the same fixture instance.
        /// </summary>
        private readonly ProgramFixture program;

        public ToolTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Controls belong to the UI thread, so their text is read through OnUi.
        /// </summary>
        private string Text(string control)
        {
            return program.OnUi(() => program.Window.Controls[control].Text);
        }

        /// <summary>
        /// The resource the window shows; reads done in the background update it.
        /// </summary>
        private static MediaInformationResource Shown
        {
            get { return MediaInformationUtil.Instance.GetMediaInformationResource(); }
        }

        [Fact]
        public void StartOpensTheMainWindowWhenNoDriveIsSavedAndTheHelperRuns()
        {
            // This value is recorded once, in the fixture's constructor, when the program started
            // with no saved drive.
            Assert.True(program.MainWindowOpenedAtStart);
            Assert.True(ServiceIF.Instance.IsServiceEnabled());
        }

        [Fact]
        public void TheDriveListKeepsASavedDriveThatIsNotMounted()
        {
            // K is not mounted, yet it still appears as the selected entry.
            program.OpenWindow("K");

            Assert.Equal("K:", Text("DriveListComboBox"));
        }

        [Fact]
        public void ChoosingADriveSavesItAndChecksTheCardInIt()
        {
            program.OpenWindow("K");

            // The selection and the read of the saved drive happen in the same UI call, so the
            // value seen is the one saved by that selection.
            string chosen = program.OnUi(() =>
            {
                ((ComboBox)program.Window.Controls["DriveListComboBox"]).SelectedIndex = 0;
                return SettingUtil.CurrentSetting.User.Drive;
            });

            Assert.NotEqual("K", chosen);
            Assert.Contains("<drive>" + chosen + "</drive>", File.ReadAllText(SettingUtil.SettingFilePath));
            Assert.Equal(Strings.Status_NotInserted, Text("MediaStatusRichTextBox"));
        }

        [Fact]
        public void StartShowsTheCardsModelNameAndLifeStatus()
        {
            program.OpenWindow("V");
            program.Click("CloseButton");
            // Life values 10 and 20 with spare 95 give 100 − 20 = 80, below 95, so the expected
            // status is Good with 80.
            CardImage.Write('V', "CARD-64G", 10, 20, 95);
            // The card's arrival is read in the background before the window opens again.
            Assert.True(CardImage.Until(() => Shown.ModelName == "CARD-64G"));
            program.OpenWindow("V");

            program.Click("StartButton");

            Assert.Equal("CARD-64G", Text("ModelNameTextLabel"));
            Assert.Equal(string.Format(Strings.Status_Good, 80), Text("MediaStatusRichTextBox"));
        }

        [Fact]
        public void AutomaticNotificationIsSaved()
        {
            program.OpenWindow("K");

            bool popup = program.OnUi(() =>
            {
                CheckBox box = (CheckBox)program.Window.Controls["AutomaticNotificationCheckBox"];
                box.Checked = !box.Checked;
                return box.Checked;
            });

            // bool.ToString gives "True"/"False", while the file holds lower case.
            Assert.Contains("<popup>" + popup.ToString().ToLower() + "</popup>", File.ReadAllText(SettingUtil.SettingFilePath));
        }

        [Fact]
        public void CloseLeavesTheProgramRunning()
        {
            program.OpenWindow("K");

            program.Click("CloseButton");

            Assert.Equal(MainFormController.ShowStatus.None, MainFormController.Instance.GetStatus());
            // The hidden form stays alive and so keeps the UI message loop running after the
            // window closes.
            Assert.False(HideFormController.Instance.HideFormInstance.IsDisposed);
        }

        [Fact]
        public void ACardPutInAndTakenOutIsCheckedInTheBackground()
        {
            program.OpenWindow("W");
            program.Click("CloseButton");
            // Removing first makes the write below a fresh arrival, even if a card was left on W.
            CardImage.Remove('W');

            // 100 − 70 = 30 is below the spare value 90, so the status is Caution with 30.
            CardImage.Write('W', "CARD-32G", 70, 30, 90);
            Assert.True(CardImage.Until(() => Shown.ModelName == "CARD-32G"));
            Assert.Equal(string.Format(Strings.Status_Caution, 30), Shown.StatusMessage);

            CardImage.Remove('W');
            Assert.True(CardImage.Until(() => Shown.StatusMessage == Strings.Status_NotInserted));
        }

        [Fact]
        public void ADriveEventRepeatedWithinASecondIsDropped()
        {
            program.OpenWindow("R");
            program.Click("CloseButton");
            CardImage.Write('R', "FIRST", 0, 0, 100);
            Assert.True(CardImage.Until(() => Shown.ModelName == "FIRST"));
            // Waiting over a second keeps the arrival's own event from making the next message
            // count as a repeat.
            Thread.Sleep(1500);
            // Clearing the data makes the next read visible.
            MediaInformationUtil.Instance.SetMediaInformationData(null);

            MessageData first = new MessageData("R", true);
            BackgroundThreadController.Instance.SendMessage(first);
            Assert.True(CardImage.Until(() => Shown.ModelName == "FIRST"));

            CardImage.Write('R', "SECOND", 0, 0, 100);
            // A message built from first and sent within a second of it is dropped, so the changed
            // card is not read and FIRST remains.
            BackgroundThreadController.Instance.SendMessage(new MessageData(first));
            Thread.Sleep(1500);
            Assert.Equal("FIRST", Shown.ModelName);

            // A new message after the second has passed is handled and reads the changed card.
            BackgroundThreadController.Instance.SendMessage(new MessageData("R", true));
            Assert.True(CardImage.Until(() => Shown.ModelName == "SECOND"));
        }

        [Fact]
        public void DoCancelEndsAReadThatIsWaitingForTheHelper()
        {
            CardImage.Write('C', "CARD-64G", 10, 20, 95);
            using (Mutex mutex = Mutex.OpenExisting(@"Global\SonySDScanUtilityHelperMutex"))
            {
                // While the test holds this mutex the read started below cannot go on, so DoCancel
                // reaches it mid-wait; the 300 ms sleep gives the read time to start waiting.
                mutex.WaitOne();
                Task read = Task.Run(() => MediaInformationUtil.Instance.RunWithoutProgress("C", false));
                Thread.Sleep(300);

                MediaInformationUtil.Instance.DoCancel();

                // The read must end within 5 s even though the mutex is still held; the mutex is
                // released only afterwards.
                Assert.True(read.Wait(5000));
                mutex.ReleaseMutex();
            }
            Assert.Equal(Strings.Status_Canceled, Shown.StatusMessage);
        }

        [Fact]
        public void SettingsHaveDefaultsAndSurviveARestart()
        {
            // The running settings are kept so they can be saved back at the end for later tests.
            SettingXml running = SettingUtil.CurrentSetting;
            File.Delete(SettingUtil.SettingFilePath);

            // With the file deleted, loading gives the defaults: no drive, popup on, update check
            // on.
            SettingUtil.LoadSetting();
            Assert.Equal(string.Empty, SettingUtil.CurrentSetting.User.Drive);
            Assert.True(SettingUtil.CurrentSetting.User.Popup);
            Assert.True(SettingUtil.CurrentSetting.User.AutoUpdateCheck);

            SettingUtil.CurrentSetting.User.Drive = "Q";
            SettingUtil.CurrentSetting.User.Popup = false;
            SettingUtil.CurrentSetting.User.AutoUpdateCheck = false;
            SettingUtil.SaveSetting(SettingUtil.CurrentSetting);
            // Saving then loading stands in for a restart.
            SettingUtil.LoadSetting();

            Assert.Equal("Q", SettingUtil.CurrentSetting.User.Drive);
            Assert.False(SettingUtil.CurrentSetting.User.Popup);
            Assert.False(SettingUtil.CurrentSetting.User.AutoUpdateCheck);
            Assert.Contains("<autoupdate>false</autoupdate>", File.ReadAllText(SettingUtil.SettingFilePath));

            SettingUtil.SaveSetting(running);
            SettingUtil.LoadSetting();
        }
    }
}
