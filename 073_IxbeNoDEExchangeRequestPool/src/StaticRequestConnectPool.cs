/*
 * Keeps a fixed set of random 32-character ids on a stack and lends them out, recording which user
 * key and request type holds each loan. PopRequestConnect moves an id from the stack into two
 * indexes: one keyed by id, and one nested by user key and then type. PushRequestConnect removes
 * the id from both indexes and puts it back on the stack. CheckRequestConnect asks the nested
 * index whether an id is on loan to a pair. A background loop reclaims loans older than the expiry
 * time, and every index change is made under m_Pool_Lock.
 */
using IxbeNo.DE.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxbeNo.DE.Exchange.RequestPool
{
    public class StaticRequestConnectPool : IRequestConnectPool
    {


        /// <summary>
        /// One loan: the id, who holds it, for which type, and when it was handed out.
        /// </summary>
        protected class RequestConnect
        {
            public string userKey;
            public string requestConId;
            public DateTime LastOperTime;
            public string requestType;
        }

        /// <summary>
        /// Holds the free ids; Pop and Push move each id between this stack and the two loan
        /// indexes.
        /// </summary>
        private ConcurrentStack<string> m_RequestConStack;
        /// <summary>
        /// Loans grouped by user key, then by request type. Push removes emptied inner entries.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<RequestConnect>>> dicUseRequset_userKey_type_Request;
        /// <summary>
        /// Loans by id. The sweep scans this index, and Push uses it to decide whether an id is
        /// really on loan.
        /// </summary>
        private Dictionary<string, RequestConnect> dicUseRequset_requestId_Request;
        private int m_MaxRequestConnectPoolNum = 100;
        private int m_ExpireTime = 30;
        private Task task;

        private object m_Pool_Lock = new object();

        internal StaticRequestConnectPool(int maxPoolNum,int expireTime)
        {
            m_MaxRequestConnectPoolNum = maxPoolNum;
            m_ExpireTime = expireTime;
            dicUseRequset_userKey_type_Request = new Dictionary<string, Dictionary<string, List<RequestConnect>>>();
            dicUseRequset_requestId_Request = new Dictionary<string, RequestConnect>();
            m_RequestConStack = new ConcurrentStack<string>();
            // All ids are created here and none later, so at most maxPoolNum can be on loan at
            // once. With the default of 100, the 101st unreturned Pop gets null; with zero, every
            // Pop does.
            for (int i = 0; i < m_MaxRequestConnectPoolNum; i++)
            {
                m_RequestConStack.Push(Guid.NewGuid().ToString().Replace("-", "").ToUpper());
            }
            LogHelper.WriteErrorLog("StaticRequestConnectPool", string.Format("{0},创建连接池:{1},expireTime:{2}", DateTime.Now, m_MaxRequestConnectPoolNum, m_ExpireTime));
            // Runs for the life of the process, because nothing ends the loop.
            task = Task.Factory.StartNew(() =>
            {
                IList<string> sendList = new List<string>();
                while (true)
                {
                    // With the 5-second sleep and the default 600-second expiry, a loan is
                    // reclaimed between roughly 600 and 605 seconds after it was popped. This
                    // class sets LastOperTime only at Pop.
                    Thread.Sleep(5000);
                    lock (m_Pool_Lock)
                    {
                        // Only the ids are collected while enumerating. They are released after
                        // the loop, because removing entries from a dictionary during enumeration
                        // throws.
                        foreach (var item in dicUseRequset_requestId_Request)
                        {
                            if (item.Value.LastOperTime.AddSeconds(m_ExpireTime) < DateTime.Now)
                            {
                                LogHelper.WriteInfoLog("StaticRequestConnectPool", string.Format("{0},{1},{2},{3},{4}", item.Value.userKey, item.Value.requestType, item.Value.requestConId, item.Value.LastOperTime, DateTime.Now));
                                sendList.Add(item.Value.requestConId);
                            }
                        }
                    }
                    foreach (var item in sendList)
                    {
                        // If a caller has already returned the id, Push finds it missing and does
                        // nothing.
                        PushRequestConnect(item);
                    }
                    sendList.Clear();
                    LogHelper.WriteInfoLog("RequestConnect", string.Format("RequestConStack_Count:{0},dicUseRequset_requestId_Request_Count:{1},dicUseRequset_userKey_type_Request_Count:{2}", m_RequestConStack.Count, dicUseRequset_requestId_Request.Count, dicUseRequset_userKey_type_Request.Count));
                }

            });
        }


        public string PopRequestConnect(string userKey, string requestType)
        {
            lock (m_Pool_Lock)
            {
                
                string requestConId = string.Empty;
                // On an empty stack, TryPop sets the out value to null, so the caller receives
                // null when every id is on loan.
                m_RequestConStack.TryPop(out requestConId);
                
                if (string.IsNullOrEmpty(requestConId))
                {
                    return requestConId;
                }

                RequestConnect requestConnect = new RequestConnect()
                {
                    userKey = userKey,
                    requestType = requestType,
                    requestConId = requestConId,
                    LastOperTime = DateTime.Now,
                };
                if (!dicUseRequset_userKey_type_Request.ContainsKey(userKey))
                {
                    dicUseRequset_userKey_type_Request[userKey] = new Dictionary<string, List<RequestConnect>>();
                }
                if (!dicUseRequset_userKey_type_Request[userKey].ContainsKey(requestType))
                {
                    dicUseRequset_userKey_type_Request[userKey][requestType] = new List<RequestConnect>();
                }

                dicUseRequset_userKey_type_Request[userKey][requestType].Add(requestConnect);
                dicUseRequset_requestId_Request[requestConId] = requestConnect;
                return requestConId;
            }
        }

        public void PushRequestConnect(string requestConId)
        {
            lock (m_Pool_Lock)
            {
                // Unknown or already returned ids are ignored. This keeps an id off the stack
                // twice when both the sweep and a caller release it.
                if (dicUseRequset_requestId_Request.ContainsKey(requestConId))
                {
                    RequestConnect requestConnect = dicUseRequset_requestId_Request[requestConId];
                    dicUseRequset_requestId_Request.Remove(requestConId);

                    if (dicUseRequset_userKey_type_Request.ContainsKey(requestConnect.userKey) && dicUseRequset_userKey_type_Request[requestConnect.userKey].ContainsKey(requestConnect.requestType))
                    {
                        // After removing the loan, the type level and then the user level are
                        // pruned once empty. For example, user A's only loan of type T leaves no
                        // entry for A.
                        if (dicUseRequset_userKey_type_Request[requestConnect.userKey][requestConnect.requestType].Exists(p => p.requestConId == requestConId))
                        {
                            dicUseRequset_userKey_type_Request[requestConnect.userKey][requestConnect.requestType].RemoveAll(p => p.requestConId == requestConId);
                            if (dicUseRequset_userKey_type_Request[requestConnect.userKey][requestConnect.requestType].Count <= 0)
                            {
                                dicUseRequset_userKey_type_Request[requestConnect.userKey].Remove(requestConnect.requestType);
                            }
                            if (dicUseRequset_userKey_type_Request[requestConnect.userKey].Count <= 0)
                            {
                                dicUseRequset_userKey_type_Request.Remove(requestConnect.userKey);
                            }
                        }
                    }
                    m_RequestConStack.Push(requestConnect.requestConId);
                }
            }
        }

        public bool CheckRequestConnect(string requestConId, string userKey,string requestType)
        {
            // If any argument is empty, the check fails before taking the lock.
            if (string.IsNullOrEmpty(requestConId) || string.IsNullOrEmpty(userKey)||string.IsNullOrEmpty(requestType))
            {
                return false;
            }
            lock (m_Pool_Lock)
            {
                // Matches only when the id is on loan under exactly this user key and type. An id
                // loaned to another pair, or one already released, gives false and is logged.
                bool connectExists = dicUseRequset_userKey_type_Request.ContainsKey(userKey) && dicUseRequset_userKey_type_Request[userKey].ContainsKey(requestType)
                    && dicUseRequset_userKey_type_Request[userKey][requestType].Exists(p => p.requestConId == requestConId);
                if (!connectExists)
                {
                    LogHelper.WriteInfoLog("CheckRequestConnect", string.Format("{0},{1},{2}", userKey, requestType, requestConId));
                }
                return connectExists;
            }
        }
    }
}
