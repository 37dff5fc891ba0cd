/*
 * Static logger for the service. On first use it reads an enable bitmask from the registry and
 * adds bits when marker files exist in the common application data folder. If the file bit is set,
 * it rotates the log file and attaches a file listener to System.Diagnostics.Trace. Each level
 * method then writes a timestamped, thread-tagged line only when its level bit is in LogMode.
 * Every setup and write step swallows its own exceptions, so logging problems never reach the
 * caller.
 */
namespace Sony.SDScanUtility
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Windows.Forms;

    using Microsoft.Win32;

    using Sony.SDScanUtility.Config;

    /// <summary>
    /// トレースライブラリ
    /// </summary>
    internal static class TraceLib
    {
        #region ログ出力モード

        #region モード無し

        /// <summary>
        /// モード無し
        /// </summary>
        private const int LogModeOff = 0x00000000;

        #endregion

        #region Info

        /// <summary>
        /// デバッグログ :Info0
        /// </summary>
        private const int LogModeInfo0 = 0x00000001;

        #endregion

        #region Trace

        /// <summary>
        /// デバッグログ :Trace出力
        /// </summary>
        private const int LogModeTrace0 = 0x00000010;

        #endregion

        #region Warn

        /// <summary>
        /// デバッグログ :Warnning出力
        /// </summary>
        private const int LogModeWarn0 = 0x00000100;

        #endregion

        #region Error

        /// <summary>
        /// デバッグログ :Error出力
        /// </summary>
        private const int LogModeError0 = 0x00001000;

        #endregion

        #region Debug

        /// <summary>
        /// デバッグログ :Debug出力
        /// </summary>
        private const int LogModeDebug0 = 0x00010000;

        #endregion

        #region ファイル出力

        /// <summary>
        /// デバッグログ :ファイル出力
        /// </summary>
        private const int LogModeFile = 0x10000000;

        #endregion

        #endregion

        /// <summary>
        /// ログ出力モードのレジストリキー名(DWORD)
        /// </summary>
        private const string RegistryRegistryMode = "DebugLogMode";

        /// <summary>
        /// TRACE出力先テキスト
        /// </summary>
        private const string TraceFileName = "SDScanUtilityTraceLogOutput.txt";

        /// <summary>
        /// DEBUG出力先テキスト
        /// </summary>
        private const string DebugFileName = "SDScanUtilityDebugLogOutput.txt";

        /// <summary>
        /// ログ出力モードを固定で入れたい場所
        /// </summary>
        private static int LogMode;

        /// <summary>
        /// ファイル名prefix
        /// </summary>
        private const string OutputFileNamePRefix = "SDScanUtility_";

        /// <summary>
        /// ファイル名拡張子
        /// </summary>
        private const string OutputFileNameExtension = ".txt";

        /// <summary>
        /// バックアップファイル名拡張子
        /// </summary>
        private const string BackupFileNameExtension = ".bk.txt";

        /// <summary>
        /// バックアップファイルの容量
        /// </summary>
        private const long MaxFileSize = 512 * 1024;

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static TraceLib()
        {
            // Runs once, before the first TraceLib member is used, so setup is finished before any
            // message is tested against LogMode.
            DebugSetup();
            // Runs after DebugSetup so these lines reach the file listener attached there. They
            // appear only when the Info bit is set.
            OutputInformation();
        }

        #region Debug

        /// <summary>
        /// DEBUG
        /// </summary>
        private static void DebugSetup()
        {
            try
            {
                // CheckRegistry assigns LogMode outright while CheckFile only ORs bits into it, so
                // swapping the two calls would lose the marker-file bits.
                CheckRegistry();
                CheckFile();

                // With LogMode 0 no listener is attached and AutoFlush is left alone; every write
                // then fails its bit test anyway.
                if (LogMode != LogModeOff)
                {
                    // Without the file bit, enabled messages go only to the listeners Trace
                    // already has.
                    if ((LogMode & LogModeFile) != 0)
                    {
                        // The log lives in a fixed subfolder of TraceLibConfing.OutputDirectory.
                        // Its name is the prefix, then TraceLibConfing.OutputFileNameSuffix, then
                        // the extension; the backup differs only by its .bk.txt ending.
                        string directory = TraceLibConfing.OutputDirectory + Path.DirectorySeparatorChar + "SDScanUtility";

                        string logFileName = directory + Path.DirectorySeparatorChar + OutputFileNamePRefix + TraceLibConfing.OutputFileNameSuffix + OutputFileNameExtension;
                        string backupFileName = directory + Path.DirectorySeparatorChar + OutputFileNamePRefix + TraceLibConfing.OutputFileNameSuffix + BackupFileNameExtension;

                        // Rotation runs before the listener is created, so the listener starts on
                        // the current, rotated path.
                        FileBackup(logFileName, backupFileName);

                        // Creates the folder before the listener writes into it. On a first run
                        // FileBackup found no file and did nothing.
                        CreateDirectory(directory);

                        System.Diagnostics.TextWriterTraceListener listener = new System.Diagnostics.TextWriterTraceListener(logFileName);
                        // Trace.Listeners is process-wide, so this file also receives any other
                        // System.Diagnostics.Trace output from the process.
                        System.Diagnostics.Trace.Listeners.Add(listener);
                    }

                    // AutoFlush pushes each line to its listeners as it is written instead of
                    // holding it in a buffer.
                    System.Diagnostics.Trace.AutoFlush = true;
                }
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// ログ出力モードレジストリのチェック
        /// ※取得できない場合の初期値は「なし」
        /// </summary>
        private static void CheckRegistry()
        {
            try
            {
                // Reads the DWORD from HKLM, and a missing value yields LogModeOff. A missing key
                // makes GetValue return null, so the cast throws, as it also does for a
                // non-integer value; both cases land in the catch.
                LogMode = (int)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Sony Corporation\\SDScanUtility\\Debug", RegistryRegistryMode, LogModeOff);
            }
            catch (System.Exception)
            {
                LogMode = LogModeOff;
            }
        }

        /// <summary>
        /// フォルダの作成
        /// </summary>
        /// <param name="dir">対象フォルダパス</param>
        private static void CreateDirectory(string dir)
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists, so the permission
                // step below runs on every start.
                System.IO.Directory.CreateDirectory(dir);
                // Rule granting Everyone read and execute, inherited by subfolders and files.
                System.Security.AccessControl.FileSystemAccessRule rule = new System.Security.AccessControl.FileSystemAccessRule(
                    new System.Security.Principal.NTAccount("everyone"),
                    System.Security.AccessControl.FileSystemRights.ReadAndExecute,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None,
                    System.Security.AccessControl.AccessControlType.Allow);
                System.Security.AccessControl.DirectorySecurity directorySecurity = System.IO.Directory.GetAccessControl(dir);

                // SetAccessRule replaces any existing allow rule for that account instead of
                // adding a second one.
                directorySecurity.SetAccessRule(rule);
                // Any failure in this method is swallowed, and the folder keeps whatever
                // permissions it already had.
                System.IO.Directory.SetAccessControl(dir, directorySecurity);
            }
            catch
            { }
        }

        /// <summary>
        /// バックアップファイルの作成
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        private static void FileBackup(string sourceFileName, string destFileName)
        {
            try
            {
                if (System.IO.File.Exists(sourceFileName))
                {
                    // Rotates only once the log reaches MaxFileSize, 512 * 1024 = 524288 bytes; a
                    // 524287-byte file is left in place.
                    if (new System.IO.FileInfo(sourceFileName).Length >= MaxFileSize)
                    {
                        if (System.IO.File.Exists(destFileName))
                        {
                            // Replace moves the log into the backup's place and discards the old
                            // backup, so only one previous generation is kept. The null argument
                            // skips making a third copy.
                            System.IO.File.Replace(sourceFileName, destFileName, null);
                        }
                        else
                        {
                            // With no backup yet, the log is simply renamed. Either way the log
                            // path is free afterwards.
                            System.IO.File.Move(sourceFileName, destFileName);
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// TRACE出力ファイルチェック
        /// </summary>
        private static void CheckFile()
        {
            try
            {
                // The marker files are looked for in the common application data folder built by
                // CommonPath.
                string directory = CommonPath.GettApplicationDataFolderPath();

                if (File.Exists(directory + "\\" + TraceFileName))
                {
                    // A trace marker turns on file output plus Info, Trace, Warn and Error, but
                    // not Debug.
                    LogMode |= LogModeFile | LogModeInfo0 | LogModeTrace0 | LogModeWarn0 | LogModeError0;
                }

                if (File.Exists(directory + "\\" + DebugFileName))
                {
                    // A debug marker adds Debug as well. With a registry value of 0 this gives
                    // LogMode 0x10011111.
                    LogMode |= LogModeFile | LogModeInfo0 | LogModeTrace0 | LogModeWarn0 | LogModeError0 | LogModeDebug0;
                }
            }
            catch (System.Exception)
            {
                // Any failure here also discards the registry bits and turns logging off
                // completely.
                LogMode = LogModeOff;
            }
        }

        #endregion

        /// <summary>
        /// Writes one Info line each for product version, process bitness, OS version, service
        /// pack, OS bitness and runtime version.
        /// </summary>
        private static void OutputInformation()
        {
            Info($"Application version    : {Application.ProductVersion}");
            Info($"Application process    : {Environment.Is64BitProcess}");
            Info($"Windows Version        : {Environment.OSVersion}");
            Info($"Windows Service Pack   : {Environment.OSVersion.ServicePack}");
            Info($"Windows Process        : {Environment.Is64BitOperatingSystem}");
            Info($".Net Framework version : {Environment.Version}");
        }

        #region Info

        /// <summary>
        /// 通常のロガーです。
        /// </summary>
        /// <param name="Message">出力文字列</param>
        /// <param name="Mode">出力モード</param>
        private static void CommonWriteLineIf(this string Message, int Mode = LogModeOff)
        {
            // Extension on string. The default Mode of LogModeOff never matches, so callers must
            // pass a level bit.
            try
            {
                // The line reads timestamp (yyyy/MM/dd HH:mm:ss.fff), " : ", thread name, managed
                // thread id in parentheses, ": ", then the message. Unnamed threads give an empty
                // name, and the string is built even when the level is disabled.
                System.Diagnostics.Trace.WriteLineIf((Mode & LogMode) != 0, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " : " + System.Threading.Thread.CurrentThread.Name + "(" + System.Threading.Thread.CurrentThread.ManagedThreadId + "): " + Message);
            }
            catch (System.Exception)
            { }
        }

        /// <param name="msg">文字列</param>
        public static void Info(string msg)
        {
            CommonWriteLineIf(msg, LogModeInfo0);
        }

        #endregion

        #region Trace

        /// <param name="msg">文字列</param>
        public static void Trace(string msg)
        {
            CommonWriteLineIf(msg, LogModeTrace0);
        }

        /// <param name="msg">文字列</param>
        /// <param name="args">文字列</param>
        public static void Trace(string msg, params object[] args)
        {
            // Arguments are joined in parentheses after the message, so Trace("Open", "E:", 3)
            // writes Open(E:, 3).
            CommonWriteLineIf(msg + "(" + string.Join(", ", args) + ")", LogModeTrace0);
        }

        /// <param name="e">例外処理</param>
        public static void Trace(System.Exception e)
        {
            // Logs message and stack trace at Trace level; unlike Error(Exception), it omits the
            // exception type.
            Trace(e.Message + Environment.NewLine + e.StackTrace);
        }

        #endregion

        #region Warn

        /// <param name="msg">文字列</param>
        public static void Warn(string msg)
        {
            CommonWriteLineIf(msg, LogModeWarn0);
        }

        /// <param name="msg">文字列</param>
        /// <param name="args">文字列</param>
        public static void Warn(string msg, params object[] args)
        {
            // SystemAPI passes hex error codes here, so they appear in parentheses after its
            // message text.
            CommonWriteLineIf(msg + "(" + string.Join(", ", args) + ")", LogModeWarn0);
        }

        /// <param name="e">例外処理</param>
        public static void Warn(System.Exception e)
        {
            Warn(e.Message + Environment.NewLine + e.StackTrace);
        }

        #endregion

        #region Error

        /// <param name="msg">文字列</param>
        public static void Error(string msg)
        {
            CommonWriteLineIf(msg, LogModeError0);
        }

        /// <param name="e">例外処理</param>
        public static void Error(System.Exception e)
        {
            // Prefixes the full exception type name, for example System.IO.IOException: before the
            // message.
            Error(e.GetType().FullName + ":" + e.Message + Environment.NewLine + e.StackTrace);
        }

        #endregion

        #region Debug

        /// <param name="msg">文字列</param>
        public static void Debug(string msg)
        {
            // Debug lines appear only with bit 0x10000, which only the debug marker file or the
            // registry value can set.
            CommonWriteLineIf(msg, LogModeDebug0);
        }

        /// <param name="msg">文字列</param>
        /// <param name="args">文字列</param>
        public static void Debug(string msg, params object[] args)
        {
            CommonWriteLineIf(msg + "(" + string.Join(", ", args) + ")", LogModeDebug0);
        }

        /// <summary>
        /// byte配列をファイルに書き込み
        /// </summary>
        /// <param name="Data">byte配列</param>
        public static void DebugDump(this byte[] Data)
        {
            // Writes the dump regardless of LogMode.
            try
            {
                System.DateTime Now = DateTime.Now;
                // Dumps go to a folder under the all-users desktop, not the log folder.
                string Path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                Path += "\\SDScanUtility";
                System.IO.Directory.CreateDirectory(Path);
                // The name is DUMP_, the date, an underscore, the time to the second, another
                // underscore and the milliseconds padded to four digits (7 ms becomes 0007). Two
                // dumps in the same millisecond share a name, and the later one overwrites the
                // earlier.
                Path += "\\DUMP_" + Now.Year.ToString("0000") + Now.Month.ToString("00") + Now.Day.ToString("00");
                Path += "_" + Now.Hour.ToString("00") + Now.Minute.ToString("00") + Now.Second.ToString("00") + "_" + Now.Millisecond.ToString("0000") + ".bin";
                System.IO.File.WriteAllBytes(Path, Data);
            }
            catch (System.Exception)
            { }
        }

        #endregion

        /// <summary>
        /// 通常のロガーです。
        /// </summary>
        /// <param name="Message">出力文字列</param>
        [Obsolete("Please use the DebugWriteLineIf.")]
        public static void DebugWriteLine(this string Message)
        {
            // Writes through Trace without checking LogMode, using DateTime's culture-dependent
            // default format for the timestamp.
            try
            {
                System.Diagnostics.Trace.WriteLine(DateTime.Now + " : " + Message);
            }
            catch (Exception)
            { }
        }
    }
}
