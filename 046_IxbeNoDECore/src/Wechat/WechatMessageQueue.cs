/*
 * Runs queued WeChat send actions on one lazily started background thread, in the order they were
 * enqueued, so callers never wait for the network.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 微信消息发送队列：业务处理中要发送的消息排入队列，由一个后台线程依次发送，不阻塞业务；单条发送出错只记日志
    /// </summary>
    public class WechatMessageQueue
    {
        public static readonly WechatMessageQueue Instance = new WechatMessageQueue();

        private readonly Queue<Action> items = new Queue<Action>();
        private Thread worker;

        private WechatMessageQueue()
        {
        }

        /// <summary>
        /// 排入一条发送任务
        /// </summary>
        public void EnqueueItem(Action item)
        {
            lock (items)
            {
                items.Enqueue(item);
                // The worker is created on the first enqueue, under the same lock, so exactly one
                // is ever started.
                if (worker == null)
                {
                    worker = new Thread(Run) { IsBackground = true, Name = "WechatMessageQueue" };
                    worker.Start();
                }
                // Wakes the worker if it is waiting on an empty queue.
                Monitor.Pulse(items);
            }
        }

        private void Run()
        {
            while (true)
            {
                Action item;
                lock (items)
                {
                    // The count is rechecked after every wake, so the worker only dequeues when an
                    // item is there.
                    while (items.Count == 0)
                        Monitor.Wait(items);
                    item = items.Dequeue();
                }
                try
                {
                    // The action runs outside the lock, so new items can be enqueued while a send
                    // is in progress. A failure is only logged, and the loop goes on to the next
                    // item.
                    item();
                }
                catch (Exception ex)
                {
                    Logger.Error("WechatMessageQueue", "微信消息发送失败", ex);
                }
            }
        }
    }
}
