/*
 * Keeps one shared MSMQClient per queue name and wraps queue creation, sending and counting behind
 * static methods. The static constructor reads isLocalComputer, tcpAddress and transactional from
 * app settings once, and every client built by Instance gets the same location settings. Send and
 * Create go through Instance, then call Create on the client with the transactional flag.
 * MessageCount only reads the cache, so it reports zero for a name not yet used.
 */
using IxbeNo.DE.Command;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.MSMQAdapter
{
    public class MSMQFactory
    {
        private static bool isLocalComputer = true;
        private static string tcpAddress;
        private static bool transactional = false ;

        private static object lock_obj = new object();

        /// <summary>
        /// MQ操作缓冲
        /// </summary>
        private static Dictionary<string, MSMQClient> dic_Client = new Dictionary<string, MSMQClient>();


        static MSMQFactory()
        {     
            string isLocalComputer_ = IxbeNo.DE.Untils.ConfigHelper.GetAppSetting("isLocalComputer");
            // Any value other than "false" in any case, including a missing setting, keeps local
            // mode; for example "False" turns it off, but "no" does not.
            if (string.IsNullOrEmpty(isLocalComputer_) || isLocalComputer_.ToLower() != "false")
            {
                isLocalComputer = true;
            }
            else
            {
                isLocalComputer = false;
            }
            tcpAddress = IxbeNo.DE.Untils.ConfigHelper.GetAppSetting("tcpAddress"); 

            string transactional_ = IxbeNo.DE.Untils.ConfigHelper.GetAppSetting("transactional");
            // The opposite default: only "true" in any case enables transactional queues.
            if (string.IsNullOrEmpty(transactional_) || transactional_.ToLower() != "true")
            {
                transactional = false;
            }
            else
            {
                transactional = true;
            }
        }


        public static MSMQClient Instance(string mqName)
        {
            if (string.IsNullOrEmpty(mqName)) throw new Exception("MQName 不能为空");            
            // The lock stops two threads asking for the same new name from each building a client.
            lock (lock_obj)
            {
                if (!dic_Client.ContainsKey(mqName))
                {
                    dic_Client[mqName] = new MSMQClient(isLocalComputer, tcpAddress, mqName);
                }
                return dic_Client[mqName];
            }
        }


        public static int MessageCount(string mqName)
        {
            if (string.IsNullOrEmpty(mqName)) throw new Exception("MQName 不能为空");  
            MSMQClient client;
            lock (lock_obj) { dic_Client.TryGetValue(mqName, out client); }
            if (client == null)
            {
                return 0;               
            }
            else
            {
                return client.MessageCount;
            }
        }

        public static int Send(string mqName, object mesage, bool errorResend = true)
        {
            try
            {
                MSMQClient client = Instance(mqName);
                client.Create(transactional, mqName);
                client.Send(mesage, "gzip");               
                return ReturnCode.OK;
            }
            catch (Exception ex)
            {
                if ( !errorResend)
                {
                    //错误后尝试重发一次MQ
                    IxbeNo.DE.Utils.LogHelper.WriteWarnLog(nameof(MSMQFactory), string.Format("{0},{1},{2}", nameof(Send), mqName, ex));
                }
                // The first failure is retried once with errorResend false. Only a failure of that
                // retry is logged and returns ReturnCode.Error, so an empty name also ends here
                // after two attempts.
                if (errorResend)
                {
                    return Send(mqName, mesage, false);
                }
                return ReturnCode.Error;
            }           
        }

        /// <summary>
        /// Unlike Send, failures here propagate to the caller.
        /// </summary>
        public static int Create(string mqName)
        {
            MSMQClient client = Instance(mqName);
            client.Create(transactional, mqName);
            return ReturnCode.OK;
        }
    }
}
