/*
 * Sends a card-read request to the helper Windows service and waits for its answer through a
 * shared memory-mapped file guarded by a named mutex. ReadSDSignature first checks that the
 * service is running and opens the mutex and mapping. It writes the request and a waiting marker
 * under the mutex, signals the service with a custom command, and then polls the result area under
 * the mutex until the marker changes. Lock takes the mutex while watching for cancellation and a
 * time limit. ToMediaInformationData turns the raw result and signature bytes into a
 * MediaInformationData.
 */
using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.ServiceProcess;
using System.Threading;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// Helperサービスとのインターフェース
    /// </summary>
    /// <Remarks>
    /// Mutex(ServiceConfig.MutexName)を取ってData1領域に要求を書き、Data3領域をResultWaitingで埋めてから、
    /// カスタムコマンドを送ります。HelperがData3領域の結果コードを書き換えるまで待ちます。
    /// </Remarks>
    internal class ServiceIF
    {
        /// <summary>
        /// 応答待ちの上限(ms)
        /// </summary>
        private const int ResponseTimeout = 10000;

        /// <summary>
        /// 応答の確認間隔(ms)
        /// </summary>
        private const int ResponseCheckInterval = 100;

        public static ServiceIF Instance
        {
            get
            {
                return _Instance;
            }
        }

        private ServiceIF()
        {
        }

        /// <summary>
        /// Helperサービスが動作中か
        /// </summary>
        /// <returns>True:動作中</returns>
        public bool IsServiceEnabled()
        {
            try
            {
                using (ServiceController controller = new ServiceController(ServiceConfig.ServiceName))
                {
                    // Any state other than Running counts as not running, and so does a failure to
                    // query the service.
                    return controller.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception exp)
            {
                TraceLib.Warn(exp);
                return false;
            }
        }

        /// <summary>
        /// SD識別情報を読み出す
        /// </summary>
        /// <param name="drive">ドライブレター(例:"E")</param>
        /// <param name="token">中断要求</param>
        /// <returns>メディア情報</returns>
        /// <exception cref="ServiceStopException">Helperサービスが動作していない</exception>
        /// <exception cref="ApplicationCanceledOnProgressException">中断された</exception>
        /// <exception cref="ApplicationAbordException">応答がない</exception>
        /// <exception cref="InternalException">Helperが未対応と応答した</exception>
        public MediaInformationData ReadSDSignature(string drive, CancellationToken token)
        {
            if (!IsServiceEnabled())
            {
                throw new ServiceStopException();
            }

            Mutex mutex;
            MemoryMappedFile file;
            try
            {
                // The service creates both objects; failing to open either one is reported as the
                // service being stopped.
                mutex = Mutex.OpenExisting(ServiceConfig.MutexName);
                file = MemoryMappedFile.OpenExisting(ServiceConfig.MappedFileName);
            }
            catch (Exception exp)
            {
                TraceLib.Warn(exp);
                throw new ServiceStopException();
            }

            // Separate views cover the request, result and signature areas. All of them are
            // disposed along with the mapping and the mutex however the method exits.
            using (mutex)
            using (file)
            using (MemoryMappedViewAccessor data1 = file.CreateViewAccessor(MemoryMappedFileConfig.DataArea1Offset, MemoryMappedFileConfig.DataArea1Size))
            using (MemoryMappedViewAccessor data3 = file.CreateViewAccessor(MemoryMappedFileConfig.DataArea3Offset, MemoryMappedFileConfig.DataArea3Size))
            using (MemoryMappedViewAccessor data4 = file.CreateViewAccessor(MemoryMappedFileConfig.DataArea4Offset, MemoryMappedFileConfig.DataArea4Size))
            {
                byte[] result = new byte[MemoryMappedFileConfig.DataArea3Size];

                // 要求を書く
                Lock(mutex, token, Stopwatch.StartNew());
                // The request is written while the mutex is held, and the mutex is released in
                // finally so it is never left owned if a write throws. Only the first character of
                // drive is sent, as a single byte.
                try
                {
                    data1.Write(DriveCheckCommandInfo.Data1OffsetVersion, DriveCheckCommandInfo.SupportMaxVersion);
                    data1.Write(DriveCheckCommandInfo.Data1OffsetCommandID, DriveCheckCommandInfo.CommandIDReadSDSigunature);
                    data1.Write(DriveCheckCommandInfo.Data1OffsetDrive, (byte)drive[0]);
                    // The whole result area is filled with ResultWaiting, so the poll below
                    // detects the answer by the result byte changing from that value.
                    result.Fill(ReadSDSigunatureCommandInfo.ResultWaiting);
                    data3.WriteArray(0, result, 0, result.Length);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }

                using (ServiceController controller = new ServiceController(ServiceConfig.ServiceName))
                {
                    // The command is sent after the mutex is released, so the service can take the
                    // mutex to read the request.
                    controller.ExecuteCommand(DriveCheckCommandInfo.CustomCommandDriveCheck);
                }

                // 応答を待つ
                Stopwatch watch = Stopwatch.StartNew();
                // Every pass hands Lock the same stopwatch, so the ten-second limit covers the
                // whole wait rather than each attempt.
                while (true)
                {
                    Lock(mutex, token, watch);
                    try
                    {
                        data3.ReadArray(0, result, 0, result.Length);
                        if (result[ReadSDSigunatureCommandInfo.Data3OffsetResult] != ReadSDSigunatureCommandInfo.ResultWaiting)
                        {
                            byte[] signature = new byte[MemoryMappedFileConfig.DataArea4Size];
                            data4.ReadArray(0, signature, 0, signature.Length);
                            // The signature is read while the mutex is still held, so the result
                            // and the signature come from the same answer. The return still
                            // releases the mutex through finally.
                            return ToMediaInformationData(result, signature);
                        }
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }

                    // Waits 100 ms between polls but wakes at once when cancellation is requested;
                    // the next Lock then throws the cancel exception.
                    token.WaitHandle.WaitOne(ResponseCheckInterval);
                }
            }
        }

        /// <summary>
        /// Mutexを取る(中断・タイムアウトを確認しながら)
        /// </summary>
        private void Lock(Mutex mutex, CancellationToken token, Stopwatch watch)
        {
            while (true)
            {
                // Cancellation is checked before the time limit, so a cancel that arrives after
                // the timeout still reports as cancelled.
                if (token.IsCancellationRequested)
                {
                    throw new ApplicationCanceledOnProgressException();
                }
                if (watch.ElapsedMilliseconds > ResponseTimeout)
                {
                    throw new ApplicationAbordException();
                }

                try
                {
                    // Each try waits at most 100 ms, so cancellation and timeout are rechecked
                    // about ten times a second.
                    if (mutex.WaitOne(ResponseCheckInterval))
                    {
                        return;
                    }
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex is owned by this thread once the exception is thrown, so
                    // it is treated as acquired and released normally by the caller.
                    return;
                }
            }
        }

        /// <summary>
        /// Data3・Data4領域の内容をメディア情報にする
        /// </summary>
        private MediaInformationData ToMediaInformationData(byte[] result, byte[] signature)
        {
            // A not-supported answer is raised as an exception instead of being returned.
            if (result[ReadSDSigunatureCommandInfo.Data3OffsetResult] == (byte)ErrorReason.NotSupport)
            {
                throw new InternalException();
            }

            MediaInformationData data = new MediaInformationData();
            data.Status = (ErrorReason)result[ReadSDSigunatureCommandInfo.Data3OffsetResult];
            // The Win32 error is a 32-bit value read from the result area in the machine's byte
            // order.
            data.Win32Error = BitConverter.ToUInt32(result, ReadSDSigunatureCommandInfo.Data3OffsetWin32Error);
            // ボリュームがない場合はカード未挿入
            data.IsExist = data.Status != ErrorReason.GetVolumeNameForVolumeMountPoint;
            if (data.Status == ErrorReason.Success)
            {
                // Card values are decoded only on success; for any other status Data is left
                // unset.
                data.Data = new SFGSpecificValues(signature);
            }
            return data;
        }

        private static ServiceIF _Instance = new ServiceIF();
    }
}
