/*
 * Background writer that appends queued log lines to files. All instances share one static queue,
 * state, signal and directory, while the worker count, token set and output mode belong to each
 * instance. Start sets the directory, switches to Run and launches a guard plus three workers, and
 * the static WriteLog enqueues only while running and signals the event. Workers dequeue and
 * append under a per-file token, and Stop waits for the queue to drain before the workers leave.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IxbeNo.DE.Log
{
    public class LogMotion
    {
        /// <summary>
        /// 保存日志队列
        /// </summary>
        static ConcurrentQueue<LogData> m_LogQueue = new ConcurrentQueue<LogData>();
        /// <summary>
        /// 保存目录
        /// </summary>
        static string m_LogDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Log");

        /// <summary>
        /// 写日志任务状态
        /// </summary>
        private enum LogWriteState { Stoped, Run, Stoping }
        static LogWriteState m_LogWriteState = LogWriteState.Stoped;
        private int MaxWorkThrdCount = 15;//最大工作线程
        private int MinWorkThrdCount = 3;//最小工作线程
        private int CurrentWorkThrdNum;//当前工作线程数
        /// <summary>
        /// 信号量[通知写日志]
        /// </summary>
        static AutoResetEvent m_AutoEvent = new AutoResetEvent(false);
        private bool m_RabbitMQLogFlag = false;
        /// <summary>
        /// 工作线程
        /// </summary>
        void WriteWorkThrd()
        {
            // Counted on entry so the guard's growth check and the idle-exit rule see this worker.
            Interlocked.Increment(ref this.CurrentWorkThrdNum);
            while (m_LogWriteState != LogWriteState.Stoped)
            {
                LogData logData = null;
                if (m_LogQueue.TryDequeue(out logData))
                {
                    if (m_RabbitMQLogFlag)
                    {
                        this.WriteRabbitMQLog(logData);
                    }
                    else
                    {
                        this.WriteLog(logData);
                    }
                }
                else if (!m_AutoEvent.WaitOne(1000) && this.CurrentWorkThrdNum > this.MinWorkThrdCount)
                {
                    // An idle worker leaves when a 1-second wait gets no signal and more than
                    // three workers are counted, which shrinks the pool after a burst.
                    break;//线程自动销毁
                }
            }
            Interlocked.Decrement(ref this.CurrentWorkThrdNum);
        }
        /// <summary>
        /// 守护工作线程
        /// </summary>
        void GuardThrd()
        {
           
            while (m_LogWriteState == LogWriteState.Run)
            {
                // With more than 100 queued entries, one extra worker is started per pass, up to
                // 15; for example, 150 queued and 3 workers starts a fourth.
                if (m_LogQueue.Count > 100 && this.CurrentWorkThrdNum < this.MaxWorkThrdCount)
                {
                    Task.Factory.StartNew(WriteWorkThrd);
                }
                // Passes come every 3 seconds or sooner, since each enqueue sets the shared event.
                m_AutoEvent.WaitOne(3000);
            }
        }
        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="logData"></param>
        private void WriteLog(LogData logData)
        {
            try
            {
                // Waits, retrying every 20 ms, until no other worker holds this file path, so
                // lines for one file are not appended by two workers at once.
                GetToken(logData.FilePath);
                using (StreamWriter sw = File.AppendText(logData.FilePath))
                {
                    sw.WriteLine(logData.LogContent);
                }
            }
            catch   {        }
            finally
            {
                // Released in finally so a failed write does not leave the path blocked for every
                // later entry.
                RelToken(logData.FilePath);
            }
        }
        /// <summary>
        /// 获取文件操作令牌
        /// </summary>
        /// <param name="sender"></param>
        private void GetToken(string sender)
        {

            while (true)
            {
                lock (m_FileToken)
                {
                    if (!m_FileToken.Contains(sender))
                    {
                        this.m_FileToken.Add(sender);
                        break;
                    }
                }
                Thread.Sleep(20);
            }
        }
        /// <summary>
        /// 释放文件操作令牌
        /// </summary>
        /// <param name="sender"></param>
        private void RelToken(string sender)
        {
            lock (m_FileToken)
            {
                if (this.m_FileToken.Contains(sender))
                {
                    this.m_FileToken.Remove(sender);
                }
            }
        }
        /// <summary>
        /// 保证写日志的顺序性。
        /// </summary>
        ICollection<string> m_FileToken = new HashSet<string>();
        private void WriteRabbitMQLog(LogData logData)
        {
        }
        public static string LogDirectory { get { return m_LogDirectory; } }
        public void Start(bool isRabbitMQLog = false,string logDir="")
        {
            if (!string.IsNullOrEmpty(logDir))
            {
                // Only loggers constructed after this call pick up the new directory.
                m_LogDirectory = logDir;
            }
            this.m_RabbitMQLogFlag = isRabbitMQLog;
            m_LogWriteState = LogWriteState.Run;
            System.Threading.Tasks.Task.Factory.StartNew(GuardThrd);
            System.Threading.Tasks.Task.Factory.StartNew(WriteWorkThrd);
            System.Threading.Tasks.Task.Factory.StartNew(WriteWorkThrd);
            System.Threading.Tasks.Task.Factory.StartNew(WriteWorkThrd);
        }
        public void Stop()
        {
            m_LogWriteState = LogWriteState.Stoping;
            m_AutoEvent.Set();
            // Workers keep draining while Stoping; this polls every 500 ms and sets Stoped once
            // the queue is empty, which ends the worker loops.
            while (m_LogWriteState != LogWriteState.Stoped )
            {
                if (m_LogQueue.Count <= 0)
                {
                    m_LogWriteState = LogWriteState.Stoped;
                }
                System.Threading.Thread.Sleep(500);
            }
        }
        internal static void WriteLog(string filePath, string content)
        {
            // Entries written while not running are dropped, yet the event is still set.
            if (m_LogWriteState == LogWriteState.Run)
            {
                {
                    m_LogQueue.Enqueue(new LogData { FilePath = filePath, LogContent = content });
                }
            }
            m_AutoEvent.Set();
        }
    }
}
