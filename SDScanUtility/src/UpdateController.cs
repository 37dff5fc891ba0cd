/*
 * Checks for a newer release by downloading a small text file whose URL comes from the appSettings
 * key UpdateCheckUrl. GetUpdateMessage compares the file's first line, read as a version, with the
 * running assembly's version and builds the message. The manual path calls it on the caller's
 * thread and always shows the result. The automatic path runs it on a pool thread and shows a
 * message only when a newer version exists.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Strings = Sony.SDScanUtility.MultilingualResource.MultilingualResource;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// 更新確認
    /// </summary>
    /// <Remarks>設定(appSettings)のUpdateCheckUrlのファイルの1行目を最新バージョン、2行目を入手先として読みます。</Remarks>
    internal class UpdateController
    {
        /// <summary>
        /// 更新確認サーバーのURLの設定キー
        /// </summary>
        private const string UpdateCheckUrlKey = "UpdateCheckUrl";

        /// <summary>
        /// 通信のタイムアウト(ms)
        /// </summary>
        private const int RequestTimeout = 10000;

        public static UpdateController Instance
        {
            get
            {
                return _Instance;
            }
        }

        private UpdateController()
        {
        }

        /// <summary>
        /// 手動の更新確認: 結果を必ず表示する
        /// </summary>
        /// <param name="owner">親フォーム</param>
        public void ManualUpdateStart(Form owner)
        {
            // This runs on the caller's thread, so the UI waits up to the request timeout for the
            // server.
            string message = GetUpdateMessage(ConfigurationManager.AppSettings[UpdateCheckUrlKey], false);
            MessageBox.Show(owner, message, Strings.ApplicationName);
        }

        /// <summary>
        /// 自動の更新確認: 別スレッドで確認し、新しいバージョンがある場合だけ表示する
        /// </summary>
        /// <param name="owner">親フォーム</param>
        public void AutoUpdateStart(Form owner)
        {
            // The URL is read before the work leaves the UI thread. The message box is posted back
            // through owner.BeginInvoke, so owner must have a handle.
            string url = ConfigurationManager.AppSettings[UpdateCheckUrlKey];
            Task.Run(() =>
            {
                try
                {
                    string message = GetUpdateMessage(url, true);
                    if (message != null)
                    {
                        owner.BeginInvoke(new Action(() => MessageBox.Show(owner, message, Strings.ApplicationName)));
                    }
                }
                catch (Exception exp)
                {
                    TraceLib.Error("Exception occurred in automatic update check.");
                    TraceLib.Error(exp);
                }
            });
        }

        /// <summary>
        /// 更新確認の結果のメッセージ(自動の場合、新しいバージョンがなければnull)
        /// </summary>
        /// <param name="url">バージョンファイルのURL</param>
        /// <param name="auto">True:自動</param>
        internal string GetUpdateMessage(string url, bool auto)
        {
            string[] lines;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = RequestTimeout;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    // Splitting on both CR and LF and dropping empty entries handles either line
                    // ending and skips blank lines, so the second non-empty line becomes the
                    // download location.
                    lines = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception exp)
            {
                TraceLib.Warn("Failed to connect to the update server.", url);
                TraceLib.Warn(exp);
                // A connection error gives null for the automatic check, which shows nothing, and
                // the cannot-connect message for the manual one.
                return auto ? null : Strings.Update_CannotConnect;
            }

            Version latest;
            // An empty file, or a first line that does not parse as a version after trimming, is
            // treated like a connection failure.
            if (lines.Length == 0 || !Version.TryParse(lines[0].Trim(), out latest))
            {
                TraceLib.Warn("Invalid version file.", url);
                return auto ? null : Strings.Update_CannotConnect;
            }

            if (latest > Assembly.GetExecutingAssembly().GetName().Version)
            {
                // If the file has no second line, the check URL itself is offered as the download
                // location.
                return string.Format(Strings.Update_NewVersion, latest, lines.Length > 1 ? lines[1].Trim() : url);
            }

            // When already up to date, the automatic check returns null and the manual one returns
            // the latest-version message.
            return auto ? null : Strings.Update_Latest;
        }

        private static UpdateController _Instance = new UpdateController();
    }
}
