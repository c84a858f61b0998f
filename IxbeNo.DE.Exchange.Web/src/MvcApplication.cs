using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Thrd;
using IxbeNo.DE.Log;
using IxbeNo.DE.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace IxbeNo.DE.Exchange.Web
{
    /// <summary>
    /// 数据交换服务站点启动：注册区域，启动日志写入、消息队列消费线程及其监控
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// 日志写入
        /// </summary>
        private static LogMotion m_LogMotion = new LogMotion();

        /// <summary>
        /// 消费线程（按队列名称）
        /// </summary>
        private static Dictionary<string, ConsumeWordThrd> m_ConsumeThrds = new Dictionary<string, ConsumeWordThrd>();

        /// <summary>
        /// 监控定时器，定时调用各消费线程的GurdProcess
        /// </summary>
        private static Timer m_GurdTimer;

        protected void Application_Start()
        {
            m_LogMotion.Start();
            AreaRegistration.RegisterAllAreas();

            // 共享队列和通知队列；通知队列收到"NoticeCreateQuene|队列名"时为该队列启动消费线程
            StartConsumeThrd(MQConstant.Exchange_QueneName);
            StartConsumeThrd(MQConstant.Exchange_NoticeQueneName);
            m_GurdTimer = new Timer(GurdProcess, null, 5000, 5000);
            LogHelper.WriteInfoLog("Application_Start");
        }

        protected void Application_End()
        {
            if (m_GurdTimer != null) m_GurdTimer.Dispose();
            lock (m_ConsumeThrds)
            {
                foreach (var thrd in m_ConsumeThrds.Values) thrd.Stop();
            }
            m_LogMotion.Stop();
        }

        private static void StartConsumeThrd(string queueName)
        {
            lock (m_ConsumeThrds)
            {
                if (m_ConsumeThrds.ContainsKey(queueName)) return;
                ConsumeWordThrd thrd = new ConsumeWordThrd(queueName, 1000, 50, 10, StartConsumeThrd);
                m_ConsumeThrds[queueName] = thrd;
                thrd.Start();
            }
        }

        private static void GurdProcess(object state)
        {
            List<ConsumeWordThrd> thrds;
            lock (m_ConsumeThrds)
            {
                thrds = new List<ConsumeWordThrd>(m_ConsumeThrds.Values);
            }
            foreach (var thrd in thrds) thrd.GurdProcess();
        }
    }
}
