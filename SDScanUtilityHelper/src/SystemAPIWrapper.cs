/*
 * Turns SystemAPI's handle operations into a drive session. Open closes any earlier session, opens
 * the volume, locks it and opens the physical disk behind it. SeekRead then reads whole pages from
 * that disk, and Close undoes all three steps. Failures in Open and SeekRead surface as
 * SystemAPIException.
 */
namespace Sony.SDScanUtility
{
    using System;
    using System.Security.Permissions;

    /// <summary>
    /// Windows32APIに対するラッパークラス
    /// </summary>
    public class SystemAPIWrapper : SystemAPI
    {
        /// <summary>
        /// Every SeekRead goes through this delegate, which the constructor binds to ApiSeekRead.
        /// </summary>
        private Action<uint, ushort, byte[], ushort> DoRead;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SystemAPIWrapper()
        {
            DoRead = ApiSeekRead;
        }
        /// <summary>
        /// ドライブをオープンする
        /// </summary>
        /// <param name="drive">指定ドライブ(例：E:)</param>
        public void Open(string drive)
        {
            // Releases handles from an earlier Open first, so calling Open twice does not leave
            // the previous volume locked or open.
            Close();

            // The order matters: the lock and the disk-number lookup in PhysicalDriveOpen both
            // need the volume handle opened here. If a later step throws, the handles already
            // opened stay set until the next Close or Open.
            VolumeOpen(drive);
            Lock();
            PhysicalDriveOpen();
        }

        /// <summary>
        /// ドライブをクローズする
        /// </summary>
        public void Close()
        {
            //例外が出た場合は、処理中断しているので、Unlockはスルー
            try
            {
                // Unlock runs first because it needs the volume handle that VolumeClose clears.
                // Each step has its own try, so one failure does not skip the rest.
                Unlock();
            }
            catch (Exception)
            {
            }
            //例外が出た場合は、処理中断しているので、PhysicalDriveCloseはスルー
            try
            {
                PhysicalDriveClose();
            }
            catch (Exception)
            {
            }

            //例外が出た場合は、処理中断しているので、VolumeCloseはスルー
            try
            {
                VolumeClose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ドライブをロックする
        /// </summary>
        public void Lock()
        {
            IoctlLock();
        }

        /// <summary>
        /// ドライブをアンロックする
        /// </summary>
        public void Unlock()
        {
            IoctlUnlock();
        }

        /// <summary>
        /// ページ位置から指定ページサイズ分を読む
        /// </summary>
        public void SeekRead(uint PageOffset, ushort NumberOfPage, byte[] Buffer, ushort PageSize)
        {
            DoRead(PageOffset, NumberOfPage, Buffer, PageSize);
        }

        private void ApiSeekRead(uint PageOffset, ushort NumberOfPage, byte[] Buffer, ushort PageSize)
        {
            // Casts to long before multiplying so large page offsets cannot overflow. For example,
            // SignaturePage 1 with PageSize 512 seeks to byte 512.
            SetFilePointerEx((long)PageOffset * PageSize, StartPoint.Begin);
            // Requests PageSize * NumberOfPage bytes (512 for one 512-byte page), so Buffer must
            // hold at least that many.
            ReadFile(Buffer, PageSize * NumberOfPage, out uint readsize);

            // A ReadFile call that succeeds but returns fewer bytes than requested is still
            // treated as a read failure.
            if (readsize != PageSize * NumberOfPage)
            {
                // Win32LastError is 0 after a successful ReadFile, so a short read is reported
                // with code 0.
                throw new SystemAPIException(ErrorReason.ReadFile, Win32LastError);
            }
        }
    }
}
