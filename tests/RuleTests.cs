/*
 * Tests that run against the program the "program" collection shares, checking two rules. The
 * first is how MediaInformationUtil.CreateResource turns a read result into a model name and
 * status message. The second is how UpdateController.GetUpdateMessage turns the text an update
 * server returns into a message. The life-band theory builds the card signature by hand, and the
 * update test serves the version text from a local HttpListener whose reply changes between calls.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using Strings = Sony.SDScanUtility.MultilingualResource.MultilingualResource;

namespace Sony.SDScanUtility.Tests
{
    /// <summary>
    /// The rules that the card check and the update check rest on.
    /// </summary>
    [Collection("program")]
    public class RuleTests
    {
        [Fact]
        public void EachReasonGivesItsStatus()
        {
            SettingUtil.CurrentSetting.User.Drive = "E";

            // With no data, the second argument alone chooses between the service-stopped and
            // not-inserted messages.
            Assert.Equal(Strings.Status_ServiceStopped, MediaInformationUtil.CreateResource(null, true).StatusMessage);
            Assert.Equal(Strings.Status_NotInserted, MediaInformationUtil.CreateResource(null, false).StatusMessage);
            // A missing card counts as not inserted even when the data also carries a failure
            // reason.
            Assert.Equal(Strings.Status_NotInserted, MediaInformationUtil.CreateResource(new MediaInformationData { IsExist = false, Status = ErrorReason.GetVolumeNameForVolumeMountPoint }, false).StatusMessage);
            Assert.Equal(Strings.Status_Canceled, MediaInformationUtil.CreateResource(new MediaInformationData { IsCancel = true }, false).StatusMessage);
            Assert.Equal(Strings.Status_NotSupported, MediaInformationUtil.CreateResource(new MediaInformationData { Status = ErrorReason.NotSupportedMedia }, false).StatusMessage);
            Assert.Equal(Strings.Status_ReadError, MediaInformationUtil.CreateResource(new MediaInformationData { Status = ErrorReason.ReadFile }, false).StatusMessage);
            // Data with no flag or reason set falls through to the read-error message.
            Assert.Equal(Strings.Status_ReadError, MediaInformationUtil.CreateResource(new MediaInformationData(), false).StatusMessage);
        }

        /// <summary>
        /// In each row the remaining value is 100 minus the larger life value, capped by the spare
        /// byte and floored at 0. For example, 0 and 51 with spare 100 gives 49; 0 and 0 with spare
        /// 10 gives 10; ulong.MaxValue gives 0. By these rows, 50 is Good, 49 and 10 are Caution,
        /// and 9 and 0 are End of life.
        /// </summary>
        [Theory]
        [InlineData(50UL, 0UL, 100, "Status_Good", 50)]
        [InlineData(0UL, 51UL, 100, "Status_Caution", 49)]
        [InlineData(0UL, 0UL, 10, "Status_Caution", 10)]
        [InlineData(91UL, 0UL, 100, "Status_EndOfLife", 9)]
        [InlineData(ulong.MaxValue, 0UL, 255, "Status_EndOfLife", 0)]
        public void TheLifeBandFollowsTheLeastRemainingLife(ulong life1, ulong life2, int spare, string status, int remaining)
        {
            // The test places the model name at offset 192, the two 64-bit life values at 16 and
            // 24 in machine byte order, and the spare value at byte 84.
            byte[] signature = new byte[4096];
            Encoding.ASCII.GetBytes("CARD-64G").CopyTo(signature, 192);
            BitConverter.GetBytes(life1).CopyTo(signature, 16);
            BitConverter.GetBytes(life2).CopyTo(signature, 24);
            signature[84] = (byte)spare;
            MediaInformationData data = new MediaInformationData { Status = ErrorReason.Success, Data = new SFGSpecificValues(signature) };

            MediaInformationResource resource = MediaInformationUtil.CreateResource(data, false);

            Assert.Equal("CARD-64G", resource.ModelName);
            // Each status resource is a format string that takes the remaining value.
            Assert.Equal(string.Format(Strings.ResourceManager.GetString(status), remaining), resource.StatusMessage);
        }

        [Fact]
        public void TheUpdateCheckComparesTheServedVersionWithTheRunningOne()
        {
            // Port 0 makes the system pick a free port; the listener is stopped again so
            // HttpListener can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();

            // The server loop reads this variable on each request, so changing it changes the next
            // reply.
            string served = null;
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                Task.Run(() =>
                {
                    while (server.IsListening)
                    {
                        HttpListenerContext context = server.GetContext();
                        byte[] body = Encoding.ASCII.GetBytes(served);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                // The first line is the version and the second the download link; 1.0.1 must count
                // as newer than the running version.
                served = "1.0.1\nhttp://example.invalid/get\n";
                Assert.Equal(string.Format(Strings.Update_NewVersion, "1.0.1", "http://example.invalid/get"), UpdateController.Instance.GetUpdateMessage(url, false));
                // A newer version yields a message even when the second argument is true.
                Assert.NotNull(UpdateController.Instance.GetUpdateMessage(url, true));

                // 1.0.0 must not count as newer, so the latest-version message appears only when
                // the second argument is false; otherwise the result is null.
                served = "1.0.0\n";
                Assert.Equal(Strings.Update_Latest, UpdateController.Instance.GetUpdateMessage(url, false));
                Assert.Null(UpdateController.Instance.GetUpdateMessage(url, true));
            }
        }

        [Fact]
        public void AnUnreachableUpdateServerIsReportedOnlyWhenAsked()
        {
            // Nothing is expected to listen on loopback port 9, so the connect failure is reported
            // only when the second argument is false.
            Assert.Equal(Strings.Update_CannotConnect, UpdateController.Instance.GetUpdateMessage("http://127.0.0.1:9/version.txt", false));
            Assert.Null(UpdateController.Instance.GetUpdateMessage("http://127.0.0.1:9/version.txt", true));
        }
    }
}
