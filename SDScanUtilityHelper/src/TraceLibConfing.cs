namespace Sony.SDScanUtility.Config
{
    using System;

    /// <summary>
    /// TraceLibの出力設定 (Helper)
    /// </summary>
    internal static class TraceLibConfing
    {
        /// <summary>
        /// 出力先フォルダ
        /// </summary>
        public static readonly string OutputDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// ファイル名suffix
        /// </summary>
        public const string OutputFileNameSuffix = "Helper";
    }
}
