/*
 * Builds the machine-wide application data path by joining the CommonApplicationData special
 * folder, the company folder and the application folder with the platform separator.
 */
namespace Sony.SDScanUtility
{
    using System;
    using System.IO;

    /// <summary>
    /// 共通パスクラス 
    /// </summary>
    class CommonPath
    {
        /// <summary>
        /// 社名フォルダ
        /// </summary>
        private const string CompanyFolder = "Sony Corporation";
        /// <summary>
        /// アプリケーションデータフォルダ
        /// </summary>
        private const string ApplicationDataFolder = "SDScanUtility";

        /// <summary>
        /// アプリケーションデータフォルダを取得 
        /// </summary>
        /// <returns>アプリケーションデータフォルダ</returns>
        public static string GettApplicationDataFolderPath()
        {
            // The result has no trailing separator, so callers append one before a file name, as
            // TraceLib.CheckFile does. The folder is not created here and need not exist.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                                Path.DirectorySeparatorChar +
                                                CompanyFolder +
                                                Path.DirectorySeparatorChar +
                                                ApplicationDataFolder;
        }
    }
}
