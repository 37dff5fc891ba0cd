/*
 * Reads and writes the user settings as XML in the user's application data folder, using
 * XmlSerializer on the SettingXml root. LoadSetting must run before CurrentSetting is used. It
 * always leaves a non-null object, falling back to a new default one when the file is absent or
 * cannot be read.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// 設定ファイル(XML)のルート
    /// </summary>
    [XmlRoot("setting")]
    public class SettingXml
    {
        /// <summary>
        /// ユーザー設定
        /// </summary>
        [XmlElement("user")]
        public SettingXmlForUser User { set; get; } = new SettingXmlForUser();
    }

    /// <summary>
    /// 設定ファイルの読み書き
    /// </summary>
    /// <Remarks>ユーザーのアプリケーションデータフォルダに保存します。</Remarks>
    internal static class SettingUtil
    {
        /// <summary>
        /// 設定ファイル名
        /// </summary>
        private const string SettingFileName = "Setting.xml";

        /// <summary>
        /// 現在の設定
        /// </summary>
        public static SettingXml CurrentSetting { get; private set; }

        /// <summary>
        /// 設定ファイルのパス
        /// </summary>
        public static string SettingFilePath
        {
            get
            {
                // The path is built on every call from the roaming application data folder, two
                // fixed subfolder names and the file name.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sony Corporation", "SDScanUtility", SettingFileName);
            }
        }

        /// <summary>
        /// 設定を読み込む。ファイルがない・読めない場合は既定値
        /// </summary>
        public static void LoadSetting()
        {
            try
            {
                if (File.Exists(SettingFilePath))
                {
                    using (FileStream stream = File.OpenRead(SettingFilePath))
                    {
                        // The method returns from inside the using block only after a successful
                        // deserialize. Any exception is logged and falls through to the default
                        // below.
                        CurrentSetting = (SettingXml)new XmlSerializer(typeof(SettingXml)).Deserialize(stream);
                        return;
                    }
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("Failed to load the setting.");
                TraceLib.Error(exp);
            }

            CurrentSetting = new SettingXml();
        }

        /// <summary>
        /// 設定を保存する
        /// </summary>
        /// <param name="setting">設定</param>
        public static void SaveSetting(SettingXml setting)
        {
            // The folder is created first because it may not exist before the first save, and
            // File.Create overwrites any existing file. Exceptions reach the caller, and
            // CurrentSetting is not changed by this method.
            Directory.CreateDirectory(Path.GetDirectoryName(SettingFilePath));
            using (FileStream stream = File.Create(SettingFilePath))
            {
                new XmlSerializer(typeof(SettingXml)).Serialize(stream, setting);
            }
        }
    }
}
