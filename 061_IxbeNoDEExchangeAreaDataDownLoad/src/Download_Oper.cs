/*
 * Collects download data for a request. Download walks the server task list and runs the SQL of
 * each enabled task that the request asked for, using that task's row version. It adds the rows of
 * each non-empty result to the response until the accumulated row count reaches the page size.
 * T_Download builds the parameterized command and runs it through the command pool for the cloud
 * database, turning any exception into Exchange_Error. DataSetToResponsebyDTS instead pairs the
 * tables of an already filled DataSet with tasks by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;
using IxbeNo.DE.Exchange.Model;

namespace IxbeNo.DE.Exchange.Area.DataDownLoad
{
    public class Download_Oper
    {
        /// <summary>
        /// T_Download holds no fields, so one static instance serves every call.
        /// </summary>
        private static T_Download m_T_Download = new T_Download();

        public static int Download(List<ExChangeDataDTS> dts, RequestMessage<List<DownloadDataRequest>> request,
            ref ResponseMessage<DownloadData> responseMessage)
        {
            DataSet dsResult = null;
            var rowsCount = 0;
            // Tasks are visited in list order, so earlier tasks fill the page first.
            for (var i = 0; i < dts.Count; i++)
            {
                var dataDts = dts[i];
                if (!string.IsNullOrEmpty(dataDts.Ftask_Sql) && !dataDts.Ftask_Isforbid)
                {
                    var sql = dataDts.Ftask_Sql;
                    //这里要配置行版本
                    if (request.Data.Exists(p => p.task_seq == dataDts.Ftask_Seq))
                    {
                        var rowVersion = request.Data.Find(p => p.task_seq == dataDts.Ftask_Seq).tableRowVersion;
                        responseMessage.ReturnCode = m_T_Download.DownloadDataSet(request.CloudDBId, sql, request.LocaleId,
                            request.UserKey, rowVersion, request.pageSize,
                            ref dsResult);
                        // An error aborts the whole download at once; tables already added for
                        // earlier tasks stay in responseMessage.Data.
                        if (responseMessage.ReturnCode == ExchangeReturnCode.Exchange_Error)
                        {
                            return responseMessage.ReturnCode;
                        }

                        if (responseMessage.ReturnCode != ExchangeReturnCode.Exchange_Empty)
                        {
                            // Copying the rows gives the entry its own table, separate from
                            // dsResult, which the next task's query fills through the same
                            // variable.
                            var table = dsResult.Tables[0].AsEnumerable().CopyToDataTable();
                            responseMessage.Data.Add(new DownloadData()
                            {
                                task_Table = dataDts.Ftask_Table,
                                task_Action = dataDts.Ftask_Action,
                                task_Discription = dataDts.Ftask_Discription,
                                data = table,
                                task_Target_Type = dataDts.Ftask_Target_Type,
                                task_seq = dataDts.Ftask_Seq
                            });
                            rowsCount += table.Rows.Count;
                            // The page size is checked only after a whole table is added, so the
                            // total can exceed it: with pageSize 500, tables of 300 and 400 rows
                            // are both kept (700 rows) and later tasks are skipped.
                            if (rowsCount >= request.pageSize) break;
                        }
                    }
                }
            }

            // With no rows, the result is whatever code the last executed query set, or the
            // response's initial code if no task ran.
            if (rowsCount > 0)
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_OK;
            }
            return responseMessage.ReturnCode;
        }

        /// <summary>
        ///     结果集
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="responseMessage"></param>
        /// <param name="dts"></param>
        public static void DataSetToResponsebyDTS(DataSet ds, ref ResponseMessage<DownloadData> responseMessage,
            List<ExChangeDataDTS> dts)
        {
            if (ds.Tables.Count <= 0)
            {
                return;
            }
            // Tables are matched to tasks by position, and only tasks with SQL consume one,
            // regardless of Ftask_Isforbid. With tasks A (SQL), B (no SQL), C (SQL) and two
            // tables, A gets table 0 and C gets table 1. Mapping stops when the tables run out.
            var index = 0;
            foreach (var dataDts in dts)
            {
                if (!string.IsNullOrEmpty(dataDts.Ftask_Sql))
                {
                    if (index >= ds.Tables.Count)
                    {
                        return;
                    }
                    responseMessage.Data.Add(new DownloadData()
                    {
                        task_Table = dataDts.Ftask_Table,
                        task_Action = dataDts.Ftask_Action,
                        task_Discription = dataDts.Ftask_Discription,
                        data = ds.Tables[index],
                        task_Target_Type = dataDts.Ftask_Target_Type,
                        task_seq = dataDts.Ftask_Seq
                    });
                    index += 1;
                }
            }
        }
    }

    public class T_Download
    {
        public int DownloadDataSet(string dbId, string sql, int localeId, string useOrgID, long rowVersion, int pageSize, ref DataSet dsResult)
        {

            // The task's SQL receives four parameters and decides itself which to use; @UseOrgID
            // carries the value passed as useOrgID, which Download fills with the request's
            // UserKey.
            var command = new SqlCommand();
            command.CommandText = sql;
            command.Parameters.Add("@localeId", SqlDbType.Int).Value = localeId;
            command.Parameters.Add("@UseOrgID", SqlDbType.VarChar).Value = useOrgID;
            command.Parameters.Add("@RowVersion", SqlDbType.BigInt).Value = rowVersion;
            command.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
            try
            {
                // Runs without a transaction against the command pool for dbId and fills dsResult;
                // any exception, including one from getting the pool, becomes Exchange_Error.
                return DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(command, ref dsResult);
            }
            catch (Exception)
            {
                return ExchangeReturnCode.Exchange_Error;
            }
        }
    }
}
