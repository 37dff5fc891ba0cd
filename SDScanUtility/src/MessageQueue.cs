using System;
using System.Collections.Generic;
using System.Threading;

namespace Sony.SDScanUtility
{
    /// <summary>
    /// ドライブイベント
    /// </summary>
    internal class MessageData
    {
        /// <summary>
        /// ドライブレター(例:"E")
        /// </summary>
        public string Drvie { get; private set; }

        /// <summary>
        /// True:挿入 False:取り外し
        /// </summary>
        public bool Insert { get; private set; }

        /// <summary>
        /// 発生時刻
        /// </summary>
        public DateTime CreatetionTime { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="drive">ドライブレター</param>
        /// <param name="insert">True:挿入 False:取り外し</param>
        public MessageData(string drive, bool insert)
        {
            Drvie = drive;
            Insert = insert;
            CreatetionTime = DateTime.Now;
        }

        /// <summary>
        /// コピーコンストラクタ
        /// </summary>
        /// <param name="source">コピー元</param>
        public MessageData(MessageData source)
        {
            Drvie = source.Drvie;
            Insert = source.Insert;
            CreatetionTime = source.CreatetionTime;
        }
    }

    /// <summary>
    /// 背景スレッドへのドライブイベントのキュー
    /// </summary>
    internal class MessageQueue
    {
        private readonly Queue<MessageData> Queue = new Queue<MessageData>();

        /// <summary>
        /// 追加の通知
        /// </summary>
        private readonly AutoResetEvent EnqueueEvent = new AutoResetEvent(false);

        /// <summary>
        /// 件数
        /// </summary>
        public int Count
        {
            get
            {
                lock (Queue)
                {
                    return Queue.Count;
                }
            }
        }

        /// <summary>
        /// 追加する
        /// </summary>
        /// <param name="data">ドライブイベント</param>
        public void Enqueue(MessageData data)
        {
            lock (Queue)
            {
                Queue.Enqueue(data);
            }
            EnqueueEvent.Set();
        }

        /// <summary>
        /// 取り出す。空の場合はnull
        /// </summary>
        public MessageData Dequeue()
        {
            lock (Queue)
            {
                return Queue.Count > 0 ? Queue.Dequeue() : null;
            }
        }

        /// <summary>
        /// 追加を待つ
        /// </summary>
        /// <param name="millisecondsTimeout">待ち時間(ms)</param>
        /// <returns>True:追加あり False:タイムアウト</returns>
        public bool WaitOne(int millisecondsTimeout)
        {
            return EnqueueEvent.WaitOne(millisecondsTimeout);
        }
    }
}
