/*
 * Keeps one DBCmdPool per database id in a static dictionary, building a pool the first time an id
 * is asked for and returning that same pool afterwards. A background loop, started by the static
 * constructor, wakes every five minutes. It disposes and drops each pool whose connection string
 * has changed, then asks every remaining pool to close its expired connections. Every read or
 * write of the dictionary, whether from callers or from the loop, takes the lock on the
 * collection's SyncRoot.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using IxbeNo.DE.Until;
#endregion

namespace IxbeNo.DE.MultiTenancy.DBAdapter
{
    /// <summary>
    /// 数据库连接池工厂(静态工厂)
    /// </summary>
    public class DBCmdPoolFactory
    {
        /// <summary>
        /// Keyed by database id; read and written only while holding the SyncRoot lock.
        /// </summary>
        private static Dictionary<string, DBCmdPool> dcDbIdPool = new Dictionary<string, DBCmdPool>();

        /// <summary>
        /// Any error is logged and rethrown as a plain Exception that carries only the original
        /// message, not the original exception object.
        /// </summary>
        public static DBCmdPool GetDBCmdPool(string dbId)
        {
            try
            {
                //如果连接池已经存在，则直接从集合中返回
                bool exists;
                lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
                {
                    exists = dcDbIdPool.ContainsKey(dbId);
                }
                if (exists)
                {
                    // Checked again under the lock because the cleanup loop may have removed the
                    // pool since the first check.
                    lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
                    {
                        //加锁状态下检查，如果存在则返回
                        if (dcDbIdPool.ContainsKey(dbId))
                        {
                            return dcDbIdPool[dbId];
                        }
                    }
                }

                //如果连接池不存在，则生成新的连接池
                DBCmdPool oCmdPool = new DBCmdPool(dbId);
                lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
                {
                    dcDbIdPool[dbId] = oCmdPool;
                }

                return oCmdPool;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("DBCmdPoolFactory", string.Format("{0},{1}", "【获取数据库连接池失败】", ex));
                throw new Exception("【获取数据库连接池失败】：" + ex.Message);
            }
        }

        /// <summary>
        /// Runs once, the first time the class is used, so the cleanup loop exists before any pool
        /// is handed out.
        /// </summary>
        static DBCmdPoolFactory()
        {
            Task.Factory.StartNew(() => ClearExpirConnectThrd());
        }
        /// <summary>
        /// Waits 1000 * 60 * 5 = 300000 ms before each pass and then calls itself; the recursive
        /// call returns here at its own first await, so the stack does not grow from one pass to
        /// the next.
        /// </summary>
        private static async void ClearExpirConnectThrd()
        {
            await Task.Delay(1000 * 60 * 5).ConfigureAwait(false);
            try
            {
            lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
            {
                // Ids are gathered first and removed after the loop, because a Dictionary cannot
                // be changed while its Keys are being enumerated.
                HashSet<string> dbIds = new HashSet<string>();
                foreach (string dbid in dcDbIdPool.Keys)
                {
                    if (dcDbIdPool[dbid].CheckConnectStringChange())
                    {
                        dcDbIdPool[dbid].Dispose();
                        dbIds.Add(dbid);
                    }
                }
                foreach (string dbid in dbIds)
                {
                    dcDbIdPool.Remove(dbid);
                }
            }

            // Runs after the removals, so only pools that were kept have their expired connections
            // closed.
            lock (((System.Collections.ICollection)dcDbIdPool).SyncRoot)
            {
                foreach (var oCmdPool in dcDbIdPool.Values)
                {
                    oCmdPool.CloseExpireConnect();
                }
            }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("DBCmdPoolFactory", string.Format("{0},{1}", "【清理过期连接失败】", ex));
            }

            //递归处理，一直执行直到进程结束
            ClearExpirConnectThrd();
        }
    }
}
