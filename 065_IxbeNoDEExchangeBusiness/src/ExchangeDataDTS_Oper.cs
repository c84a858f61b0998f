/*
 * Reads exchange task step rows from the database and keeps them in a static in-memory cache,
 * keyed first by connection ID and then by task ID. GetDic_TaskId_ExchangeDataDTSs fills a
 * connection's map on first request by loading every row through Get_TaskId_ExchangeDataDTSs.
 * Get_TaskSeq_ExchangeDataDTSs answers one task from such a map and queries that task alone when
 * it is absent. DataRowToModel converts rows for both paths, and nothing in this class removes
 * cached entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Exchange.DAL;
using IxbeNo.DE.Exchange.Command;
using System.Data;

namespace IxbeNo.DE.Exchange.Business
{
    public class ExchangeDataDTS_Oper
    {
        private static T_DE_ExchangeDataDTS m_T_DE_ExchangeDataDTSDAL = new T_DE_ExchangeDataDTS();

        //数据库链接ID【对应站点实际存储数据库的ConId】,ExchangeDataDTS任务ID,Task_Seq集合
        private static Dictionary<string, Dictionary<int, List<ExChangeDataDTS>>> m_Dic_DBId_TaskId_ExchangeDataDTSs = new Dictionary<string, Dictionary<int, List<ExChangeDataDTS>>>();
        /// <summary>
        /// 获取集合，为空则执行加载
        /// </summary>
        /// <param name="dbId"></param>
        /// <returns></returns>
        public static Dictionary<int, List<ExChangeDataDTS>> GetDic_TaskId_ExchangeDataDTSs(string dbId)
        {
            // When DBConnetionType is false the caller's dbId is replaced by a fixed name, so one
            // shared cache entry and one query target serve every caller.
            if (!GlobalParam.DBConnetionType) { dbId = "dbDirectConnection"; }

            // Holding the lock across the check and the load means concurrent first requests for a
            // dbId run the full query once, though lookups for other dbIds wait meanwhile.
            lock (((ICollection)m_Dic_DBId_TaskId_ExchangeDataDTSs).SyncRoot)
            {
                if (!m_Dic_DBId_TaskId_ExchangeDataDTSs.ContainsKey(dbId))
                {
                    // A failed query still stores an empty map, so the full load is not retried
                    // for this dbId and its tasks then come from the per-task query.
                    m_Dic_DBId_TaskId_ExchangeDataDTSs[dbId] = Get_TaskId_ExchangeDataDTSs(dbId);
                }
                return m_Dic_DBId_TaskId_ExchangeDataDTSs[dbId];
            }
        }
        /// <summary>
        /// 初始换集合按任务ID分组存储
        /// </summary>
        public static Dictionary<int, List<ExChangeDataDTS>> Get_TaskId_ExchangeDataDTSs(string dbId)
        {
            Dictionary<int, List<ExChangeDataDTS>> TaskId_ExchangeDataDTSs = new Dictionary<int, List<ExChangeDataDTS>>();
            DataSet ds = null;
            if (m_T_DE_ExchangeDataDTSDAL.SelectALL(dbId, ref ds) == ExchangeReturnCode.Exchange_OK)
            {
                ExChangeDataDTS mDTS;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    mDTS = DataRowToModel(dr);
                    // Rows group by Ftask_ID in data set order; rows for tasks 7, 7, 9 give key 7
                    // with two entries and key 9 with one.
                    if (!TaskId_ExchangeDataDTSs.ContainsKey (mDTS.Ftask_ID))
                    { TaskId_ExchangeDataDTSs[mDTS.Ftask_ID] = new List<ExChangeDataDTS>(); }
                    TaskId_ExchangeDataDTSs[mDTS.Ftask_ID].Add(mDTS);
                }
            }
            return TaskId_ExchangeDataDTSs;
        }
        /// <summary>
        /// 根据 ftask_Id 返回任务集合
        /// </summary>
        /// <param name="dic_TaskId_ExchangeDataDTSs"></param>
        /// <param name="dbId"></param>
        /// <param name="ftask_Id"></param>
        /// <returns></returns>
        public static List<ExChangeDataDTS> Get_TaskSeq_ExchangeDataDTSs(Dictionary<int, List<ExChangeDataDTS>> dic_TaskId_ExchangeDataDTSs,string dbId,int ftask_Id)
        {
            // With a null map the task is queried on every call and nothing is stored.
            if (dic_TaskId_ExchangeDataDTSs !=null && dic_TaskId_ExchangeDataDTSs.ContainsKey(ftask_Id))
                return dic_TaskId_ExchangeDataDTSs[ftask_Id];

            List<ExChangeDataDTS> lst_ExchangeDataDTS = new List<ExChangeDataDTS>();
            DataSet ds = null;
            ExChangeDataDTS mDTS;
            if (m_T_DE_ExchangeDataDTSDAL.SelectByFtaskID(dbId, ftask_Id, ref ds) == ExchangeReturnCode.Exchange_OK)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    mDTS = DataRowToModel(dr);
                    lst_ExchangeDataDTS.Add(mDTS);                    
                }

                // Only a successful query is cached, an empty list included, so a failed lookup is
                // retried on the next call.
                if (dic_TaskId_ExchangeDataDTSs != null)
                {
                    lock (dic_TaskId_ExchangeDataDTSs)
                    {
                        // The recheck keeps a list another thread stored first, while this call
                        // still returns the list it built.
                        if (!dic_TaskId_ExchangeDataDTSs.ContainsKey(ftask_Id))
                        {
                            dic_TaskId_ExchangeDataDTSs[ftask_Id] = lst_ExchangeDataDTS;
                        }
                    }
                }
            }
            return lst_ExchangeDataDTS;
        }

        private static ExChangeDataDTS DataRowToModel(DataRow dr)
        {
            ExChangeDataDTS _T_DE_ExchangeDataDTS = new ExChangeDataDTS();
            // Convert.ToInt32 throws on DBNull, so Ftask_Id and Ftask_Seq must hold values; the
            // plain ToString columns turn DBNull into an empty string.
            _T_DE_ExchangeDataDTS.Ftask_ID = Convert.ToInt32(dr["Ftask_Id"]);
            _T_DE_ExchangeDataDTS.Ftask_Seq = Convert.ToInt32(dr["Ftask_Seq"]);
            _T_DE_ExchangeDataDTS.Ftask_Table = dr["Ftask_Table"].ToString();
            _T_DE_ExchangeDataDTS.Ftask_Table_PK = dr["Ftask_Table_PK"].ToString();
            _T_DE_ExchangeDataDTS.Ftask_Action = dr["Ftask_Action"].ToString();
            _T_DE_ExchangeDataDTS.Ftask_Sql = dr["Ftask_Sql"] != System.DBNull.Value ? dr["Ftask_Sql"].ToString() : string.Empty;             //当 Ftask_Action= 1,2 单机情况下Sql允许为空
            // Any Ftask_IsForbid text other than "0", empty included, marks the step forbidden.
            _T_DE_ExchangeDataDTS.Ftask_Isforbid = dr["Ftask_IsForbid"].ToString() == "0" ? false : true;
            _T_DE_ExchangeDataDTS.Ftask_Discription = dr["Ftask_Discription"] != System.DBNull.Value ? dr["Ftask_Discription"].ToString() : string.Empty;             //当 Ftask_Action= 1,2 单机情况下 Discription 允许为空
            _T_DE_ExchangeDataDTS.Ftask_Target_Type = dr["Ftask_Target_Type"].ToString();            
            return _T_DE_ExchangeDataDTS;
        }
    } 
}
