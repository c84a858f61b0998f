/*
 * Builds one shared StaticRequestConnectPool the first time it is needed, sized and timed from app
 * settings. It also offers a check that turns a failed id match into a return code and a message.
 */
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Untils;
using System;

namespace IxbeNo.DE.Exchange.RequestPool
{

    public class RequestConnectFactory
    {
        private static IRequestConnectPool m_IRequestConnectPool = null;
        private static object obj_lock = new Object();

        public static IRequestConnectPool ConPool
        {
            get
            {
                try
                {
                    // Double-checked locking: the outer test skips the lock once the pool is
                    // built, and the inner test stops two threads that both saw null from building
                    // two pools.
                    if (m_IRequestConnectPool == null)
                    {
                        lock (obj_lock)
                        {
                            if (m_IRequestConnectPool == null)
                            {
                                int maxrequestConnectPoolNum = 0;
                                // A missing or non-numeric setting falls back to 100 ids and 600
                                // seconds of expiry.
                                if (!int.TryParse(ConfigHelper.GetAppSetting("MaxRequestConnectPoolNum"), out maxrequestConnectPoolNum)) maxrequestConnectPoolNum = 100;

                                int expireTime = 0;
                                if (!int.TryParse(ConfigHelper.GetAppSetting("RequestExpireTime"), out expireTime)) expireTime = 600;
                                m_IRequestConnectPool = new StaticRequestConnectPool(maxrequestConnectPoolNum, expireTime);
                            }
                        }
                    }
                }
                catch (Exception ex) { Console.WriteLine(ex.ToString()); }
                return m_IRequestConnectPool;
            }

        }

        public static bool CheckRequestConnect(string requestConId, string userKey, string requestType, ref int returnCode, ref string message)
        {
            // An empty id fails without touching the pool. returnCode and message are written only
            // on failure, so on success the caller keeps its own values.
            if (string.IsNullOrEmpty(requestConId)||!ConPool.CheckRequestConnect(requestConId, userKey, requestType))
            {
                returnCode = ExchangeReturnCode.Exchange_Con_MatchFail;
                message = "RequestConId匹配失败";
                return false;
            }
            return true;
        }
    }
}
