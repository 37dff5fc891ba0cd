using System.Drawing;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// メインフォーム・タスクトレイに表示するメディア情報
    /// </summary>
    public class MediaInformationResource
    {
        /// <summary>
        /// モデル名
        /// </summary>
        public string ModelName { get; set; } = string.Empty;

        /// <summary>
        /// 状態メッセージ
        /// </summary>
        public string StatusMessage { get; set; } = string.Empty;

        /// <summary>
        /// 状態画像
        /// </summary>
        public Image StatusImage { get; set; }

        /// <summary>
        /// タスクトレイアイコン
        /// </summary>
        public Icon TaskTrayIcon { get; set; }
    }
}
