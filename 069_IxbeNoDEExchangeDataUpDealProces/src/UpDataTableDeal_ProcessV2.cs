/*
 * Writes incoming exchange tables to the cloud database for one task, using the V2 configuration
 * lookup. DataDeal loads the configuration for the request's cloud database and task id and pairs
 * each ExchangeData with its entry by task_seq. Unmatched entries are printed and skipped, as are
 * cloud-update and forbidden entries. DealTable names the DataTable and sets its key from the
 * configuration, writes it through DB_Oper, retries on failure and records the largest RowVersion
 * per task sequence. When retries run out it also stores the error through
 * ExchangeExceptionLog_Oper.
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
    /// <summary>
    /// V2改动，校验：日志 服务器任务不存在
    /// </summary>
    public class UpDataTableDeal_ProcessV2 : IDataProcess
    {
        /// <summary>
        /// Retry count for DealTable, kept on the instance and shared by all its calls on this
        /// object.
        /// </summary>
        int redo=0;
        /// <summary>
        /// 字表需要特殊处理
        /// </summary>
        /// <param name="request">外层消息传入请求</param>
        /// <param name="dic_TaskSeq_RowVersion">返回  成功处理</param>
        public void DataDeal(RequestMessage<List<ExchangeData>> request, out Dictionary<int, long> dic_TaskSeq_RowVersion)
        {
            try
            {
                // Assigned before any work so the out value exists even when no entry is
                // processed.
                dic_TaskSeq_RowVersion = new Dictionary<int, long>();

                // A non-numeric UserKey throws here and reaches the catch below before any write.
                int useORgID = Convert.ToInt32(request.UserKey);
                long taskRowVersion = request.RowVersion;
                List<ExchangeData> ExchangeDatas = request.Data;
                //DCSource使用组织 在云上找到对应有权限组织的 TaskList
                Dictionary<int, List<ExChangeDataDTS>> dic_taskid_DTSs = ExchangeDataDTS_OperV2.GetDic_TaskId_ExchangeDataDTSs(request.CloudDBId);

                // Limits the configuration to request.task_Id; entries of other tasks cannot
                // match.
                List<ExChangeDataDTS> dtss = ExchangeDataDTS_OperV2.Get_TaskSeq_ExchangeDataDTSs(dic_taskid_DTSs,request.CloudDBId, request.task_Id);
                if (ExchangeDatas != null)
                {
                    for (int i = 0; i < ExchangeDatas.Count; i++)
                    {
                        ExchangeData exchangeData = ExchangeDatas[i];
                        // Matching is by task sequence only; with duplicate sequences the first
                        // entry wins.
                        ExChangeDataDTS dts = dtss.Find(p => p.Ftask_Seq == exchangeData.task_seq);
                        if (dts==null)
                        {
                            LogHelper.PrintShow(string.Format("{0},{1},{2},{3},{4},{5}", request.CloudDBId, request.UserKey, exchangeData.task_Target_Type, exchangeData.task_seq, exchangeData.task_Action, "处理失败:服务器任务不存在"));
                            continue;
                        }
                        //根据任务是否禁用来判断
                        if (dts.Ftask_Action == ConstInfo.Operation_Upd_Cloud || dts.Ftask_Isforbid)
                        {
                            continue;
                        }
                        // On false DealTable has already logged its error; this loop only adds the
                        // summary lines and moves on.
                        if (DealTable(request.CloudDBId, useORgID, exchangeData.RowVersion, exchangeData, dts, ref dic_TaskSeq_RowVersion))
                        {
                            LogHelper.WriteInfoLog(dts.Ftask_Target_Type, string.Format("{0},{1},{2},{3},{4},{5}", request.CloudDBId, request.UserKey, "处理成功", dts.Ftask_Table, dts.Ftask_Seq, dts.Ftask_Action));
                            // Unlike the info log, the printed line also carries Ftask_Table_Name.
                            LogHelper.PrintShow(string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", request.CloudDBId, request.UserKey, dts.Ftask_Target_Type, dts.Ftask_Table, dts.Ftask_Table_Name, dts.Ftask_Seq, dts.Ftask_Action, "处理成功"));
                        }
                        else
                        {
                            LogHelper.WriteInfoLog(dts.Ftask_Target_Type, string.Format("{0},{1},{2},{3},{4},{5}", request.UserKey, "处理失败", dts.Ftask_Table, dts.Ftask_Seq, dts.Ftask_Action, JSONHelper.Serialize(exchangeData)));
                            LogHelper.PrintShow(string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", request.CloudDBId, request.UserKey, dts.Ftask_Target_Type, dts.Ftask_Table, dts.Ftask_Table_Name, dts.Ftask_Seq, dts.Ftask_Action, "处理失败"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by failures outside DealTable's own retry; later entries are not
                // processed.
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
                exchangeData.data.TableName = dts.Ftask_Table;

                // Ftask_Table_PK lists key columns separated by commas; each trimmed name is
                // looked up in the incoming columns.
                string[] pKStr = dts.Ftask_Table_PK.Split(',');
                DataColumn[] pkCols = new DataColumn[pKStr.Length];
                for (int i = 0; i < pKStr.Length; i++)
                {
                    pkCols[i] = exchangeData.data.Columns[pKStr[i].Trim()];
                }

                exchangeData.data.PrimaryKey = pkCols;

                string conStr = DBCmdPoolFactory.GetDBCmdPool(dbId).ConnectString;
                // Ftask_Action selects the write DB_Oper performs; 1000 and
                // ConflictOption.OverwriteChanges are passed through unchanged.
                DB_Oper.BatchInsertUpdateDelete(exchangeData.data, dts.Ftask_Action, conStr, 1000, ConflictOption.OverwriteChanges);
                if (exchangeData.data != null && exchangeData.data.Columns.Contains("RowVersion"))
                {
                    // An empty table makes Compute return DBNull, which becomes 0 and so records
                    // nothing.
                    long maxRowVersion = exchangeData.data.Compute("max(RowVersion)", "true") == DBNull.Value ? 0 : Convert.ToInt64(exchangeData.data.Compute("max(RowVersion)", "true"));
                    if (maxRowVersion > 0)
                    {
                        // Rows with RowVersion 5 and 9 store 9 for this sequence; a later entry
                        // with the same sequence overwrites it.
                        dic_TaskSeq_RowVersion[dts.Ftask_Seq] = maxRowVersion;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // From redo = 0, five failed attempts each sleep 100 ms and retry; the sixth
                // failure logs and gives up.
                if (redo >= 5)
                {
                    LogHelper.WriteErrorLog(dts.Ftask_Target_Type, string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", ("处理失败"), dbId, useORgID, dts.Ftask_ID, dts.Ftask_Table, dts.Ftask_Seq, dts.Ftask_Action, ex));

                    // Besides the text log, the failure is stored with the organization id as a
                    // string and the exception message.
                    ExchangeExceptionLog_Oper.AddEx(dbId, useORgID.ToString(), ex.Message, "数据交换处理");
                    return false;
                }
                System.Threading.Thread.Sleep(100);
                redo++;
                // Recursion repeats the naming and key setup, which leaves the same DataTable in
                // the same state.
                return DealTable(dbId, useORgID, taskRowVersion, exchangeData, dts, ref dic_TaskSeq_RowVersion);
            }
        }
    }
}
