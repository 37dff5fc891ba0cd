/*
 * Base for commands that work on the shared data areas. Each instance holds the byte[][] of area
 * buffers, and the four constants index it: parameters (0), command-specific data (1), result code
 * (2) and result/error data (3). This is the same order as MemoryMappedFileInfo.DataAreaList,
 * whose ResultAreaIndex is also 2.
 */
namespace Sony.SDScanUtility
{
    /// <summary>
    /// コマンドのBaseクラスです。
    /// </summary>
    public abstract class CommandBase
    {
        /// <summary>
        /// パラメータ情報格納領域
        /// </summary>
        /// <Remarks>OptionとHelperが周知している情報です。</Remarks>
        public const int DataAreaCmdPram = 0;

        /// <summary>
        /// コマンド固有情報格納領域
        /// </summary>
        /// <Remarks>OptionとHelperが周知している情報です。</Remarks>
        public const int DataAreaCmdData = 1;

        /// <summary>
        /// コマンド実行結果格納領域
        /// </summary>
        /// <Remarks>OptionとHelperが周知している情報です。</Remarks>
        public const int DataAreaResultCode = 2;

        /// <summary>
        /// エラー情報格納領域
        /// </summary>
        /// <Remarks>OptionとHelperが周知している情報です。</Remarks>
        public const int DataAreaResultData = 3;

        /// <summary>
        /// ファイルデータ列
        /// </summary>
        protected byte[][] FileDataList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fileDataList">メモリマップトファイルのデータ列</param>
        public CommandBase(byte[][] fileDataList)
        {
            // Keeps the caller's array reference rather than a copy. A derived command therefore
            // reads and writes the very buffers the caller copies to and from shared memory, for
            // example MemoryMappedFileLib.MMFDataList.
            this.FileDataList = fileDataList;
        }
    }
}
