namespace Sony.SDScanUtility
{
    /// <summary>
    /// ドライブ情報収集コマンド用ベースクラス
    /// </summary>
    public abstract class DriveCheckBase : CommandBase
    {
        /// <summary>
        /// 停止要求
        /// </summary>
        public abstract bool StopRequest { protected get; set; }

        /// <summary>
        /// 対応可否を返す
        /// </summary>
        /// <param name="commandID">対象とするコマンドID</param>
        /// <returns>True:対応 False:未対応</returns>
        public abstract bool IsSupport(ulong commandID);

        /// <summary>
        /// コマンド実行
        /// </summary>
        /// <param name="command">コマンドアクション</param>
        /// <param name="commandID">実行するコマンドID</param>
        public abstract void ExecuteCmd(int command, ulong commandID);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DriveCheckBase(byte[][] fileDataList) : base(fileDataList)
        { }
    }
}
