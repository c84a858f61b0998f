using System.Collections.Generic;

namespace IxbeNo.DE.Log
{
    /// <summary>
    /// 负责日志加载
    /// </summary>
    public class LogFactory
    {
        private static object _objLock = new object();
        private static Dictionary<string, Logger> dic_Name_Logger = new Dictionary<string, Logger>();
        public static Logger GetLogger(string sender)
        {
            // All reads and writes of the dictionary happen under the lock; the inner check
            // stops two callers from both creating one.
            lock (_objLock)
            {
            if (!dic_Name_Logger.ContainsKey(sender))
            {
                lock (_objLock)
                {
                    if (!dic_Name_Logger.ContainsKey(sender))
                    {
                        dic_Name_Logger[sender] = new Logger(sender);
                    }
                }

            }
            return dic_Name_Logger[sender];
            }
        }
    }
}
