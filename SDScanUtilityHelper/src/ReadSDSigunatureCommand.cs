namespace Sony.SDScanUtility
{
    using System;
    using System.Text;

    /// <summary>
    /// SD識別情報読み出しコマンド
    /// </summary>
    /// <Remarks>
    /// Data1領域のドライブレターのドライブを開き、シグネチャのページを読み出します。
    /// Data3領域に結果コード(ErrorReason)・Win32エラー・キャラクタコード、Data4領域にシグネチャのページを格納します。
    /// </Remarks>
    public class ReadSDSigunatureCommand : DriveCheckBase
    {
        /// <summary>
        /// 停止要求
        /// </summary>
        public override bool StopRequest { protected get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fileDataList">メモリマップトファイルのデータ列</param>
        public ReadSDSigunatureCommand(byte[][] fileDataList) : base(fileDataList)
        {
        }

        /// <summary>
        /// 対応可否を返す
        /// </summary>
        /// <param name="commandID">対象とするコマンドID</param>
        /// <returns>True:対応 False:未対応</returns>
        public override bool IsSupport(ulong commandID)
        {
            return commandID == DriveCheckCommandInfo.CommandIDReadSDSigunature;
        }

        /// <summary>
        /// コマンド実行
        /// </summary>
        /// <param name="command">コマンドアクション</param>
        /// <param name="commandID">実行するコマンドID</param>
        public override void ExecuteCmd(int command, ulong commandID)
        {
            byte[] result = FileDataList[DataAreaResultCode];
            byte[] signature = FileDataList[DataAreaResultData];
            result.Fill((byte)0);
            signature.Fill((byte)0);

            string drive = @"\\.\" + (char)FileDataList[DataAreaCmdPram][DriveCheckCommandInfo.Data1OffsetDrive] + ":";
            ErrorReason reason = ErrorReason.Success;
            SystemAPIWrapper api = new SystemAPIWrapper();
            try
            {
                api.Open(drive);

                if (StopRequest)
                {
                    reason = ErrorReason.Canceled;
                }
                else
                {
                    byte[] page = new byte[ReadSDSigunatureCommandInfo.PageSize];
                    api.SeekRead(ReadSDSigunatureCommandInfo.SignaturePage, 1, page, ReadSDSigunatureCommandInfo.PageSize);

                    Array.Copy(page, 0, signature, 0, page.Length);
                    Array.Copy(page, ReadSDSigunatureCommandInfo.Data4OffsetCharacterCode, result, ReadSDSigunatureCommandInfo.Data3OffsetCode, ReadSDSigunatureCommandInfo.LengthCharacterCode);

                    string code = Encoding.ASCII.GetString(page, ReadSDSigunatureCommandInfo.Data4OffsetCharacterCode, ReadSDSigunatureCommandInfo.LengthCharacterCode);
                    if (code != ReadSDSigunatureCommandInfo.CharacterCode)
                    {
                        TraceLib.Warn("ReadSDSigunatureCommand character code mismatch.", drive);
                        reason = ErrorReason.NotSupportedMedia;
                    }
                }
            }
            catch (SystemAPIException exp)
            {
                TraceLib.Warn("ReadSDSigunatureCommand SystemAPI error.", drive, exp.Reason, exp.Win32LastError);
                reason = exp.Reason;
                BitConverter.GetBytes((uint)exp.Win32LastError).CopyTo(result, ReadSDSigunatureCommandInfo.Data3OffsetWin32Error);
            }
            finally
            {
                api.Close();
            }

            result[ReadSDSigunatureCommandInfo.Data3OffsetResult] = (byte)reason;
        }
    }
}
