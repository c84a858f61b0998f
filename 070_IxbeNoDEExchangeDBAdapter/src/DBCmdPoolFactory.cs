/*
 * Keeps one DBCmdPool per database ID in a static dictionary, creating it on the first request and
 * returning the same instance afterwards. The static constructor starts a loop that runs every
 * five minutes. Each run first disposes and drops pools whose connection string has changed, then
 * asks each remaining pool to close its expired connections. Requests and sweeps lock the same
 * SyncRoot, so a request waits while a sweep holds it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxbeNo.DE.Exchange.DBAdapter
{
    public class DBCmdPoolFactory
    {
        /// <summary>
        /// Entries are added only by GetDBCmdPool and removed only by the sweep; a removed ID gets
        /// a new pool on its next request.
        /// </summary>
        private static Dictionary<string, DBCmdPool> dcDbIdPool = new Dictionary<string, DBCmdPool>();
        /// <summary>
        /// 获取指定数据库连接池
        /// </summary>
        /// <param name="dbId">数据库ID</param>
        /// <returns></returns>
        public static DBCmdPool GetDBCmdPool(string dbId)
        {
            try
            {
                // 直接连接二次开发服务器
                if (!IxbeNo.DE.Exchange.Command.GlobalParam.DBConnetionType) dbId = "dbDirectConnection";

                // 如果存在则直接返回，否则新获取
                lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
                {
                    if (dcDbIdPool.ContainsKey(dbId)) return dcDbIdPool[dbId];
                }
                //创建新的数据库连接池
                DBCmdPool dbcmdpool = new DBCmdPool(dbId);

                lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
                {
                    // If another caller stored a pool for this ID between the two locks, indexer
                    // assignment replaces it instead of throwing as Add would.
                    dcDbIdPool[dbId] = dbcmdpool; // 避免重复创建是重复添加数据库
                }

                return dbcmdpool;
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog("DBCmdPoolFactory", string.Format("{0},{1}", "【获取数据库连接池失败】", ex.ToString()));
                throw new Exception("【获取数据库连接池失败】：" + ex.Message);
            }
        }
        /// <summary>
        /// Runs once, on first use of the class, so the sweep loop starts no later than the first
        /// pool request.
        /// </summary>
        static DBCmdPoolFactory()
        {
            // 自动回收线程任务
            Task.Factory.StartNew(() => ClearExpirConnectThrd());
        }
        /// <summary>
        /// 自动回收可能会中断的连接
        /// 针对客户对IIS进行调整，重启的情况
        /// </summary>
        private static async void ClearExpirConnectThrd()
        {
            try
            {
                // 1000 * 60 * 5 = 300000 ms. The await hands control back before the delay ends,
                // so the call from the finally block below starts a new run instead of nesting
                // stack frames.
                await Task.Delay(1000 * 60 * 5).ConfigureAwait(false); // 5分钟执行一次

                lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
                {
                    // 09.25 检测是否存在链接字符串修改的情况，如果有，则直接释放现有连接重新获取
                    var hashSetDBids = new HashSet<string>();
                    foreach (var key in dcDbIdPool.Keys)
                    {
                        if (dcDbIdPool[key].CheckConnectStringChange()) // 资料有修改
                        {
                            dcDbIdPool[key].Dispose();
                            hashSetDBids.Add(key);
                        }
                    }
                    // Keys are collected first and removed after the loop, because changing the
                    // dictionary while enumerating Keys throws.
                    foreach (var key in hashSetDBids) dcDbIdPool.Remove(key);
                }

                lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
                {
                    foreach (var connectpoll in dcDbIdPool.Values)
                    {
                        // 遍历回收现有的过期连接
                        connectpoll.CloseExpireConnect();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogHelper.WriteErrorLog("DBCmdPoolFactory", string.Format("{0},{1}", "【获取数据库连接池失败ClearExpirConnectThrd】", ex.ToString()));
            }
            finally
            {
                ClearExpirConnectThrd(); // 继续执行
            }
        }
    }
}
