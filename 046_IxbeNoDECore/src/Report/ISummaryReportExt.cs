/*
 * Builds the SQL Server statements that turn a flat report temp table into a grouped listing with
 * subtotal, total and grand-total rows. GetRebuildTableString is the entry point: it splits a list
 * of one to three grouping fields, then emits statements that pad detail-row text, add integer
 * rank columns, fill them with DENSE_RANK values, insert summary rows, and renumber FIDENTITYID so
 * each summary row sorts right after the rows it sums. Summary rows are built only from rows whose
 * FGOrder is 0, and each inserted level writes its level number there. The inserted column list
 * and aggregate expressions come from the report's SummaryRules.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Kingdee.BOS.App;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;

namespace IxbeNo.DE.Core.Report
{
    /// <summary>
    /// 需要进行订单级别小计的统计报表Ext
    /// </summary>
    public static class ISummaryReportExt
    {
        /// <summary>
        /// {0} is the rank-column prefix, {1} the table and {2} to {4} the ORDER BY lists. The
        /// update runs through a CTE, which SQL Server applies to the underlying table. Equal keys
        /// share a rank with no gaps, e.g. values a, a, b rank 1, 1, 2.
        /// </summary>
        private const string SummaryLvl1 = @"WITH tmp AS(SELECT {0}0Order,DENSE_RANK() OVER(ORDER BY {2}) t{0}0Order FROM {1}) UPDATE tmp SET {0}0Order=t{0}0Order";
        private const string SummaryLvl2 = @"WITH tmp AS(SELECT {0}0Order,{0}1Order,DENSE_RANK() OVER(ORDER BY {2}) t{0}0Order,DENSE_RANK() OVER(ORDER BY {3}) t{0}1Order FROM {1}) UPDATE tmp SET {0}0Order=t{0}0Order,{0}1Order=t{0}1Order";
        private const string SummaryLvl3 = @"WITH tmp AS(SELECT {0}0Order,{0}1Order,{0}2Order,DENSE_RANK() OVER(ORDER BY {2}) t{0}0Order,DENSE_RANK() OVER(ORDER BY {3}) t{0}1Order,DENSE_RANK() OVER(ORDER BY {4}) t{0}2Order FROM {1}) UPDATE tmp SET {0}0Order=t{0}0Order,{0}1Order=t{0}1Order,{0}2Order=t{0}2Order";
       
        /// <summary>
        /// Rank-column lists indexed by level count minus one; with prefix "F", entry 1 gives
        /// "F0Order,F1Order". There are three entries, so at most three grouping fields are
        /// supported.
        /// </summary>
        static string[] SummaryOrderString = new string[]
        {
            "{0}0Order",
            "{0}0Order,{0}1Order",
            "{0}0Order,{0}1Order,{0}2Order"
        };
        static char[] Splitter = new char[] { ',' };


       



        /// <summary>
        /// 获取小计Sql
        /// </summary>
        /// <param name="rpt"></param>
        /// <param name="tableName"></param>
        /// <param name="targLvl"></param>
        /// <param name="targFields"></param>
        /// <param name="targFormatStrings"></param>
        /// <param name="grpString"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        public static string GetSummaryString(this ISummaryReport rpt, string tableName,
                                        int targLvl, string targFields,
                                        string targFormatStrings = @"ISNULL(FUserName,'其它')+'(小计)'",
                                        string grpString = "",int idx=0)
        {

            // One INSERT ... SELECT that reads only detail rows (FGOrder = 0), so rows added by
            // earlier levels never feed later ones. Each new row gets a fresh newid() and targLvl
            // as its FGOrder. targFormatStrings needs one expression per column in targFields, and
            // SummaryRules[idx].Value must match the columns in SummaryRules[0].Key.
            StringBuilder sql = new StringBuilder();
            sql.Append("/*dialect*/ ");
            //插入合计
            sql.AppendFormat("Insert into {0}({1},{2},{3},{4})", tableName, SimpleRptBase.ROWID, rpt.FGOrder, targFields, rpt.SummaryRules[0].Key);
            //按单据级别生成
            sql.AppendFormat(" SELECT newid(),{0},{1},{2}", targLvl, targFormatStrings, rpt.SummaryRules[idx].Value);
            sql.AppendFormat(" FROM {0}", tableName);
            sql.AppendFormat(" Where {0}=0", rpt.FGOrder);
            // With an empty grpString the SELECT has no GROUP BY and aggregates into a single row
            // over all detail rows; the grand total is built this way.
            if (!String.IsNullOrWhiteSpace(grpString))
            {
                sql.AppendFormat(" Group by {0}", grpString);
            }
            sql.Append(";");

            return sql.ToString();
        }

        /// <summary>
        /// 重构空白字符
        /// </summary>
        /// <param name="rpt"></param>
        /// <param name="tableName"></param>
        /// <param name="fieldName"></param>
        /// <param name="paddingSize"></param>
        /// <returns></returns>
        public static string GetRebuildNullFieldString(this ISummaryReport rpt, string tableName, string fieldName, int paddingSize = 1)
        {
            // Changes one text column on detail rows only. With paddingSize 1 the padding is one
            // space, so NULL becomes " ." and "abc" becomes "  abc".
            return String.Format(
                    @"/*dialect*/ Update {0} set {1}=(CASE WHEN {1} IS NULL THEN '{3}.' ELSE '{3} '+{1} END) where {2}=0",
                    tableName, fieldName, rpt.FGOrder,String.Empty.PadLeft(paddingSize));
        }


        /// <summary>
        /// One UPDATE per field, in the order given, all with the same padding.
        /// </summary>
        public static List<string> GetRebuildNullFieldString(this ISummaryReport rpt, string tableName, string[] fields, int paddingSize = 1)
        {
            List<string> sqls = new List<string>();

            foreach (var field in fields)
            {
                sqls.Add(GetRebuildNullFieldString(rpt,tableName, field, paddingSize));
            }

            return sqls;
        }

        /// <summary>
        /// 重构排序
        /// </summary>
        /// <param name="rpt"></param>
        /// <param name="tableName"></param>
        /// <param name="orderString"></param>
        /// <returns></returns>
        public static string GetRebuildOrderString(this ISummaryReport rpt, string tableName, string orderString)
        {
            // Sets FIDENTITYID of every row from orderString, so orderString must give one value
            // per row, such as the row_number() over(...) expression passed in the final step of
            // GetRebuildTableString.
            StringBuilder sql = new StringBuilder();
             sql.Append("/*dialect*/ ");
             sql.AppendFormat(@"WITH TOrder AS(SELECT FIDENTITYID,{0} rFIDENTITYID FROM {1})", orderString, tableName);
            sql.Append(@"UPDATE TOrder SET FIDENTITYID = rFIDENTITYID;");

            return sql.ToString();
        }

        /// <summary>
        /// 获取订单汇总排序字符
        /// </summary>
        /// <param name="rpt"></param>
        /// <param name="tableName"></param>
        /// <param name="orderString"></param>
        /// <returns></returns>
        public static List<string> GetRebuildTableString(this ISummaryReport rpt, string tableName, string orderString, char splitter = ',', string prefix = "F",int idx=0)
        {
            // Blank input returns null, not an empty list, so callers must check before using the
            // result.
            if (!String.IsNullOrWhiteSpace(orderString))
            {

                // The statements must run in list order: the rank columns must exist before they
                // are filled, and must be filled before summary rows are inserted, since those
                // rows copy or take max of the detail ranks.
                List<string> ret = new List<string>();
                string[] orders = orderString.Split(new char[] { splitter });
                //插入空格
                ret.AddRange(GetRebuildNullFieldString(rpt,tableName, orders));
                //排序、添加小计排序字段
                ret.Add(RebuildOrderFieldString(tableName, prefix, orders));
                //重构排序
                ret.Add(GetRebuildOrderString(tableName, prefix, orders));
                //构建汇总行
                ret.AddRange(BuildSummaryString(rpt, tableName, prefix, orders, idx));
                //最终排序
                ret.Add(GetRebuildOrderString(rpt, tableName, string.Format("row_number() over(order by {0},{1})", String.Format(SummaryOrderString[orders.Length-1], prefix), rpt.FGOrder)));
                // With two fields, detail rows (a,x) and (a,y) get F0Order 1 and F1Order 1 and 2
                // with FGOrder 0; their subtotals get (1,1,1) and (1,2,1), the total for a gets
                // (1,2,2) and the grand total gets the max ranks with FGOrder 3. Sorting by
                // F0Order, F1Order, FGOrder gives x, x subtotal, y, y subtotal, a total, then
                // grand total.
                return ret;
            }
            return null;
        }

        /// <summary>
        /// With prefix "F" and two fields this yields "Alter Table T Add F0Order int,F1Order int;";
        /// the trailing comma is trimmed before the semicolon.
        /// </summary>
        static string RebuildOrderFieldString(string tableName, string prefix, string[] orders)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("/*dialect*/ ");
            sql.AppendFormat("Alter Table {0} Add ", tableName);
            for (int i = 0; i < orders.Length; i++)
            {
                sql.AppendFormat("{0}{1}Order int,", prefix, i);
            }
            return sql.ToString().Trim(Splitter)+";";
        }

        /// <summary>
        /// One INSERT per level, deepest first, then the grand total: one field gives two
        /// statements, two give three, three give four, and any other count gives an empty list.
        /// Each label is the group's value with a subtotal or total suffix, written into the field
        /// it summarizes.
        /// </summary>
        static List<string> BuildSummaryString(ISummaryReport rpt, string tableName, string prefix, string[] orders,int idx)
        {
            List<string> ret = new List<string>();
            var len = orders.Length;
            switch (len)
            {
                // Level 1 groups by all three ranks, level 2 by the first two and level 3 by the
                // first. Taking max of the deeper ranks gives each summary row the rank of the
                // last detail group it covers, so it sorts after that group.
                case 3:
                    ret.Add(GetSummaryString(rpt, tableName, 1,
                        String.Format("{0},{1}", orders[2], String.Format(SummaryOrderString[2], prefix)),
                        String.Format(@"{0}+'(小计):',{1}", orders[2], String.Format("{0}0Order,{0}1Order,{0}2Order", prefix)),
                        String.Format(@"{0},{1}", orders[2], String.Format(SummaryOrderString[2], prefix)),idx));
                    ret.Add(GetSummaryString(rpt, tableName, 2,
                        String.Format("{0},{1}", orders[1], String.Format(SummaryOrderString[2], prefix)),
                        String.Format("{0}+'(小计):',{1}", orders[1], String.Format("{0}0Order,{0}1Order,max({0}2Order)", prefix)),
                        String.Format("{0},{1}", orders[1], String.Format(SummaryOrderString[1], prefix)),idx));
                    ret.Add(GetSummaryString(rpt, tableName, 3,
                        String.Format("{0},{1}", orders[0], String.Format(SummaryOrderString[2], prefix)),
                        String.Format("{0}+'(合计):',{1}", orders[0], String.Format("{0}0Order,max({0}1Order),max({0}2Order)", prefix)),
                        String.Format("{0},{1}", orders[0], String.Format(SummaryOrderString[0], prefix)),idx));
                    // No GROUP BY and max of every rank, so this row sorts after all others; its
                    // label goes into the first field's column.
                    ret.Add(GetSummaryString(rpt, tableName, 4,
                        String.Format("{0},{1}", orders[0], String.Format(SummaryOrderString[2], prefix)),
                        String.Format("'总计:',{1}", orders[0], String.Format("max({0}0Order),max({0}1Order),max({0}2Order)", prefix)),
                        "", idx));
                    break;
                case 2:
                    ret.Add(GetSummaryString(rpt, tableName, 1,
                        String.Format("{0},{1}", orders[1], String.Format(SummaryOrderString[1], prefix)),
                        String.Format(@"{0}+'(小计):',{1}", orders[1], String.Format("{0}0Order,{0}1Order", prefix)),
                        String.Format(@"{0},{1}", orders[1], String.Format(SummaryOrderString[1], prefix)),idx));
                    ret.Add(GetSummaryString(rpt, tableName, 2,
                        String.Format("{0},{1}", orders[0], String.Format(SummaryOrderString[1], prefix)),
                        String.Format("{0}+'(合计):',{1}", orders[0], String.Format("{0}0Order,max({0}1Order)", prefix)),
                        String.Format("{0},{1}", orders[0], String.Format(SummaryOrderString[0], prefix)),idx));
                    ret.Add(GetSummaryString(rpt, tableName, 3,
                        String.Format("{0},{1}", orders[0], String.Format(SummaryOrderString[1], prefix)),
                        String.Format("'总计:',{1}", orders[0], String.Format("max({0}0Order),max({0}1Order)", prefix)),
                        "",idx));
                    break;
                case 1:
                    ret.Add(GetSummaryString(rpt, tableName, 1,
                        String.Format("{0},{1}", orders[0], String.Format(SummaryOrderString[0], prefix)),
                        String.Format(@"{0}+'(合计):',{1}", orders[0], String.Format("{0}0Order", prefix)),
                        String.Format(@"{0},{1}", orders[0], String.Format(SummaryOrderString[0], prefix)),idx));
                    ret.Add(GetSummaryString(rpt, tableName, 2,
                        String.Format("{0},{1}", orders[0], String.Format(SummaryOrderString[0], prefix)),
                        String.Format("'总计:',{1}", orders[0], String.Format("max({0}0Order)", prefix)),
                        "",idx));
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Rank column i is the DENSE_RANK of the first i+1 fields together, so deeper ranks are
        /// unique across the table, not only within a parent group: (a,x), (a,y), (b,x) get F1Order
        /// 1, 2, 3. Other field counts return only the dialect prefix.
        /// </summary>
        static string GetRebuildOrderString(string tableName, string prefix, string[] orders)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("/*dialect*/ ");

            var len = orders.Length;
            switch (len)
            {
                case 1:
                    sql.AppendFormat(SummaryLvl1, prefix, tableName, orders[0]);
                    break;
                case 2:
                    sql.AppendFormat(SummaryLvl2, prefix, tableName, orders[0], String.Format("{0},{1}", orders[0], orders[1]));
                    break;
                case 3:
                    sql.AppendFormat(SummaryLvl3, prefix, tableName, orders[0], String.Format("{0},{1}", orders[0], orders[1]), String.Format("{0},{1},{2}", orders[0], orders[1], orders[2]));
                    break;
                default:
                    break;
            }

            return sql.ToString();
        }

    }


}
