namespace Sony.SDScanUtility
{
    using System;
    using System.Collections.Generic;
    using System.ServiceProcess;
    using System.Security.AccessControl;
    using System.Threading;

    /// <summary>
    /// SD Scan Utility Helper サービス
    /// </summary>
    /// <Remarks>Optionとはメモリマップトファイル(ServiceConfig.MappedFileName)、Mutex(ServiceConfig.MutexName)、カスタムコマンドでやり取りします。</Remarks>
    public class SDScanUtilityHelperService : ServiceBase
    {
        /// <summary>
        /// 共有メモリ
        /// </summary>
        private MemoryMappedFileLib MMFLib;

        /// <summary>
        /// 共有メモリの排他用Mutex
        /// </summary>
        private Mutex ServiceMutex;

        /// <summary>
        /// カスタムコマンド一覧
        /// </summary>
        private readonly List<CustumCommandBase> CommandList = new List<CustumCommandBase>();

        /// <summary>
        /// 実行中のコマンド
        /// </summary>
        private CustumCommandBase CurrentCommand;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SDScanUtilityHelperService()
        {
            ServiceName = ServiceConfig.ServiceName;
        }

        #region Event

        /// <summary>
        /// 開始イベント
        /// </summary>
        /// <param name="args">引数</param>
        protected override void OnStart(string[] args)
        {
            TraceLib.Trace("Service start.");

            MMFLib = new MemoryMappedFileLib();

            MutexSecurity security = new MutexSecurity();
            security.AddAccessRule(new MutexAccessRule("Everyone", MutexRights.Synchronize | MutexRights.Modify, AccessControlType.Allow));
            ServiceMutex = new Mutex(false, ServiceConfig.MutexName, out bool createdNew, security);
            TraceLib.Debug($"Mutex create OK. createdNew:{createdNew}");

            CommandList.Add(new DriveCheckCommand(MMFLib.MMFDataList));
        }

        /// <summary>
        /// 停止イベント
        /// </summary>
        protected override void OnStop()
        {
            TraceLib.Trace("Service stop.");

            // 実行中のコマンドに停止要求
            CustumCommandBase command = CurrentCommand;
            if (command != null)
            {
                command.StopRequest = true;
            }

            foreach (CustumCommandBase item in CommandList)
            {
                item.Dispose();
            }
            CommandList.Clear();
        }

        /// <summary>
        /// カスタムコマンドイベント
        /// </summary>
        /// <param name="command">コマンド</param>
        protected override void OnCustomCommand(int command)
        {
            TraceLib.Trace("Service custom command.", command);

            try
            {
                ServiceMutex.WaitOne();
                try
                {
                    MMFLib.GetMemoryMappedFileData();

                    CurrentCommand = CommandList.Find(item => item.IsSupport(command));
                    if (CurrentCommand == null)
                    {
                        TraceLib.Warn("Not supported command.", command);
                        MMFLib.SetResultValue();
                        return;
                    }

                    CurrentCommand.StopRequest = false;
                    CurrentCommand.ExecuteCmd(command);
                    MMFLib.SetMemoryMappedFileData();
                }
                finally
                {
                    CurrentCommand = null;
                    ServiceMutex.ReleaseMutex();
                }
            }
            catch (Exception exp)
            {
                TraceLib.Error("Exception occurred in OnCustomCommand.");
                TraceLib.Error(exp);
            }
        }

        #endregion
    }
}
