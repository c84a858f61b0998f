/*
 * Looks up which client-supplied rows already exist in a named server table. Each incoming
 * DataTable becomes one SQL query: its rows are turned into literal SELECTs joined by UNION inside
 * a CTE named A. That CTE is inner-joined to the target table on equality of every column.
 * GetEndDayPosData also requires the target row to have IsEndDay = 1, while GetDeletePosData needs
 * only the match. Matching rows from all tables are gathered into a PosData list placed on the
 * response.
 */
using IxbeNo.DE.Exchange.Area.DataUpLoad.DAL;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;
using IxbeNo.DE.Exchange.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Exchange.Area.DataUpLoad.BLL
{
    public class Pos_ShopdayTableCard_Oper
    {
        private static T_POS_SHOPDAYTABLECARD m_t_pos_shopdaytablecarddal = new T_POS_SHOPDAYTABLECARD();

        public static int UpdateShopDay(string dbId, int shopId, DateTime shopDay)
        {
            return m_t_pos_shopdaytablecarddal.UpdateShopDay(dbId, shopId, shopDay);
        }

        /// <summary>
        /// Returns Exchange_OK when at least one table produced rows; otherwise it returns the code
        /// left by the last query, or the caller's code if listData is empty.
        /// </summary>
        public static int GetEndDayPosData(string dbId, List<PosData> listData, ref ResponseMessage responseMessage)
        {
            // Reused for each table; the pool fills it through the ref argument.
            DataSet dsResult = null;
            List<PosData> listPosData = new List<PosData>();
            foreach (PosData data in listData)
            {
                String sql = DataTableToSql(data.tableName, data.data);
                // Splitting on any blocked word yields more than one piece. Any occurrence
                // anywhere in the generated text, values and column names included, rejects the
                // whole call before its query runs.
                if (sql.Split(bidStrs, StringSplitOptions.None).Length > 1)
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                    responseMessage.Message = "含有非法字符";
                    return responseMessage.ReturnCode;
                }
                try
                {
                    responseMessage.ReturnCode = DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(sql, ref dsResult);
                }
                catch (System.Exception)
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Error;
                }
                if (responseMessage.ReturnCode == ExchangeReturnCode.Exchange_Error)
                {
                    // Stops at the first failed query; Data is not set on this path, and tables
                    // already matched are dropped.
                    return responseMessage.ReturnCode;
                }
                if (responseMessage.ReturnCode != ExchangeReturnCode.Exchange_Empty)
                {
                    // Copies the result so each PosData holds its own table while dsResult is
                    // reused for the next query.
                    DataTable dtr = dsResult.Tables[0].AsEnumerable().CopyToDataTable();
                    listPosData.Add(new PosData { data = dtr, tableName = data.tableName });
                }
            }
            responseMessage.Data = listPosData;
            if (listPosData.Count > 0)
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_OK;
            }
            return responseMessage.ReturnCode;
        }

        public static int GetDeletePosData(string dbId, List<PosData> listData, ref ResponseMessage responseMessage)
        {
            DataSet dsResult = null;
            List<PosData> listPosData = new List<PosData>();
            foreach (PosData data in listData)
            {
                // Column names of the incoming table become both the selected columns of A and the
                // join keys.
                string[] keys = new string[data.data.Columns.Count];

                for (int i = 0; i < data.data.Columns.Count; i++)
                {
                    keys[i] = data.data.Columns[i].ColumnName;
                }

                // UNION collapses identical incoming rows before the join.
                var nTxt = string.Format(@"with A
as
(
	{0}
)", string.Join(" union ", data.data.Select().Select(row => tmpFunc(row, keys)).ToArray()));

            // Unlike DataTableToSql, this join has no IsEndDay condition and returns only A's
            // columns.
            string sql = string.Format(@"
{0}
select A.* from
{1} B inner join A on {2}
", nTxt, QuoteTableName(data.tableName), temFuncKeys(keys));

                if (sql.Split(bidStrs, StringSplitOptions.None).Length > 1)
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                    responseMessage.Message = "含有非法字符";
                    return responseMessage.ReturnCode;
                }
                try
                {
                    responseMessage.ReturnCode = DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(sql, ref dsResult);
                }
                catch (System.Exception)
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Error;
                }
                if (responseMessage.ReturnCode == ExchangeReturnCode.Exchange_Error)
                {
                    return responseMessage.ReturnCode;
                }
                if (responseMessage.ReturnCode != ExchangeReturnCode.Exchange_Empty)
                {
                    DataTable dtr = dsResult.Tables[0].AsEnumerable().CopyToDataTable();
                    listPosData.Add(new PosData { data = dtr, tableName = data.tableName });
                }
            }
            responseMessage.Data = listPosData;
            if (listPosData.Count > 0)
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_OK;
            }
            return responseMessage.ReturnCode;
        }

        /// <summary>
        /// Words that, if found in the generated SQL, reject the request with
        /// Exchange_Parameter_Error.
        /// </summary>
        private static string[] bidStrs = new string[] { "insert", "delete", "update", "master" };

        private static string DataTableToSql(string tableName, DataTable dt)
        {
            string[] keys = new string[dt.Columns.Count];

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                keys[i] = dt.Columns[i].ColumnName;
            }

            var nTxt = string.Format(@"with A
as
(
	{0}
)", string.Join(" union ", dt.Select().Select(row => tmpFunc(row, keys)).ToArray()));

            // B.IsEndDay is selected first so the caller sees the flag next to the matched values.
            string sql = string.Format(@"
{0}
select B.IsEndDay , A.* from
{1} B inner join A on B.IsEndDay = 1 and {2}
", nTxt, QuoteTableName(tableName), temFuncKeys(keys));
            return sql;
        }

        /// <summary>
        /// Renders one row as a literal SELECT. Each value is converted to text, trimmed, and has
        /// its single quotes doubled; each column name is bracketed with ] doubled. For value
        /// O'Brien in column Name the piece is 'O''Brien' [Name], and DBNull renders as an empty
        /// string.
        /// </summary>
        private static Func<DataRow, string[], string> tmpFunc = (dr, pKeys) =>
        {
            List<object> colssql = new List<object>();

            foreach (var key in pKeys)
            {
                colssql.Add(string.Format(" '{0}' [{1}] ", dr[key].ToString().Trim().Replace("'", "''"), key.Replace("]", "]]")));
            }

            return " select " + string.Join(",", colssql);
        };

        /// <summary>
        /// Builds the join condition requiring each column of A to equal the same-named column of
        /// B; for example, keys Id and Code give A.[Id] = B.[Id] and A.[Code] = B.[Code].
        /// </summary>
        private static Func<string[], string> temFuncKeys = (ks) =>
        {
            List<object> colssql = new List<object>();

            foreach (var key in ks)
            {
                colssql.Add(string.Format(" A.[{0}] = B.[{0}] ", key.Replace("]", "]]")));
            }

            return string.Join(" and ", colssql);
        };

        private static string QuoteTableName(string tableName)
        {
            // Brackets each dot-separated part, so dbo.T becomes [dbo].[T]; a null name becomes
            // [].
            return string.Join(".", (tableName ?? string.Empty).Split('.').Select(part => "[" + part.Replace("]", "]]") + "]"));
        }
    }
}
