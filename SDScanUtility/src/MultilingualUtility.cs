namespace Sony.SDScanUtility
{
    /// <summary>
    /// 言語ごとのレイアウト値
    /// </summary>
    internal static class MultilingualUtility
    {
        /// <summary>
        /// メインフォームの内容の最小幅
        /// </summary>
        public static int MainFormWidth
        {
            get { return 444; }
        }

        /// <summary>
        /// Startボタンの幅
        /// </summary>
        public static int StartButtonWidth
        {
            get { return 60; }
        }
    }
}
