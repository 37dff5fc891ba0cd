/*
 * Thin layer over Win32 calls for raw disk access. HandleV holds the volume opened by VolumeOpen,
 * and HandleP the physical disk behind it, opened by PhysicalDriveOpen after asking the volume for
 * its disk extents. Locking goes through HandleV; seeking and reading go through HandleP. Each
 * wrapper clears Win32LastError, calls the API and captures Marshal.GetLastWin32Error at once. It
 * resets the code to 0 on success, or logs a warning and throws SystemAPIException with a reason
 * naming the failed call.
 */
namespace Sony.SDScanUtility
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Windows32API
    /// </summary>
    public class SystemAPI
    {
        /// <summary>
        /// GetLastError()の取得結果
        /// </summary>
        public int Win32LastError = 0;

        /// <summary>
        /// Physical disk handle; IntPtr.Zero means not open, which the close path checks.
        /// </summary>
        protected IntPtr HandleP = IntPtr.Zero;

        /// <summary>
        /// Volume handle used by Lock, Unlock and the disk-extent query; _ioctl treats IntPtr.Zero
        /// as nothing to do.
        /// </summary>
        protected IntPtr HandleV = IntPtr.Zero;

        /// <summary>
        /// ボリューム(ex. Globalt\E:)
        /// </summary>
        /// <param name="drive"></param>
        protected void VolumeOpen(string drive)
        {
            var returnCode = false;
            StringBuilder retVolumeName = new StringBuilder(260);

            Win32LastError = 0;
            // Appends a backslash, so E: becomes E:\ as a mount point path. Failure here throws
            // before any handle is opened.
            returnCode = Win32Import.GetVolumeNameForVolumeMountPoint(drive + "\\", retVolumeName, 260);

            // エラーコードを自分で取得する。
            Win32LastError = Marshal.GetLastWin32Error();

            if (returnCode == false)
            {
                TraceLib.Warn("SystemAPI GetVolumeNameForVolumeMountPoint Error : ", Win32LastError.ToString("X8"));
                throw new SystemAPIException(ErrorReason.GetVolumeNameForVolumeMountPoint, Win32LastError);
            }

            // CreateFile()（コマンド発行はしないので、アクセス権不要）
            try
            {
                Win32LastError = 0;
                // Opens the drive string as given, with read/write access and shared read/write so
                // other openers are not blocked.
                HandleV = Win32Import.CreateFile(drive, Win32Import.GENERIC_READ | Win32Import.GENERIC_WRITE, Win32Import.FILE_SHARE_READ | Win32Import.FILE_SHARE_WRITE, 0, Win32Import.OPEN_EXISTING, 0x20000000, 0);

                // エラーコードを自分で取得する。
                Win32LastError = Marshal.GetLastWin32Error();

                // Both zero and INVALID_HANDLE_VALUE count as failure. HandleV is reset to zero so
                // later close and ioctl calls skip it.
                if (HandleV != IntPtr.Zero && HandleV.ToInt32() != Win32Import.INVALID_HANDLE_VALUE)
                {
                    Win32LastError = 0;
                }
                else
                {
                    HandleV = IntPtr.Zero;
                    TraceLib.Warn("SystemAPI CreateFile(V) Error : ", Win32LastError.ToString("X8"));
                    throw new SystemAPIException(ErrorReason.CreateFileV, Win32LastError);
                }
            }
            catch
            {
                throw;
            }
            finally
            {

            }
        }

        /// <summary>
        /// フィジカルドライブ
        /// </summary>
        protected void PhysicalDriveOpen()
        {
            string FindPath = "\\\\.\\PhysicalDrive";
            string number = "";
            // The disk number comes from the volume handle, so VolumeOpen must have succeeded
            // first. A number of 2 gives \\.\PhysicalDrive2.
            GetDriveNumverV(ref number);
            FindPath = FindPath + number;

            // CreateFile()（PREAD/PWRITEしたいので、アクセス権必要）
            try
            {
                Win32LastError = 0;
                // Same access and sharing as the volume open; all seeks and reads later use this
                // handle.
                HandleP = Win32Import.CreateFile(FindPath, Win32Import.GENERIC_READ | Win32Import.GENERIC_WRITE, Win32Import.FILE_SHARE_READ | Win32Import.FILE_SHARE_WRITE, 0, Win32Import.OPEN_EXISTING, 0x20000000, 0);

                // エラーコードを自分で取得する。
                Win32LastError = Marshal.GetLastWin32Error();

                // As for the volume, a failed open leaves HandleP at zero and throws with reason
                // CreateFileP.
                if (HandleP != IntPtr.Zero && HandleP.ToInt32() != Win32Import.INVALID_HANDLE_VALUE)
                {
                    Win32LastError = 0;
                }
                else
                {
                    HandleP = IntPtr.Zero;
                    TraceLib.Warn("SystemAPI CreateFile(P) Error : ", Win32LastError.ToString("X8"));
                    throw new SystemAPIException(ErrorReason.CreateFileP, Win32LastError);
                }
            }
            catch
            {
                throw;
            }
            finally
            {

            }
        }

        /// <param name="deviceNumber"></param>
        protected void GetDriveNumverV(ref string deviceNumber)
        {
            int read = 0;
            Win32Import.VOLUME_DISK_EXTENTS volume_disk_extents = new Win32Import.VOLUME_DISK_EXTENTS();

            // The output buffer is exactly the marshalled size of VOLUME_DISK_EXTENTS. It is
            // allocated unmanaged and freed in the finally block even when the call throws.
            int stru_size = Marshal.SizeOf(volume_disk_extents);
            IntPtr ptr = Marshal.AllocHGlobal(stru_size);

            try
            {
                // エラーコードクリア
                Win32LastError = 0;

                // DeviceIoControl()
                var getResult = Win32Import.DeviceIoControl(HandleV, Win32Import.IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS,
                    IntPtr.Zero, 0, ptr, (uint)stru_size, ref read, IntPtr.Zero);

                // エラーコードを自分で取得する。
                Win32LastError = Marshal.GetLastWin32Error();

                // On success the buffer is marshalled back to the structure. Only the first
                // extent's DiskNumber is used, so a volume listed on several disks maps to the
                // first one.
                if (getResult)
                {
                    Win32LastError = 0;
                    volume_disk_extents = (Win32Import.VOLUME_DISK_EXTENTS)Marshal.PtrToStructure(ptr, typeof(Win32Import.VOLUME_DISK_EXTENTS));
                    // An empty extent array is reported with the _1 reason and Win32LastError 0,
                    // distinct from a failed call (_2) that carries the system code.
                    if (volume_disk_extents.Extents.Length == 0)
                    {
                        TraceLib.Warn("SystemAPI IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS1 Error");
                        throw new SystemAPIException(ErrorReason.DeviceIoControl_IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS_1, Win32LastError);
                    }
                    deviceNumber = volume_disk_extents.Extents[0].DiskNumber.ToString();
                }
                else
                {
                    TraceLib.Warn("SystemAPI IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS2 Error : ", Win32LastError.ToString("X8"));
                    throw new SystemAPIException(ErrorReason.DeviceIoControl_IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS_2, Win32LastError);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                try
                {
                    // Wrapped so an error while freeing cannot replace an exception already
                    // leaving the try block.
                    Marshal.FreeHGlobal(ptr);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// VオープンしたSDカードをクローズ
        /// </summary>
        protected void VolumeClose()
        {
            // Starts true so that closing a handle that was never opened is a no-op rather than an
            // error.
            var returnCode = true;

            // エラーコードクリア
            Win32LastError = 0;

            // CloseHandle()
            if (HandleV != IntPtr.Zero && HandleV.ToInt32() != Win32Import.INVALID_HANDLE_VALUE)
            {
                returnCode = Win32Import.CloseHandle(HandleV);
            }

            // エラーコードを自分で取得する。
            Win32LastError = Marshal.GetLastWin32Error();

            // Cleared before the failure check, so a failed close still marks the volume closed
            // and a second close does nothing.
            HandleV = IntPtr.Zero;

            if (returnCode == false)
            {
                TraceLib.Warn("SystemAPI CloseHandle(V) Error : ", Win32LastError.ToString("X8"));
                throw new SystemAPIException(ErrorReason.CloseHandleV, Win32LastError);
            }
        }

        /// <summary>
        /// POオープンしたSDカードをクローズ
        /// </summary>
        protected void PhysicalDriveClose()
        {
            // Mirrors VolumeClose: an unopened handle is skipped, and the handle is zeroed before
            // any throw.
            var returnCode = true;

            // エラーコードクリア
            Win32LastError = 0;

            // CloseHandle()
            if (HandleP != IntPtr.Zero && HandleP.ToInt32() != Win32Import.INVALID_HANDLE_VALUE)
            {
                returnCode = Win32Import.CloseHandle(HandleP);
            }

            // エラーコードを自分で取得する。
            Win32LastError = Marshal.GetLastWin32Error();

            HandleP = IntPtr.Zero;

            if (returnCode == false)
            {
                TraceLib.Warn("SystemAPI CloseHandle(P) Error : ", Win32LastError.ToString("X8"));
                throw new SystemAPIException(ErrorReason.CloseHandleP, Win32LastError);
            }
        }

        /// <summary>
        /// 指定サイズ分を読む（バッファーオーバーラン防止）
        /// </summary>
        protected unsafe void ReadFile(byte[] buffer, int bufferSize, out uint numberOfBytesRead)
        {
            // エラーコードクリア
            Win32LastError = 0;

            bool returnCode;

            // ReadFile()
            fixed (byte* ptr = buffer)
            {
                // fixed pins the managed buffer so the native read writes into it at a stable
                // address. bufferSize is the requested byte count and must stay within
                // buffer.Length.
                returnCode = Win32Import.ReadFile(HandleP, (IntPtr)ptr, bufferSize, out numberOfBytesRead, 0);
            }

            // エラーコードを自分で取得する。
            Win32LastError = Marshal.GetLastWin32Error();

            // A true result only means the call succeeded; numberOfBytesRead may still be smaller,
            // which SystemAPIWrapper checks.
            if (returnCode == true)
            {
                Win32LastError = 0;
            }
            else
            {
                TraceLib.Warn("SystemAPI ReadFile Error : ", Win32LastError.ToString("X8"));
                throw new SystemAPIException(ErrorReason.ReadFile, Win32LastError);
            }
        }

        /// <summary>
        /// ファイルポインタを移動（ページ位置から指定ページサイズ分を読む準備）
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="point"></param>
        protected void SetFilePointerEx(long offset, StartPoint point)
        {
            long newFilePointer = 0;

            // エラーコードクリア
            Win32LastError = 0;

            // SetFilePointerEx() kernel32.dll
            bool returnCode = Win32Import.SetFilePointerEx(HandleP, offset, out newFilePointer, GetStartPoint(point));

            // エラーコードを自分で取得する。
            Win32LastError = Marshal.GetLastWin32Error();

            // The offset is in bytes, relative to the point GetStartPoint maps. For example, 512
            // with Begin puts the next read at the second 512-byte page.
            if (returnCode == true)
            {
                Win32LastError = 0;
            }
            else
            {
                TraceLib.Warn("SystemAPI SetFilePointerEx Error : ", Win32LastError.ToString("X8"));
                throw new SystemAPIException(ErrorReason.SetFilePointerEx, Win32LastError);
            }
        }

        /// <summary>
        /// ドライブをロック
        /// </summary>
        protected void IoctlLock()
        {
            try
            {
                // A failed lock is swallowed, so Open goes on to open the physical disk without
                // the lock. A zero handle also passes silently through _ioctl.
                _ioctl(HandleV, Win32Import.FSCTL_LOCK_VOLUME, null, 0, null, 0);
            }
            catch (DeviceIoControlException)
            { }
        }

        /// <summary>
        /// ドライブをアンロック
        /// </summary>
        protected void IoctlUnlock()
        {
            try
            {
                // Unlike the lock, a failed unlock is reported as SystemAPIException with the code
                // _ioctl left in Win32LastError; Close swallows it.
                _ioctl(HandleV, Win32Import.FSCTL_UNLOCK_VOLUME, null, 0, null, 0);
            }
            catch (DeviceIoControlException)
            {
                throw new SystemAPIException(ErrorReason.DeviceIoControl_FSCTL_UNLOCK_VOLUME_V, Win32LastError);
            }
        }
        
        /// <param name="handle"></param>
        /// <param name="ioctlcode"></param>
        /// <param name="inbuffer"></param>
        /// <param name="inbuffersize"></param>
        /// <param name="outbuffer"></param>
        /// <param name="outbuffersize"></param>
        protected unsafe void _ioctl(IntPtr handle, uint ioctlcode, byte[] inbuffer, uint inbuffersize, byte[] outbuffer, uint outbuffersize)
        {
            // With no handle the call returns without touching Win32LastError, so Lock and Unlock
            // on a closed volume are silent no-ops.
            if (handle == IntPtr.Zero) { return; }

            // エラーコードクリア
            Win32LastError = 0;

            // DeviceIoControl()
            Boolean ret;
            // fixed on a null array yields a null pointer, which is how Lock and Unlock pass no
            // input or output buffer.
            fixed (byte* inPtr = inbuffer, outPtr = outbuffer)
            {
                int bytesreturned = 0;
                ret = Win32Import.DeviceIoControl(handle, ioctlcode, (IntPtr)inPtr, inbuffersize, (IntPtr)outPtr, outbuffersize, ref bytesreturned, IntPtr.Zero);
            }

            // エラーコードを自分で取得する。
            Win32LastError = Marshal.GetLastWin32Error();

            if (ret == true)
            {
                Win32LastError = 0;
            }
            else
            {
                // Logs both the IOCTL code and the error code, then throws
                // DeviceIoControlException, which IoctlLock and IoctlUnlock catch.
                TraceLib.Warn("SystemAPI DeviceIoControl Error : ", ioctlcode.ToString("X8"), Win32LastError.ToString("X8"));
                throw new DeviceIoControlException();
            }
        }
        /// <summary>
        /// シーク位置の発生
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        protected uint GetStartPoint(StartPoint point)
        {
            // Maps the enum to the numeric move method SetFilePointerEx takes. Any value outside
            // the three names falls back to 0, the start of the disk.
            switch (point)
            {
                case StartPoint.Begin:
                    return 0;

                case StartPoint.Current:
                    return 1;

                case StartPoint.End:
                    return 2;
            }

            return 0;
        }

        /// <summary>
        /// Signal from _ioctl that carries no code of its own; callers read Win32LastError instead.
        /// </summary>
        private class DeviceIoControlException : Exception
        {
            public DeviceIoControlException() : base() { }
        }

        /// <summary>
        /// 基準位置
        /// </summary>
        public enum StartPoint : uint
        {
            Begin = 0,

            Current = 1,

            End = 2,
        }
    }

    /// <summary>
    /// Thrown by every wrapper, carrying which call failed and the Win32 error code captured at
    /// that moment. The code is 0 where no system error applies, such as an empty extent list or a
    /// short read.
    /// </summary>
    class SystemAPIException : Exception
    {
        public ErrorReason Reason { get; protected set; }

        public int Win32LastError { get; protected set; }

        /// <summary>
        /// コントラクタ
        /// </summary>
        /// <param name="reason"></param>
        /// <param name="win32LastError"></param>
        public SystemAPIException(ErrorReason reason, int win32LastError)
        {
            this.Reason = reason;
            this.Win32LastError = win32LastError;
        }
    }
}
