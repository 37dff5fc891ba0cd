namespace Sony.SDScanUtility
{
    using System;

    /// <summary>
    /// ドライブチェックコマンド
    /// </summary>
    /// <Remarks>Data1領域のバージョンを確認し、コマンドIDに対応するDriveCheckBaseに渡します。</Remarks>
    public class DriveCheckCommand : CustumCommandBase
    {
        /// <summary>
        /// ドライブ情報収集コマンド一覧
        /// </summary>
        private readonly DriveCheckBase[] DriveCheckList;

        /// <summary>
        /// 実行中のドライブ情報収集コマンド
        /// </summary>
        private DriveCheckBase CurrentDriveCheck;

        private bool _StopRequest;

        /// <summary>
        /// 停止要求(実行中のドライブ情報収集コマンドにも伝える)
        /// </summary>
        public override bool StopRequest
        {
            get
            {
                return _StopRequest;
            }

            set
            {
                _StopRequest = value;
                DriveCheckBase driveCheck = CurrentDriveCheck;
                if (driveCheck != null)
                {
                    driveCheck.StopRequest = value;
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fileDataList">メモリマップトファイルのデータ列</param>
        public DriveCheckCommand(byte[][] fileDataList) : base(fileDataList)
        {
            DriveCheckList = new DriveCheckBase[] { new ReadSDSigunatureCommand(fileDataList) };
        }

        /// <summary>
        /// 対応可否を返す
        /// </summary>
        /// <param name="command">コマンドアクション</param>
        /// <returns>True:対応 False:未対応</returns>
        public override bool IsSupport(int command)
        {
            return command == DriveCheckCommandInfo.CustomCommandDriveCheck;
        }

        /// <summary>
        /// コマンド実行
        /// </summary>
        /// <param name="command">実行コマンド</param>
        public override void ExecuteCmd(int command)
        {
            ulong version = BitConverter.ToUInt64(FileDataList[DataAreaCmdPram], DriveCheckCommandInfo.Data1OffsetVersion);
            if (version < DriveCheckCommandInfo.SupportMinVersion || version > DriveCheckCommandInfo.SupportMaxVersion)
            {
                TraceLib.Warn("DriveCheckCommand not supported version.", version);
                FileDataList[DataAreaResultCode].Fill((byte)MemoryMappedFileInfo.NotSupportValue);
                return;
            }

            ulong commandID = BitConverter.ToUInt64(FileDataList[DataAreaCmdPram], DriveCheckCommandInfo.Data1OffsetCommandID);
            foreach (DriveCheckBase driveCheck in DriveCheckList)
            {
                if (driveCheck.IsSupport(commandID))
                {
                    CurrentDriveCheck = driveCheck;
                    driveCheck.StopRequest = StopRequest;
                    try
                    {
                        driveCheck.ExecuteCmd(command, commandID);
                    }
                    finally
                    {
                        CurrentDriveCheck = null;
                    }
                    return;
                }
            }

            TraceLib.Warn("DriveCheckCommand not supported command ID.", commandID);
            FileDataList[DataAreaResultCode].Fill((byte)MemoryMappedFileInfo.NotSupportValue);
        }
    }
}
