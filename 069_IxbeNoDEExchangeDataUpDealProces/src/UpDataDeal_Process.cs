/*
 * Applies incoming exchange tables to the cloud database for one task. DataDeal loads the task
 * configuration for the request's cloud database and task id, and matches each ExchangeData to a
 * configuration entry by task_seq. Entries with no match, cloud-update entries and forbidden
 * entries are skipped; the rest go to DealTable. DealTable sets the table name and primary key
 * from the configuration, writes through DB_Oper, retries on failure and records the highest
 * RowVersion. The out dictionary therefore holds only task sequences whose write succeeded with a
 * positive RowVersion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeNo.DE.Exchange.DBAdapter;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Exchange.Data.IProcess;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.ExchangeStatePool;
using IxbeNo.DE.Utils;

namespace IxbeNo.DE.Exchange.Data.UpDeal_Process
{
     public class UpDataDeal_Process : IDataProcess
    {
        /// <summary>
        /// Failure counter for DealTable's retries; it is an instance field, so every DealTable
        /// call on this object adds to the same count.
        /// </summary>
        int redo = 0;
        /// <summary>
        /// 字表需要特殊处理
        /// </summary>
        /// <param name="request">外层消息传入请求</param>
        /// <param name="dic_TaskSeq_RowVersion">返回  成功处理</param>
        public void DataDeal(RequestMessage<List<ExchangeData>> request, out Dictionary<int, long> dic_TaskSeq_RowVersion)
        {
            try
            {
                // Created first so the caller gets a dictionary even when ExchangeDatas is null or
                // every entry is skipped.
                dic_TaskSeq_RowVersion = new Dictionary<int, long>();

                // UserKey must parse as an int; otherwise the catch below logs and rethrows before
                // any table is written.
                int useORgID = Convert.ToInt32(request.UserKey);
                long taskRowVersion = request.RowVersion;
                List<ExchangeData> ExchangeDatas = request.Data;
                //DCSource使用组织 在云上找到对应有权限组织的 TaskList
                Dictionary<int, List<ExChangeDataDTS>> dic_taskid_DTSs = ExchangeDataDTS_Oper.GetDic_TaskId_ExchangeDataDTSs(request.CloudDBId);

                // Only configuration entries of request.task_Id are kept; each incoming entry is
                // looked up in this list.
                List<ExChangeDataDTS> dtss = ExchangeDataDTS_Oper.Get_TaskSeq_ExchangeDataDTSs(dic_taskid_DTSs,request.CloudDBId, request.task_Id);
                if (ExchangeDatas != null)
                {
                    for (int i = 0; i < ExchangeDatas.Count; i++)
                    {
                        ExchangeData exchangeData = ExchangeDatas[i];
                        // Find returns the first match, so with duplicate sequences only the first
                        // configuration entry is used.
                        ExChangeDataDTS dts = dtss.Find(p => p.Ftask_Seq == exchangeData.task_seq);
                        if (dts==null)
                        {
                            LogHelper.PrintShow(string.Format("{0},{1},{2},{3},{4},{5}", request.CloudDBId, request.UserKey, exchangeData.task_Target_Type, exchangeData.task_seq, exchangeData.task_Action, "处理失败:服务器任务不存在"));
                            continue;
                        }
                        //根据任务是否禁用来判断
                        if (dts.Ftask_Action == ConstInfo.Operation_Upd_Cloud || dts.Ftask_Isforbid)
                        {
                            // Skipped entries are not logged and add nothing to the result.
                            continue;
                        }
                        // A false return means DealTable's retries all failed; the loop still goes
                        // on to the next entry.
                        if (DealTable(request.CloudDBId, useORgID, exchangeData.RowVersion, exchangeData, dts, ref dic_TaskSeq_RowVersion))
                        {
                            LogHelper.WriteInfoLog(dts.Ftask_Target_Type, string.Format("{0},{1},{2},{3},{4},{5}", request.CloudDBId, request.UserKey, "处理成功", dts.Ftask_Table, dts.Ftask_Seq, dts.Ftask_Action));
                            LogHelper.PrintShow(string.Format("{0},{1},{2},{3},{4},{5},{6}", request.CloudDBId, request.UserKey, dts.Ftask_Target_Type, dts.Ftask_Table, dts.Ftask_Seq, dts.Ftask_Action, "处理成功"));
                        }
                        else
                        {
                            LogHelper.WriteInfoLog(dts.Ftask_Target_Type, string.Format("{0},{1},{2},{3},{4},{5}", request.UserKey, "处理失败", dts.Ftask_Table, dts.Ftask_Seq, dts.Ftask_Action, JSONHelper.Serialize(exchangeData)));
                            LogHelper.PrintShow(string.Format("{0},{1},{2},{3},{4},{5},{6}", request.CloudDBId, request.UserKey, dts.Ftask_Target_Type, dts.Ftask_Table, dts.Ftask_Seq, dts.Ftask_Action, "处理失败"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside DealTable's own retry end up here, such as a bad UserKey, and
                // stop the remaining entries.
                LogHelper.WriteErrorLog(GetType().Name, string.Format("DataDeal.ex:{0}", ex));
                throw ex;
            }
        }

        /// <summary>
        /// 表与表之间如果相同的字段名与字段类型 才能复制（仅支持相同字段名、相同类型复制）
        /// </summary>
        /// <returns></returns>
        private bool DealTable(string dbId, int useORgID, long taskRowVersion, ExchangeData exchangeData, ExChangeDataDTS dts, ref Dictionary<int, long> dic_TaskSeq_RowVersion)
        {
            try
            {
                // The table name comes from the task configuration, replacing whatever name the
                // sender gave the DataTable.
                exchangeData.data.TableName = dts.Ftask_Table;

                // A key list such as "OrgID, BillNo" splits into two names, and Trim removes the
                // leading space so " BillNo" matches its column.
                string[] pKStr = dts.Ftask_Table_PK.Split(',');
                DataColumn[] pkCols = new DataColumn[pKStr.Length];
                for (int i = 0; i < pKStr.Length; i++)
                {
                    pkCols[i] = exchangeData.data.Columns[pKStr[i].Trim()];
                }

                exchangeData.data.PrimaryKey = pkCols;


                string conStr = DBCmdPoolFactory.GetDBCmdPool(dbId).ConnectString;
                DB_Oper.BatchInsertUpdateDelete(exchangeData.data, dts.Ftask_Action, conStr, 1000, ConflictOption.OverwriteChanges);
                if (exchangeData.data != null && exchangeData.data.Columns.Contains("RowVersion"))
                {
                    // The filter "true" takes every row; an empty table gives DBNull and so 0. For
                    // RowVersion values 10, 42 and 7 the result is 42.
                    long maxRowVersion = exchangeData.data.Compute("max(RowVersion)", "true") == DBNull.Value ? 0 : Convert.ToInt64(exchangeData.data.Compute("max(RowVersion)", "true"));
                    if (maxRowVersion > 0)
                    {
                        // Indexer assignment, so a later entry with the same sequence overwrites
                        // rather than throws.
                        dic_TaskSeq_RowVersion[dts.Ftask_Seq] = maxRowVersion;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Starting from redo = 0, failures at counts 0 to 4 each sleep 100 ms and retry,
                // giving at most six attempts before returning false.
                if (redo >= 5)
                {
                    LogHelper.WriteErrorLog(dts.Ftask_Target_Type, string.Format("{0},{1},{2},{3},{4},{5},{6}", ("处理失败"), dbId, useORgID, dts.Ftask_Table, dts.Ftask_Seq, dts.Ftask_Action, ex));
                    return false;
                }
                System.Threading.Thread.Sleep(100);
                redo++;
                // The retry runs the whole method again on the same DataTable, redoing the name
                // and key setup.
                return DealTable(dbId, useORgID, taskRowVersion, exchangeData, dts, ref dic_TaskSeq_RowVersion);
            }
        }
    }
}
