/*
 * Sends JSON messages through MSMQFactory and reports how many messages wait in a queue. The
 * target is chosen from GlobalParam.DBConnetionType and MQConstant.MQShare: a caller's own queue
 * name is used only when the former is true and MQShare is 0, otherwise the shared
 * Exchange_QueneName queue. Sends in MQShare 0 mode can also post, once per queue name, a
 * NoticeCreateQuene message naming the queue to the notice queue, with announced names kept in a
 * static set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.MSMQAdapter;
using System.Web;

namespace IxbeNo.DE.Exchange.Business
{
    /// <summary>
    /// 消息中间件
    /// </summary>
    public class MQ_Oper
    {
        private static bool isInit;
        private static HashSet<string> hsQueneName;
        static MQ_Oper() 
        {
            isInit = false;
            hsQueneName = new HashSet<string>();
            Init();
        }
        private static void Init() 
        {
        }
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static int Send(string json)
        {
            if (!isInit)
            { Init(); }               
            int intRet = MSMQFactory.Send(MQConstant.Exchange_QueneName, json, true);

            // Here the notice depends only on MQShare, not on DBConnetionType.
            if (MQConstant.MQShare == 0)//1端口1队列
            { SendNoticeQueneName(MQConstant.Exchange_QueneName); }

            return intRet;            
        }

        public static int Send(string queueName, string json)
        {
            if (!isInit)
            { Init(); }

            int intRet = 0;
            // With DBConnetionType false, or MQShare not 0, the queueName argument is ignored and
            // the shared exchange queue receives the message.
            if (GlobalParam.DBConnetionType)
            {
                if (MQConstant.MQShare == 0)//1端口1队列
                {
                    intRet = MSMQFactory.Send(queueName, json, true);
                    //通知MQ服务队列管理器创建队列
                    SendNoticeQueneName(queueName);
                }
                else
                {
                    intRet = MSMQFactory.Send(MQConstant.Exchange_QueneName, json, true);
                }
            }
            else
            { intRet = MSMQFactory.Send(MQConstant.Exchange_QueneName, json, true); }

            return intRet;
        }
        /// <summary>
        /// 通知MQ服务队列管理器创建队列
        /// </summary>
        /// <param name="queueName"></param>
        private static void SendNoticeQueneName(string queueName)
        {
            if (string.IsNullOrEmpty(queueName))  { return ; }

            bool sendNoice = false;
            // The unlocked Contains lets known names skip the lock, and the recheck under the lock
            // lets one thread claim a new name, so each name is announced once per process.
            if (!hsQueneName.Contains(queueName))
            {
                lock (hsQueneName)
                {
                    if (!hsQueneName.Contains(queueName))
                    {
                        sendNoice = true;
                        hsQueneName.Add(queueName);
                    }
                }
            }

            // The name is recorded before sending, so a failed notice is not retried. The notice
            // goes through Send(queueName, json), which with DBConnetionType true and MQShare 0
            // calls back here for the notice queue itself; that name is then added and announced
            // once, and the next callback stops at the set check.
            if (sendNoice)
            {
                Send(MQConstant.Exchange_NoticeQueneName, "NoticeCreateQuene|" + queueName );
            }
        }
        /// <summary>
        /// 获取消息队列中等待核算消息
        /// </summary>
        /// <param name="queueName"></param>
        /// <returns></returns>
        public static int GetMessageWaitProcessCount(string queueName)
        {
            return MSMQFactory.MessageCount(queueName);
        }
        /// <summary>
        /// 获取消息队列中等待核算消息
        /// </summary>
        /// <param name="queueName"></param>
        /// <returns></returns>
        public static int GetExchangeWaitProcessCount(string queueName)
        {
            string queue = string.Empty;

            // Without DBConnetionType the shared queue is counted directly and the cache below is
            // skipped.
            if (GlobalParam.DBConnetionType)
            {
                if (MQConstant.MQShare == 0)//1端口1队列
                {
                    queue = queueName;
                }
                else
                {
                    queue = MQConstant.Exchange_QueneName;
                }
            }
            else
            {
                return MSMQFactory.MessageCount(MQConstant.Exchange_QueneName);
            }

            //为防止短时间内多次访问队列，网络断开的BUG解决方案
            object objMessageCount = HttpContext.Current.Cache[queue];
            // Counts are cached under the queue name with a two-second absolute expiry: a poll at
            // 0s queries and stores the count, and polls before 2s reuse it. HttpContext.Current
            // must be available on this path.
            if (objMessageCount == null)
            {
                objMessageCount = MSMQFactory.MessageCount(queue);
                //放到缓存
                HttpContext.Current.Cache.Insert(queue, objMessageCount, null, System.DateTime.Now.AddSeconds(2), System.TimeSpan.Zero,
                                                        System.Web.Caching.CacheItemPriority.High, null);
                return (int)objMessageCount;
            }
            else
            {
                return Convert.ToInt32(objMessageCount);
            }
        }
    }
}
