/*
 * Keeps in-memory, per-user state for two kinds of sync: for downloads, the row version reached
 * for each sub-task sequence of a task number, and for uploads, the latest BillExchangeState of
 * each bill id. Download state runs from user key to task number to an ExchangeState, which holds
 * a plain Dictionary from task sequence to ExchangeTableState behind its own lock.
 * SetExchangeState creates missing entries and merges row versions in, and GetExchangeRowVersion
 * copies them out as a DataTable along with the time of the last merge. Bill states are stored
 * whole per bill id and filtered by a list of ids on read. No entry is ever removed.
 */
using IxbeNo.DE.Command;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Exchange.ExchangeStatePool
{
    /// <summary>
    /// (同步的任务计算池状态，目前是用于下载数据的时候进行的任务计算号)
    /// </summary>
    public class StaticExchangeStatePool : IExchangeStatePool
    {
        /// <summary>
        /// { userKey,{task,{子任务序号，同步RowVersion}} }
        /// </summary>
        ConcurrentDictionary<string, ConcurrentDictionary<int, ExchangeState>> dicExchageState_userKey_taskNo_State = new ConcurrentDictionary<string, ConcurrentDictionary<int, ExchangeState>>();
        /// <summary>
        /// { userKey,{BillID,单据同步状态} }
        /// </summary>
        ConcurrentDictionary<string, ConcurrentDictionary<long, BillExchangeState>> dicBillExchageState_UserKey_BillId_State = new ConcurrentDictionary<string, ConcurrentDictionary<long, BillExchangeState>>();
        /// <summary>
        /// 设置计算池状态 (每下载一个任务反手操作一次)
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="taskNo"></param>
        /// <param name="dicSeqRowVersion"></param>
        public void SetExchangeState (string userKey, int taskNo, Dictionary<int, long> dicSeqRowVersion)
        {
            // The per-user map is created with GetOrAdd, so two first calls for the same user
            // end up sharing a single map.
            if (!this.dicExchageState_userKey_taskNo_State.ContainsKey(userKey))
            {
              this.dicExchageState_userKey_taskNo_State.GetOrAdd(userKey, k => new ConcurrentDictionary<int, ExchangeState>());
            }
            // Task entries are added with double-checked locking on the user's map, so concurrent
            // first calls for one task create a single ExchangeState.
            if (!this.dicExchageState_userKey_taskNo_State[userKey].ContainsKey(taskNo))
            {
                lock (this.dicExchageState_userKey_taskNo_State[userKey])
                {
                    if (!this.dicExchageState_userKey_taskNo_State[userKey].ContainsKey(taskNo))
                    {
                        this.dicExchageState_userKey_taskNo_State[userKey][taskNo] = new ExchangeState
                        {
                            userKey = userKey,
                            taskNo = taskNo
                        };
                    }
                }
            }
            // A null dictionary only registers the task and leaves its last operation time as it
            // was, which is DateTime.MinValue for a new task.
            if (dicSeqRowVersion != null)
            {
                this.dicExchageState_userKey_taskNo_State[userKey][taskNo].Set(dicSeqRowVersion);
            }
        }

        /// <summary>
        /// 获取下载计算池状态
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="taskNo"></param>
        /// <param name="dt"></param>
        /// <param name="lastOperTime"></param>
        /// <returns></returns>
        public int GetExchangeRowVersion(string userKey, int taskNo, out DataTable dt, out DateTime lastOperTime)
        {
            // These defaults are what the caller gets with NotExist when the user or task was
            // never registered.
            dt = null;
            lastOperTime = DateTime.MinValue;
            if (this.dicExchageState_userKey_taskNo_State.ContainsKey(userKey)
                && this.dicExchageState_userKey_taskNo_State[userKey].ContainsKey(taskNo))
            {
                // A task registered without row versions is still found: dt is then an empty table
                // with both columns, and lastOperTime is DateTime.MinValue.
                dt = this.dicExchageState_userKey_taskNo_State[userKey][taskNo].GetExchangeTableRowVersion(out lastOperTime);
                return ReturnCode.OK;
            }
            return ReturnCode.NotExist;
        }

        /// <summary>
        /// 设置上传状态状态
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="billExchangeStates"></param>
        public void SetBillExchangeState(string userKey, List<BillExchangeState> billExchangeStates)
        {
            // The per-user bill map is created with the same double-checked pattern as for tasks,
            // but locked on the outer dictionary.
            if (!this.dicBillExchageState_UserKey_BillId_State.ContainsKey(userKey))
            {
                lock (this.dicBillExchageState_UserKey_BillId_State)
                {
                    if (!this.dicBillExchageState_UserKey_BillId_State.ContainsKey(userKey))
                    {
                        this.dicBillExchageState_UserKey_BillId_State[userKey] = new ConcurrentDictionary<long, BillExchangeState>();
                    }
                }
            }
            var dicbillExchangeState = this.dicBillExchageState_UserKey_BillId_State[userKey];
            // GetBillExchangeState filters under this same lock, so it sees a batch either before
            // or after it is stored as a whole.
            lock (dicbillExchangeState)
            {
                foreach (var billExchangeState in billExchangeStates)
                {
                    // Entries are keyed by BillID, so a later state replaces an earlier one, and
                    // within one list the last entry for a repeated id wins; for example, states
                    // for bills 7, 8, 7 leave two entries, holding the second 7.
                    dicbillExchangeState[billExchangeState.BillID] = billExchangeState;
                }
            }
        }

        /// <summary>
        /// 获取相关的上传状态
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="billIds"></param>
        /// <returns></returns>
        public int GetBillExchangeState(string userKey, List<long> billIds, out List<BillExchangeState> billExchangeStates)
        {
            billExchangeStates = null;
            if (!this.dicBillExchageState_UserKey_BillId_State.ContainsKey(userKey))
            {
                return ReturnCode.NotExist;
            }
            var dicbillExchangeState = this.dicBillExchageState_UserKey_BillId_State[userKey];
            lock (dicbillExchangeState)
            {
                // Each stored entry is tested against billIds, so ids never stored are left out
                // and an id repeated in billIds still yields one result.
                billExchangeStates = dicbillExchangeState.Where(p => billIds.Contains(p.Key)).Select(p => p.Value).ToList();
            }
            // ToList never returns null here; no match, including an empty billIds, gives NotExist
            // along with an empty list.
            if (billExchangeStates==null || billExchangeStates.Count <= 0 )
            {
                return ReturnCode.NotExist;
            }
            return ReturnCode.OK;
        }

        /// <summary>
        /// 任务条目状态
        /// </summary>
        protected class ExchangeState
        {
            public int taskNo;
            public string userKey;
            /// <summary>
            /// Keyed by task sequence; because this is a plain Dictionary, every access to it in
            /// this class goes through lock_obj.
            /// </summary>
            protected Dictionary<int, ExchangeTableState> dicExchangeTableState = new Dictionary<int, ExchangeTableState>();

            private object lock_obj = new object();
            /// <summary>
            /// Only Set changes this, after its row versions are written, so it stays
            /// DateTime.MinValue until the first Set.
            /// </summary>
            private DateTime m_LastOperTime = DateTime.MinValue;
            public long this[int taskSeq]
            {
                get
                {
                    lock (this.lock_obj)
                    {
                        if (dicExchangeTableState.ContainsKey(taskSeq))
                        {
                            return dicExchangeTableState[taskSeq].RowVersion;
                        }
                    }
                    // A sequence that was never set reads as 0 instead of throwing.
                    return 0;
                }
                set
                {
                    // The entry is looked up, added and written under one lock, so a write never
                    // lands on an entry another thread is still adding.
                    lock (this.lock_obj)
                    {
                        if (!this.dicExchangeTableState.ContainsKey(taskSeq))
                        {
                            // A new entry takes the owning task's taskNo, so each
                            // ExchangeTableState records both its task and its sequence.
                            this.dicExchangeTableState[taskSeq] = new ExchangeTableState
                            {
                                taskNo = taskNo,
                                taskSeq = taskSeq
                            };
                        }
                        this.dicExchangeTableState[taskSeq].RowVersion = value;
                    }
                }
            }

            /// <summary>
            /// Each pair is written through the indexer, taking the lock once per pair, and the
            /// timestamp is set after the loop; an empty dictionary still moves the timestamp to
            /// now.
            /// </summary>
            public void Set(Dictionary<int, long> dicSeqRowVersion)
            {
                foreach (var pair in dicSeqRowVersion)
                {
                    this[pair.Key] = pair.Value;
                }
                lock (this.lock_obj)
                {
                    this.m_LastOperTime = DateTime.Now;
                }
            }

            /// <summary>
            /// Copies the current versions into a new table, one row per sequence with TaskSeq as
            /// Int32 and RowVersion as Int64, so callers can read it without holding lock_obj.
            /// </summary>
            public DataTable GetExchangeTableRowVersion(out DateTime lastOperTime)
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("TaskSeq", typeof(Int32));
                dt.Columns.Add("RowVersion", typeof(Int64));
                // This reads the plain Dictionary under lock_obj, so it does not overlap a
                // concurrent write on the same task.
                lock (this.lock_obj)
                {
                    foreach (var pair in dicExchangeTableState)
                    {
                        var dr = dt.NewRow();
                        dr["TaskSeq"] = pair.Key;
                        dr["RowVersion"] = pair.Value.RowVersion;
                        dt.Rows.Add(dr);
                    }
                    lastOperTime = this.m_LastOperTime;
                }
                return dt;
            }

        }

        /// <summary>
        /// Holds one sub-task's row version; taskNo and taskSeq are filled in when the indexer
        /// first adds the entry.
        /// </summary>
        protected class ExchangeTableState
        {
            public long RowVersion;
            public int taskSeq;

            public int taskNo;
        }
    }
}
