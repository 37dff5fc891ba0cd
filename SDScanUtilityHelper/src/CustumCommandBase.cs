/*
 * Abstract contract for commands started through the service's custom command path. A caller
 * checks IsSupport with an integer command code, calls ExecuteCmd only for supported codes, and
 * can set StopRequest to ask a running command to stop. Derived classes receive the shared area
 * buffers through CommandBase.
 */
using System;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// コマンド用ベースクラス
    /// </summary>
    public abstract class CustumCommandBase : CommandBase, IDisposable
    {
        /// <summary>
        /// 停止要求
        /// </summary>
        public abstract bool StopRequest { get; set; }

        /// <summary>
        /// 対応可否を返す
        /// </summary>
        /// <param name="command">コマンドアクション</param>
        /// <returns>True:対応 False:未対応</returns>
        public abstract bool IsSupport(int command);

        /// <summary>
        /// コマンド実行
        /// </summary>
        /// <param name="command">実行コマンド</param>
        public abstract void ExecuteCmd(int command);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustumCommandBase(byte[][] FileDataList) : base(FileDataList)
        {
        }

        /// <summary>
        /// Does nothing here. Derived commands override it to release what they opened, so callers
        /// can dispose every command the same way.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
