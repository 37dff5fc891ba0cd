using Sony.SDScanUtility;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// Every area reserves 4096 bytes, so DataAreaTotalSize is 16384, area 2 starts at 4096,
    /// area 3 at 8192 and area 4 at 12288. The tool and the helper service must use the same layout, so
    /// changing DataAreaSize moves every offset and the total on both sides.
    /// </summary>
    class MemoryMappedFileConfig
    {
        /// <summary>
        /// Reserve size of data area
        /// </summary>
        public const int DataAreaSize = 4 * 1024;

        /// <summary>
        /// Data area 1 size
        /// </summary>
        public const int DataArea1Size = DataAreaSize;
        /// <summary>
        /// Data area 2 size
        /// </summary>
        public const int DataArea2Size = DataAreaSize;
        /// <summary>
        /// Data area 3 size
        /// </summary>
        public const int DataArea3Size = DataAreaSize;
        /// <summary>
        /// Data area 4 size
        /// </summary>
        public const int DataArea4Size = DataAreaSize;
        /// <summary>
        /// Total size of data areas
        /// </summary>
        public const int DataAreaTotalSize = DataArea1Size + DataArea2Size + DataArea3Size + DataArea4Size;

        /// <summary>
        /// Data area 1 offset
        /// </summary>
        public const int DataArea1Offset = 0;
        /// <summary>
        /// Data area 2 offset
        /// </summary>
        public const int DataArea2Offset = DataArea1Offset + DataArea1Size;
        /// <summary>
        /// Data area 3 offset
        /// </summary>
        public const int DataArea3Offset = DataArea2Offset + DataArea2Size;
        /// <summary>
        /// Data area 4 offset
        /// </summary>
        public const int DataArea4Offset = DataArea3Offset + DataArea3Size;
    }
}
