/*
 * Fixed layout of the mapped block: four 4096-byte areas placed back to back.
 * DriveCheckCommandInfo gives the version, command ID and drive letter offsets inside the first
 * area and the custom command code 128. ReadSDSigunatureCommandInfo gives where the signature
 * command puts its result byte, Win32 error and character code in the third area. It also gives
 * which 512-byte page it reads and where fields sit in that page once copied to the start of the
 * fourth area. The other side must use the same numbers.
 */
namespace Sony.SDScanUtility
{
    /// <summary>
    /// Lists the areas in index order. MemoryMappedFileLib creates one view and one buffer per
    /// entry, so this order defines what the CommandBase area indices refer to.
    /// </summary>
    internal class MemoryMappedFileInfo
    {
        /// <summary>
        /// Size and byte offset of one area within the mapped block.
        /// </summary>
        public struct DataArea
        {
            public int Size;
            public int Offset;

            public DataArea(int size, int offset)
            {
                this.Size = size;
                this.Offset = offset;
            }
        }

        /// <summary>
        /// Third area, matching CommandBase.DataAreaResultCode; SetResultValue fills this area.
        /// </summary>
        public const int ResultAreaIndex = 2;
        /// <summary>
        /// 255 fits in a byte, so SetResultValue can write it into every byte of the result area.
        /// </summary>
        public const int NotSupportValue = 255;
        /// <summary>
        /// Offsets from MemoryMappedFileConfig are 0, 4096, 8192 and 12288, each area 4096 bytes
        /// long, ending at DataAreaTotalSize 16384.
        /// </summary>
        public static readonly DataArea[] DataAreaList = {
                                                         new DataArea(MemoryMappedFileConfig.DataArea1Size, MemoryMappedFileConfig.DataArea1Offset),
                                                         new DataArea(MemoryMappedFileConfig.DataArea2Size, MemoryMappedFileConfig.DataArea2Offset),
                                                         new DataArea(MemoryMappedFileConfig.DataArea3Size, MemoryMappedFileConfig.DataArea3Offset),
                                                         new DataArea(MemoryMappedFileConfig.DataArea4Size, MemoryMappedFileConfig.DataArea4Offset)
                                                     };
    }

    /// <summary>
    /// ドライブチェックコマンド定義
    /// </summary>
    /// <Remarks>Option.exeと関係するクラスは「MemoryMappedFileInfo.cs」です。</Remarks>
    internal class DriveCheckCommandInfo
    {
        /// <summary>
        /// サポート範囲(最小値)
        /// </summary>
        public const ulong SupportMinVersion = 0;

        /// <summary>
        /// サポート範囲(最大値)
        /// </summary>
        public const ulong SupportMaxVersion = 0;

        /// <summary>
        /// ドライブコマンドID(SD識別情報読み出し)
        /// </summary>
        public const ulong CommandIDReadSDSigunature = 1;

        /// <summary>
        /// Data1領域バージョンオフセット
        /// </summary>
        public const int Data1OffsetVersion = 0;

        /// <summary>
        /// Data1領域コマンドIDオフセット
        /// </summary>
        public const int Data1OffsetCommandID = 8;

        /// <summary>
        /// Data1領域ドライブレターオフセット(ASCII 1byte 例:'E')
        /// </summary>
        public const int Data1OffsetDrive = 16;

        /// <summary>
        /// サービスのカスタムコマンド(ドライブチェック)
        /// </summary>
        /// <Remarks>Windowsのカスタムコマンドは128～255です。</Remarks>
        public const int CustomCommandDriveCheck = 128;
    }

    /// <summary>
    /// MMFデータ領域
    /// </summary>
    /// <Remarks>Option.exeと関係するクラスは「MemoryMappedFileInfo.cs」です。</Remarks>
    internal class MemoryMappedFileConfig
    {
        /// <summary>
        /// データ領域サイズ
        /// </summary>
        public const int DataAreaSize = 4096;

        /// <summary>
        /// データ1サイズ
        /// </summary>
        public const int DataArea1Size = DataAreaSize;

        /// <summary>
        /// データ2サイズ
        /// </summary>
        public const int DataArea2Size = DataAreaSize;

        /// <summary>
        /// データ3サイズ
        /// </summary>
        public const int DataArea3Size = DataAreaSize;

        /// <summary>
        /// データ4サイズ
        /// </summary>
        public const int DataArea4Size = DataAreaSize;

        /// <summary>
        /// データ領域合計サイズ
        /// </summary>
        public const int DataAreaTotalSize = DataArea1Size + DataArea2Size + DataArea3Size + DataArea4Size;

        /// <summary>
        /// データ1オフセット
        /// </summary>
        public const int DataArea1Offset = 0;

        /// <summary>
        /// データ2オフセット
        /// </summary>
        public const int DataArea2Offset = DataArea1Offset + DataArea1Size;

        /// <summary>
        /// データ3オフセット
        /// </summary>
        public const int DataArea3Offset = DataArea2Offset + DataArea2Size;

        /// <summary>
        /// データ4オフセット
        /// </summary>
        public const int DataArea4Offset = DataArea3Offset + DataArea3Size;
    }

    /// <summary>
    /// SD識別情報読み出しコマンド情報
    /// </summary>
    /// <Remarks>Option.exeと関係するクラスは「MemoryMappedFileInfo.cs」です。</Remarks>
    internal class ReadSDSigunatureCommandInfo
    {
        /// <summary>
        /// 実行コマンドID(SD識別情報読み出し)
        /// </summary>
        public const int CommandIDReadSDSignature = 1;

        /// <summary>
        /// コマンド実行結果コードサイズ
        /// </summary>
        public const int ResultCodeSize = 1;

        /// <summary>
        /// シグネチャ格納領域のデータ長
        /// </summary>
        public const int LengthSignatureData = 80;

        /// <summary>
        /// キャラクタコード格納領域の固定長
        /// </summary>
        public const int LengthCharacterCode = 16;

        /// <summary>
        /// コマンド実行結果Data3領域オフセット
        /// </summary>
        public const int Data3OffsetResult = 0;

        /// <summary>
        /// キャラクタコードData3領域オフセット
        /// </summary>
        public const int Data3OffsetCode = 0x8;

        /// <summary>
        /// Win32エラーコード(UInt32)Data3領域オフセット
        /// </summary>
        public const int Data3OffsetWin32Error = 0x4;

        /// <summary>
        /// 応答待ちの結果コード。Optionは要求前にData3領域をこの値で埋め、Helperが上書きするまで待ちます。
        /// </summary>
        public const byte ResultWaiting = 0xFE;

        /// <summary>
        /// シグネチャを格納しているページ(物理ドライブ先頭からのページ位置)
        /// </summary>
        public const uint SignaturePage = 1;

        /// <summary>
        /// ページサイズ。シグネチャのページはそのままData4領域の先頭に格納します。
        /// </summary>
        public const ushort PageSize = 512;

        /// <summary>
        /// キャラクタコードData4領域オフセット
        /// </summary>
        public const int Data4OffsetCharacterCode = 0x0;

        /// <summary>
        /// ライフ情報1Data4領域オフセット
        /// </summary>
        public const int Data4OffsetLifeInformation1 = 0x10;

        /// <summary>
        /// ライフ情報2Data4領域オフセット
        /// </summary>
        public const int Data4OffsetLifeInformation2 = 0x18;

        /// <summary>
        /// 交代し残しブロック率Data4領域オフセット
        /// </summary>
        public const int Data4OffsetSpareBlockRate = 0x54;

        /// <summary>
        /// SD製品名Data4領域オフセット
        /// </summary>
        public const int Data4OffsetProductName = 0xC0;

        /// <summary>
        /// SD製品名Data4領域サイズ
        /// </summary>
        public const int Data4SizeProductName = 0x10;

        /// <summary>
        /// キャラクタコード(SONY独自のフォーマット)
        /// </summary>
        public const string CharacterCode = "SDZ FOR SONY V03";
    }
}
