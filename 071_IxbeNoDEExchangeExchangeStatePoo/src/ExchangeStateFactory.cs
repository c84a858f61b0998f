/*
 * Hands out one IExchangeStatePool per database id, creating a StaticExchangeStatePool the first
 * time an id is asked for and keeping it in a static dictionary that every caller shares. When
 * GlobalParam.DBConnetionType is false, each id is replaced by one fixed key, so all callers get
 * the same pool. The dictionary is built with a double-checked lock, and later inserts and reads
 * use the same obj_lock.
 */
using IxbeNo.DE.Exchange.Command;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Exchange.ExchangeStatePool
{
    public class ExchangeStateFactory
    {
        static object obj_lock = new object();
        static Dictionary<string, IExchangeStatePool> m_DicExchangeStatePool;

        public static IExchangeStatePool ExchangeState(string dbId)
        {
            try
            {
                if (!GlobalParam.DBConnetionType)
                {
                    dbId = "dbDirectConnection";
                }
                if (m_DicExchangeStatePool == null)
                {
                    lock (obj_lock)
                    {
                        if (m_DicExchangeStatePool == null)
                        {
                            m_DicExchangeStatePool = new Dictionary<string, IExchangeStatePool>();
                        }
                    }
                }
                // The ContainsKey check under the lock stops two threads from both creating
                // a pool for the same id, so callers keep seeing one instance per key.
                lock (obj_lock)
                {
                    if (!m_DicExchangeStatePool.ContainsKey(dbId))
                    {
                        m_DicExchangeStatePool[dbId] = new StaticExchangeStatePool();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            lock (obj_lock)
            {
                // Reading under obj_lock keeps this lookup from overlapping an insert into the
                // plain Dictionary by another thread.
                return m_DicExchangeStatePool[dbId];
            }
        }
    }
}
