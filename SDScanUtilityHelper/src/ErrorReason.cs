namespace Sony.SDScanUtility
{
    /// <summary>
    /// エラー要因 (Helperの結果コード、ToolのMediaInformationData.Statusで共通)
    /// </summary>
    /// <Remarks>値はそのままData3領域の結果コード(1byte)になります。</Remarks>
    public enum ErrorReason : byte
    {
        /// <summary>
        /// 正常終了
        /// </summary>
        Success = 0,

        GetVolumeNameForVolumeMountPoint = 1,
        CreateFileV = 2,
        CreateFileP = 3,
        DeviceIoControl_IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS_1 = 4,
        DeviceIoControl_IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS_2 = 5,
        DeviceIoControl_FSCTL_UNLOCK_VOLUME_V = 6,
        SetFilePointerEx = 7,
        ReadFile = 8,
        CloseHandleV = 9,
        CloseHandleP = 10,

        /// <summary>
        /// キャラクタコード不一致(対象外のカード)
        /// </summary>
        NotSupportedMedia = 20,

        /// <summary>
        /// 停止要求による中断
        /// </summary>
        Canceled = 21,

        /// <summary>
        /// 不明(未確認)
        /// </summary>
        Unknown = 253,

        /// <summary>
        /// 未対応のバージョン・コマンド (MemoryMappedFileInfo.NotSupportValue)
        /// </summary>
        NotSupport = 255,
    }
}
