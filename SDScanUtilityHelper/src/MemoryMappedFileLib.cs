/*
 * Connects the service to the named shared memory block it exchanges data through. Initialize
 * creates or opens the block, opens one view accessor per MemoryMappedFileInfo.DataAreaList entry,
 * and allocates a same-sized managed buffer for each in MMFDataList. Callers work on those
 * buffers. GetMemoryMappedFileData copies every area in, SetMemoryMappedFileData copies every
 * buffer out, and SetResultValue overwrites only the result area on both sides. Views and buffers
 * stay index-aligned, so index 2 is always the result area.
 */
namespace Sony.SDScanUtility
{
    using System.Security;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Security.AccessControl;

    class MemoryMappedFileLib
    {
        /// <summary>
        /// セキュリティ付き共有メモリファイル
        /// </summary>
        private MemoryMappedFile MMFObject;

        /// <summary>
        /// 共有メモリ情報
        /// </summary>
        private MemoryMappedFileSecurity MMFSecurity;

        /// <summary>
        /// MMFデータアクセッサ群
        /// </summary>
        private MemoryMappedViewAccessor[] MMVAList;

        /// <summary>
        /// MMFデータ領域
        /// </summary>
        private byte[][] _MMFDataList;

        /// <summary>
        /// Returns the same arrays for the object's whole lifetime. Because ReadArray fills the
        /// existing arrays in place, a command handed this reference sees fresh data after every
        /// GetMemoryMappedFileData.
        /// </summary>
        public byte[][] MMFDataList
        {
            get
            {
                return _MMFDataList;
            }

            private set
            {
                _MMFDataList = value;
            }
        }

        /// <summary>
        /// Initialize runs here, so a failure to create the mapping or its views surfaces as an
        /// exception from the constructor.
        /// </summary>
        public MemoryMappedFileLib()
        {
            Initialize();
        }

        /// <summary>
        /// セットアップメソッド
        /// </summary>
        private void Initialize()
        {
            MMFSecurity = new System.IO.MemoryMappedFiles.MemoryMappedFileSecurity();
            // Grants read and write on the mapping to the Everyone group, so processes under other
            // accounts can open the same name.
            MMFSecurity.AddAccessRule(new System.Security.AccessControl.AccessRule<MemoryMappedFileRights>(
            "Everyone", MemoryMappedFileRights.ReadWrite, AccessControlType.Allow));
            TraceLib.Debug($"MemoryMappedFileLib AddAccessRule OK.");

            // Opens the block if the name already exists; otherwise creates one of
            // DataAreaTotalSize (16384) bytes under ServiceConfig.MappedFileName. The handle is
            // made inheritable by child processes.
            MMFObject = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(ServiceConfig.MappedFileName,
                                                                                  MemoryMappedFileConfig.DataAreaTotalSize,
                                                                                  MemoryMappedFileAccess.ReadWriteExecute,
                                                                                  MemoryMappedFileOptions.None,
                                                                                  MMFSecurity,                                                                             
                                                                                  System.IO.HandleInheritability.Inheritable);
            TraceLib.Debug($"MemoryMappedFileLib CreateOrOpen OK.");
            MMVAList = new MemoryMappedViewAccessor[MemoryMappedFileInfo.DataAreaList.Length];
            MMFDataList = new byte[MemoryMappedFileInfo.DataAreaList.Length][];

            int index = 0;
            foreach (MemoryMappedFileInfo.DataArea dataArea in MemoryMappedFileInfo.DataAreaList)
            {
                // Each view covers only its own area, so position 0 in a view is the area's first
                // byte. For example, index 2 maps offset 8192 for 4096 bytes.
                MMVAList[index] = MMFObject.CreateViewAccessor(dataArea.Offset, dataArea.Size, MemoryMappedFileAccess.ReadWriteExecute);
                MMFDataList[index] = new byte[dataArea.Size];
                index++;
            }
            TraceLib.Debug($"MemoryMappedFileLib Setup OK.");
        }

        /// <summary>
        /// MMFの情報をラップした情報からデータ領域に格納する
        /// </summary>
        public void GetMemoryMappedFileData()
        {
            for (int index = 0; index < MMVAList.Length; index++)
            {
                // Copies each whole area, starting at view position 0, into its buffer.
                MMVAList[index].ReadArray(0, MMFDataList[index], 0, MMFDataList[index].Length);
            }
        }

        /// <summary>
        /// データ領域からラップした情報を格納する
        /// </summary>
        public void SetMemoryMappedFileData()
        {
            for (int index = 0; index < MMVAList.Length; index++)
            {
                // Writes every buffer back in full, so all four areas in shared memory take the
                // current buffer contents.
                MMVAList[index].WriteArray(0, MMFDataList[index], 0, MMFDataList[index].Length);
            }
        }

        /// <summary>
        /// 結果コード領域に255を格納する
        /// </summary>
        public void SetResultValue(byte value = (byte)MemoryMappedFileInfo.NotSupportValue)
        {
            // With Fill's default length of 0, every byte of the result buffer is set. The default
            // value gives 4096 bytes of 255.
            MMFDataList[MemoryMappedFileInfo.ResultAreaIndex].Fill(value);
            // Only the result area is written to shared memory; the other areas and their buffers
            // stay as they are.
            MMVAList[MemoryMappedFileInfo.ResultAreaIndex].WriteArray(0, MMFDataList[MemoryMappedFileInfo.ResultAreaIndex], 0, MMFDataList[MemoryMappedFileInfo.ResultAreaIndex].Length);
        }
    }
}
