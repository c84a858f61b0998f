/*
 * Runs a background loop on a Task that blocks on an auto-reset event, either until it is
 * signalled or for m_WaitTime milliseconds at a time. Start sets the running flag and then
 * launches the task. Stop clears the flag and signals the event so the loop wakes and exits.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IxbeNo.DE.Thrd
{
    public class ThrdBase : IThrdBase
    {
        //任务
        Task task;

        //触发对象
        public AutoResetEvent m_AutoEvent;

        //任务启动标志
        bool isStart;

        //等待时间
        public int m_WaitTime;

        /// <summary>
        /// 启动标志
        /// </summary>
        public bool IsStart
        {
            get
            {
                return this.isStart;
            }
        }

        public ThrdBase()
        {
            this.m_AutoEvent = new AutoResetEvent(false);
        }

        public ThrdBase(int waitTime)
        {
            this.m_AutoEvent = new AutoResetEvent(false);
            this.m_WaitTime = waitTime;
        }

        public ThrdBase(int waitTime, object state)
        {
            this.m_AutoEvent = new AutoResetEvent(false);
            this.m_WaitTime = waitTime;
        }

        public ThrdBase(object state)
        {
            this.m_AutoEvent = new AutoResetEvent(false);
        }

        public virtual void Start()
        {
            // The flag is set before the task launches, so the loop's first check sees true rather
            // than exiting at once.
            this.isStart = true;
            this.task = Task.Factory.StartNew(this.WorkThrd);
        }

        public virtual void Stop()
        {
            this.isStart = false;
            // Signalling wakes a waiting WorkThrd so it rechecks the cleared flag; otherwise an
            // untimed wait would never return.
            this.m_AutoEvent.Set();
        }

        public virtual void WorkThrd()
        {
            while(this.isStart)
            {
                // Zero or less waits for a signal only; 500 wakes every 500 ms unsignalled.
                if(this.m_WaitTime <= 0)
                {
                    this.m_AutoEvent.WaitOne();
                }else
                {
                    this.m_AutoEvent.WaitOne(this.m_WaitTime);
                }
            }
        }

    }
}
