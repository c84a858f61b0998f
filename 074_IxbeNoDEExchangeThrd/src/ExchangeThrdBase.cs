/*
 * Reads string messages from a named message queue and routes each one, by the type prefix before
 * its first '|', to a data processor, then reports the resulting exchange state over HTTP.
 * ExchangeThrdBase holds the pool limits and the shared counters: the number of running workers
 * and the last measured queue length. In ConsumeWordThrd, each worker in WorkThrd drains the queue
 * through QueueReciveThrd, which passes every message to Deal for dispatch. GurdProcess, when
 * called, measures the backlog and may start one more worker. Workers and GurdProcess share
 * m_CurrentWorkThrdNum and m_LastDealTime, the signals that decide when the pool grows or shrinks.
 */
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.MSMQAdapter;
using IxbeNo.DE.Utils;
using System;
using System.Threading;

namespace IxbeNo.DE.Exchange.Thrd
{
    /// <summary>
    /// Holds the pool limits and counters that a subclass's workers and its GurdProcess use to size
    /// the worker pool; GurdProcess here does nothing until overridden.
    /// </summary>
    public class ExchangeThrdBase : IxbeNo.DE.Thrd.ThrdBase
    {
        /// <summary>
        /// 当前工作线程数
        /// </summary>
        internal int m_CurrentWorkThrdNum;

        /// <summary>
        /// 当前工作线程数
        /// </summary>
        public int CurrentWorkThrdNum
        {
            get { return m_CurrentWorkThrdNum; }
        }

        /// <summary>
        ///  消息数量
        /// </summary>
        internal uint m_QueueCount = 0;

        /// <summary>
        /// 队列线程锁
        /// </summary>
        private Object m_QueueCountLock = new Object();

        /// <summary>
        /// 消息数量
        /// </summary>
        public uint QueueCount
        {
            get { return m_QueueCount; }
            // Only subclasses write the count, and writes are serialized on m_QueueCountLock;
            // GurdProcess refreshes it from the live queue on each check.
            protected set
            {
                lock (m_QueueCountLock)
                {
                    m_QueueCount = value;
                }
            }
        }

        /// <summary>
        /// 数据交换检查线程，最小消息临界数
        /// </summary>
        internal int m_MinMessageCount = 50;

        /// <summary>
        /// 数据交换检查线程，最大工作线程数
        /// </summary>
        internal int m_MaxWorkThrdNum = 10;

        /// <summary>
        /// 队列名称
        /// </summary>
        internal string m_QueueName = string.Empty;

        public string QueueName
        {
            get { return m_QueueName; }
            protected set { m_QueueName = value; }
        }

        /// <summary>
        /// Leaves the defaults in place: at least 50 waiting messages and at most 10 workers.
        /// </summary>
        public ExchangeThrdBase(int waitTime)
            : base(waitTime)
        {
        }

        /// <param name="minMessageCount">检查消息最小临界数</param>
        /// <param name="maxWorkThrdNum">最大工作线程</param>
        public ExchangeThrdBase(int waitTime, int minMessageCount, int maxWorkThrdNum)
            : base(waitTime)
        {
            // Zero is accepted, so a threshold of 0 lets any queue length count as a backlog; a
            // negative value keeps the default of 50.
            if (minMessageCount >= 0)
            {
                this.m_MinMessageCount = minMessageCount;
            }
            // Zero or negative keeps the default of 10, so the pool always allows at least one
            // worker.
            if (maxWorkThrdNum > 0)
            {
                this.m_MaxWorkThrdNum = maxWorkThrdNum;
            }
        }

        /// <summary>
        /// 监控处理
        /// </summary>
        public virtual void GurdProcess()
        {
        }
    }

    /// <summary>
    /// 消息线程（数据交换解释线程）
    /// </summary>
    public class ConsumeWordThrd : ExchangeThrdBase
    {
        /// <summary>
        /// 创建工作队列回调
        /// </summary>
        private Action<string> CreateWorkQueueCallback;

        /// <summary>
        /// 上次处理时间
        /// </summary>
        private DateTime m_LastDealTime = DateTime.MinValue;

        /// <summary>
        /// 取消息超时时间
        /// </summary>
        private int m_OutTimeSecond = (int)(15);

        /// <summary>
        /// The callback receives a queue name from a "NoticeCreateQuene" message, and it may be
        /// null, in which case those messages are ignored.
        /// </summary>
        public ConsumeWordThrd(string queueName, int waitTime, int minMessageCount, int maxWorkThrdNum, Action<string> createWorkQueueCallback)
            : base(waitTime, minMessageCount, maxWorkThrdNum)

        {
            this.QueueName = queueName;
            this.CreateWorkQueueCallback = createWorkQueueCallback;
        }

        /// <summary>
        ///  工作线程
        /// </summary>
        public override void WorkThrd()
        {

            // Every worker counts itself on entry and uncounts itself on exit, so GurdProcess sees
            // how many loops are running. The decrement after the loop runs when the thread stops,
            // and an extra worker uncounts itself where it leaves; an exception escaping
            // QueueReciveThrd is caught inside the loop, so the count stays balanced.
            Interlocked.Increment(ref this.m_CurrentWorkThrdNum);

            // Runs one drain pass per iteration until the thread base reports it stopped; a pass
            // ends when a receive returns null or an exception is logged.
            while (this.IsStart)
            {
                try
                {
                    QueueReciveThrd();

                    // Extra workers leave after each drained batch while more than one is counted,
                    // so the pool shrinks back towards a single long-lived worker once the backlog
                    // clears. A leaving worker uncounts itself inside the lock, so one always stays.
                    lock (this)
                    {
                        //当前工作线程数大于1时线程退出
                        if (this.m_CurrentWorkThrdNum > 1) { Interlocked.Decrement(ref this.m_CurrentWorkThrdNum); return; }
                    }
                }
                catch (Exception) { }
                // Pauses on m_AutoEvent for up to m_WaitTime before the next drain pass, so an
                // idle single worker does not poll in a tight loop.
                this.m_AutoEvent.WaitOne(this.m_WaitTime);

            }

            Interlocked.Decrement(ref this.m_CurrentWorkThrdNum);
        }

        /// <summary>
        /// 工作进程（接收队列消息并处理）
        /// </summary>
        private void QueueReciveThrd()
        {

            try
            {
                // The client and queue are obtained afresh on each drain pass.
                MSMQClient ms = MSMQFactory.Instance(this.QueueName);
                MSMQFactory.Create(this.QueueName);
                LogHelper.PrintShow(string.Format("MQ数据启动,{0}", QueueName));
                while (IsStart)
                {

                    object msgObj = null;
                    // The last remaining worker calls ReceiveAndRemove with no argument, while
                    // extra workers wait at most m_OutTimeSecond (15 seconds); a timed-out receive
                    // returns null, which ends the pass and lets WorkThrd retire that worker.
                    if (this.m_CurrentWorkThrdNum <= 1)
                    {
                        msgObj = ms.ReceiveAndRemove();
                    }
                    else
                    {
                        msgObj = ms.ReceiveAndRemove(new TimeSpan(0, 0, this.m_OutTimeSecond));
                    }

                    // A null message ends this pass only; WorkThrd decides whether the worker
                    // stays.
                    if (msgObj == null)
                    {
                        break;
                    }

                    string json = msgObj as string;

                    Deal(json);

                    // Stamped after each handled message; GurdProcess adds workers only while this
                    // is within m_OutTimeSecond of now.
                    this.m_LastDealTime = DateTime.Now;

                }
            }
            catch (Exception ex)
            {
                // Any exception from Deal or the receive ends this pass after logging, and the
                // message that failed has already been removed from the queue.
                LogHelper.PrintShow(string.Format("MQ数据处理异常,{0}", ex.Message));
                LogHelper.WriteErrorEx(this.GetType().Name, ex);
            }
        }

        /// <summary>
        /// Example: "UpLoadInfo|{...}" gives type "UpLoadInfo" and request "{...}"; any later '|'
        /// stays inside request. A message with no '|' makes IndexOf return -1, so Substring throws
        /// and the pass ends in QueueReciveThrd's handler.
        /// </summary>
        private void Deal(string json)
        {
            int index = json.IndexOf('|');
            string type = json.Substring(0, index);
            string request = json.Substring(index + 1);
            switch (type)
            {
                case "UpLoadInfo":
                    this.DealUpData(type, request);
                    break;
                case "PostAction":
                    this.DealPostAction(request);
                    break;
                case "UpLoadInfoV2":
                    this.DealUpData(type, request);
                    break;
                case "UpBillDataV2":
                    this.DealPosBillDataV2(request);
                    break;
                // The request part is a queue name; a notice naming this thread's own queue is
                // skipped.
                case "NoticeCreateQuene":
                    // 通知创建队列
                    if (this.CreateWorkQueueCallback != null && request != this.QueueName)
                    {
                        this.CreateWorkQueueCallback(request);
                    }
                    break;
                // Unknown types are consumed and dropped without logging.
                default:
                    break;
            }
        }

        /// <summary>
        /// 处理数据交换数据
        /// </summary>
        private void DealUpData(string type, string json)
        {
            // Deserialization sits outside the try, so a malformed body is not logged here but
            // reaches QueueReciveThrd's handler.
            RequestMessage<System.Collections.Generic.List<IxbeNo.DE.Exchange.Model.ExchangeData>> requestMessage = IxbeNo.DE.Utils.JSONHelper.DeserializeObject<RequestMessage<System.Collections.Generic.List<IxbeNo.DE.Exchange.Model.ExchangeData>>>(json);
            try
            {
                IxbeNo.DE.Exchange.Data.IProcess.IDataProcess dataProcess = null;
                // The message type picks the factory method, and task_Id picks the processor; a
                // missing processor only logs, and exchangeState stays null, so nothing is
                // reported.
                switch (type)
                {
                    case "UpLoadInfo":
                        dataProcess = IxbeNo.DE.Exchange.Data.ProcessFactory.ExchangeDataProcessFactory.GetDataProcess(requestMessage.task_Id);
                        break;
                    case "UpLoadInfoV2":
                        dataProcess = IxbeNo.DE.Exchange.Data.ProcessFactory.ExchangeDataProcessFactory.GetDataProcessV2(requestMessage.task_Id);
                        break;
                    default:
                        break;
                }

                System.Collections.Generic.Dictionary<int, long> exchangeState = null;
                if (dataProcess != null)
                {
                    dataProcess.DataDeal(requestMessage, out exchangeState);
                }
                else
                {
                    LogHelper.PrintShow(string.Format("ConsumeWordThrd.Deal.ProcessNotExist,TaskId:{0},RequestType:{1}", requestMessage.task_Id, requestMessage.requestType));
                }

                // Logged after the processor branch, including when no processor was found.
                LogHelper.PrintShow(string.Format("ConsumeWordThrd.Deal.ProcessOK,TaskId:{0},RequestType:{1}", requestMessage.task_Id, requestMessage.requestType));

                //设置任务数据处理状态
                if (exchangeState != null && exchangeState.Count > 0)
                {
                    // State is posted only when the processor produced at least one entry, keyed
                    // by int with long values.
                    IxbeNo.DE.Exchange.HttpOper.HttpManage.SetExchangeState(requestMessage.CloudDBId, requestMessage.UserKey, requestMessage.task_Id, exchangeState);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("DealUpData.Error,requestMessage.UserKey:{0}, requestMessage.task_Id:{1}, requestMessage.requestType:{2},ex:{3}", requestMessage.UserKey, requestMessage.task_Id, requestMessage.requestType, ex));
                // The error is logged here with the request's identifiers, then rethrown so
                // QueueReciveThrd also logs it and ends the pass.
                throw ex;
            }

        }

        /// <summary>
        /// Same flow as DealUpData for bill data: a processor is chosen by task_Id, and the bill
        /// states it returns are reported over HTTP.
        /// </summary>
        private void DealPosBillDataV2(string json)
        {
            RequestMessage<System.Collections.Generic.List<IxbeNo.DE.Exchange.Model.PosBillData>> requestMessage = IxbeNo.DE.Utils.JSONHelper.DeserializeObject<RequestMessage<System.Collections.Generic.List<IxbeNo.DE.Exchange.Model.PosBillData>>>(json);
            try
            {
                requestMessage = IxbeNo.DE.Utils.JSONHelper.DeserializeObject<RequestMessage<System.Collections.Generic.List<IxbeNo.DE.Exchange.Model.PosBillData>>>(json);
                IxbeNo.DE.Exchange.Data.IProcess.IDealPosBillDataV2Process dataProcess = IxbeNo.DE.Exchange.Data.ProcessFactory.ExchangeDataProcessFactory.GetDealPosBillDataV2Process(requestMessage.task_Id);

                System.Collections.Generic.List<IxbeNo.DE.Exchange.ExchangeStatePool.BillExchangeState> exchangeState = null;
                if (dataProcess != null)
                {
                    dataProcess.DealPosBillDataV2(requestMessage, out exchangeState);
                }
                else
                {
                    LogHelper.PrintShow(string.Format("ConsumeWordThrd.Deal.ProcessNotExist,TaskId:{0},RequestType:{1}", requestMessage.task_Id, requestMessage.requestType));
                }

                LogHelper.PrintShow(string.Format("ConsumeWordThrd.Deal.ProcessOK,TaskId:{0},RequestType:{1}", requestMessage.task_Id, requestMessage.requestType));

                if (exchangeState != null && exchangeState.Count > 0)
                {
                    // The state list is wrapped in an object whose single property is
                    // ExchangeState before serialization, and that JSON string is what
                    // SetBillExchangeState receives.
                    string statment = JSONHelper.Serialize(new
                    {
                        ExchangeState = exchangeState
                    });

                    IxbeNo.DE.Exchange.HttpOper.HttpManage.SetBillExchangeState(requestMessage.CloudDBId, requestMessage.UserKey, statment);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("DealUpData.Error,requestMessage.UserKey:{0}, requestMessage.task_Id:{1}, requestMessage.requestType:{2},ex:{3}", requestMessage.UserKey, requestMessage.task_Id, requestMessage.requestType, ex));
                throw ex;
            }
        }

        /// <summary>
        /// Only parses the request; a null requestType would throw at ToUpper and end the pass.
        /// </summary>
        private void DealPostAction(string json)
        {
            IxbeNo.DE.Exchange.Model.PostRequest postSync = IxbeNo.DE.Utils.JSONHelper.DeserializeObject<IxbeNo.DE.Exchange.Model.PostRequest>(json);
            switch (postSync.requestType.ToUpper())
            {
                case "POS_BILL_UP":
                    break;
            }
        }

        /// <summary>
        /// 监测处理
        /// </summary>
        public override void GurdProcess()
        {
            try
            {
                // A failure here, including a count that cannot convert to uint, is logged below
                // and skips this check.
                this.QueueCount = Convert.ToUInt32(MSMQFactory.MessageCount(this.QueueName));

                // All three must hold; for example, with 120 messages waiting, 3 workers running,
                // the last message handled 5 seconds ago and default limits, one worker is added.
                // Before the first message is handled, m_LastDealTime is DateTime.MinValue, so no
                // workers are added until the first worker has processed one.
                if (
                    (DateTime.Now - this.m_LastDealTime).TotalSeconds <= m_OutTimeSecond
                    && this.QueueCount >= this.m_MinMessageCount
                    && this.m_CurrentWorkThrdNum < this.m_MaxWorkThrdNum
                    )
                {
                    // At most one worker is added per check, and the new thread counts itself when
                    // WorkThrd starts.
                    Thread th = new Thread(this.WorkThrd);
                    th.Start();
                }

                LogHelper.WriteInfoLog("GurdProcess", string.Format("当前线程数:{0},最大线程数：{1},消息数：{2}",
                    this.m_CurrentWorkThrdNum, this.m_MaxWorkThrdNum, this.QueueCount));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorEx(this.GetType().Name, ex);
            }
        }
    }
}
