/*
 * Builds opening-balance rows for the stock detail report from the inventory balance table
 * T_STK_INVBAL. It emits INSERT ... SELECT statements that fill tmpFullTbl with one summed row per
 * organization, owner, material, lot, stock, location and related dimension, tagged 'STKINV' with
 * order -200 and direction 'I'. InitialOrgDate has to run before GetFullSql: it turns each stock
 * organization's date into one of two WHERE fragments kept in fields. GetQcDataSql later adds one
 * statement for each fragment that is not empty. Further material, stock, lot and other conditions
 * come from filter fields held by the base class.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.App;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.Metadata.FieldElement;

using IxbeNo.Core.SCM;


using IxbeNo.SCM.App.Core;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 库存单据-数据
    /// </summary>
    public class StkInvGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 未结账日期过滤条件
        /// </summary>
        protected string closedbalDateFilter = string.Empty;
        /// <summary>
        /// 已结账日期过滤条件
        /// </summary>
        protected string initDateFilter = string.Empty;

        /// <summary>
        /// 按库存组织初始化期初日期
        /// </summary>
        /// <param name="dct"></param>
        /// <param name="closed"></param>
        public override void InitialOrgDate(Dictionary<long, DateTime> dct, Dictionary<long, bool> closed)
        {
            // Keeps both dictionaries for later use. Only the keys of closed are read here, so an
            // organization counts as closed whenever it appears in that dictionary, whatever its
            // bool value.
            dctOrgDate = dct;
            dctOrgClosed = closed;
            List<string> lstClosedStr = new List<string>();
            List<string> lstInitStr = new List<string>();
            DateTime orgDate;
            foreach (long lOrgID in dctOrgDate.Keys)
            {
                orgDate = dctOrgDate[lOrgID];
                //未结账方式-某天指启用月的上一个月，需要用DATEDIFF天数进行比较
                if (dctOrgClosed.ContainsKey(lOrgID))
                {
                    // Matches balance rows dated exactly one day before the organization's date,
                    // since DATEDIFF(D, FBALDATE, orgDate) must be 1. GetClosedQcDataSql later
                    // shifts those rows forward one day, so their FDATE becomes the organization's
                    // date.
                    lstClosedStr.Add(string.Format(" ( FSTOCKORGID={0} AND DATEDIFF(D,{1},{2})=1) ", lOrgID, "TSE.FBALDATE", GetKsqlDatetime(orgDate)));
                }
                else//已结账方式-启用月的前一个月
                {
                    // Organizations absent from the closed dictionary need a balance row dated
                    // exactly on the organization's date.
                    lstInitStr.Add(string.Format(" ( FSTOCKORGID={0} AND {1} = {2}) ", lOrgID, "TSE.FBALDATE", GetKsqlDatetime(orgDate)));
                }
            }
            // When no organization falls in a group, the field keeps its value, which starts
            // empty, and GetQcDataSql then skips the matching statement.
            if (lstClosedStr.Count > 0)
            {
                // The per-organization conditions are OR-ed and combined with FBALTYPE = 0. The
                // fragment starts with AND because it follows the WHERE condition on
                // organizations; two organizations give AND (FBALTYPE = 0 AND ((cond 1) OR (cond
                // 2))).
                closedbalDateFilter = string.Format(" AND (FBALTYPE = 0 AND ({0})) ", string.Join(" OR ", lstClosedStr));
            }

            if (lstInitStr.Count > 0)
            {
                // Same shape with FBALTYPE = 1, for the organizations outside the closed
                // dictionary.
                initDateFilter = string.Format(" AND (FBALTYPE = 1 AND ({0})) ", string.Join(" OR ", lstInitStr));
            }
        }
        /// <summary>
        /// 取数据SQL
        /// </summary>
        /// <param name="lstSql"></param>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            //期初数据
            GetQcDataSql(lstSql);
        }
        /// <summary>
        /// 取数据SQL-期初数据
        /// </summary>
        /// <param name="lstSql"></param>
        public virtual void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Each statement is added only when InitialOrgDate produced its filter, so with no
            // organizations nothing is added. The closed filter feeds GetClosedQcDataSql and the
            // other filter feeds GetUnClosedQcDataSql.
            if (!string.IsNullOrWhiteSpace(closedbalDateFilter))
            {
                GetClosedQcDataSql(lstSql);
            }
            if (!string.IsNullOrWhiteSpace(initDateFilter))
            {
                GetUnClosedQcDataSql(lstSql);
            }
        }
        /// <summary>
        /// 取数据SQL-未结账取期初数据
        /// </summary>
        /// <param name="lstSql"></param>
        public virtual void GetUnClosedQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            // The SELECT below supplies these columns by position, so a column added to this list
            // needs a matching expression at the same place.
            strSql.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0} ( ", tmpFullTbl));
            strSql.AppendLine(" FFORMID,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FDATE,FORDERBY,FSTOCKIO, ");
            strSql.AppendLine(" FMATERIALID,FAUXPROPID,FLOTNO,FMTONO, ");
            strSql.AppendLine(" FSTOCKID,FSTOCKLOCID,FSTOCKSTATUSID, ");
            strSql.AppendLine(" FKEEPERTYPEID, FKEEPERID, FPRODUCEDATE, FEXPIRYDATE, FBOMID,");

            strSql.AppendLine(" FBASEQCQTY,FSECQCQTY ");
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" SELECT ");
            // FDATE is the balance date itself, which initDateFilter has already pinned to the
            // organization's date.
            strSql.AppendLine(" 'STKINV',TSE.FSTOCKORGID AS FSTOCKORGID, TSE.FOWNERTYPEID AS FOWNERTYPEID, VO.FITEMID AS FOWNERID, TSE.FBALDATE AS FDATE ,");//核算维度赋值
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TM.FMATERIALID AS FMATERIALID, ");
            // ISNULL defaults store missing dimensions as 0 or a single space rather than NULL.
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TBLM.FNUMBER,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            strSql.AppendLine(" TBS.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,VK.FITEMID AS FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TB.FID, 0) AS FBOMID,");

            // Ending quantities of the matched balance rows are summed per dimension set and
            // become the opening quantities.
            strSql.AppendLine(" SUM(TSE.FBASEENDQTY) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(TSE.FSECENDQTY) AS FBASEQCQTY ");


            #region 表点模式
            strSql.AppendLine(" FROM T_STK_INVBAL TSE ");
            strSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "TSE", "T_BD_MATERIAL", "TM", "BD_MATERIAL", "FMATERIALID", "FSTOCKORGID"));
            strSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "TSE", "T_BD_STOCK", "TBS", "BD_STOCK", "FSTOCKID", "FSTOCKORGID"));
            //新增BOM维度过滤处理
            strSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "TSE", "T_ENG_BOM", "TB", "ENG_BOM", "FBOMID", "FSTOCKORGID", "LEFT"));
            //取货主       
            strSql.AppendLine(CommonService.GetMultiItemJoinSql(this.Context, "TSE", "V_ITEMCLASS_OWNER", "VO", "FOWNERTYPEID", "FOWNERID", "FSTOCKORGID", "LEFT", true));
            strSql.AppendLine(CommonService.GetMultiItemJoinSql(this.Context, "TSE", "V_ITEMCLASS_KEEPER", "VK", "FKEEPERTYPEID", "FKEEPERID", "FSTOCKORGID", "LEFT", true));
            // The lot number comes from the lot master, and a NULL lot is compared as 0. The LEFT
            // JOIN keeps rows with no lot match, which then get the blank FLOTNO. AppendFormat
            // adds no line break, so the next fragment relies on its own leading space.
            strSql.AppendFormat(" LEFT JOIN T_BD_LOTMASTER TBLM ON ISNULL(TSE.FLOT,0)=TBLM.FMASTERID AND TBLM.FUSEORGID IN ({0}) ", stkOrgFilter);
            #endregion
            // stkOrgFilter is placed inside IN (...), so it must hold something valid there.
            strSql.AppendLine(string.Format(" WHERE TSE.FSTOCKORGID IN ({0}) ", stkOrgFilter));
            // initDateFilter begins with AND, so it can follow the WHERE condition directly.
            strSql.AppendLine(initDateFilter);
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", stkFilter));
            }
            //批号过滤
            if (lotFilter.Length > 0)
            {
                // Lot conditions written against TSE.FLOT_TEXT are redirected to the lot master
                // number, because this query takes lot numbers from TBLM.
                strSql.AppendLine(string.Format(" AND ({0}) ", lotFilter.Replace("TSE.FLOT_TEXT", "TBLM.FNUMBER")));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }

            // Every non-aggregated expression of the SELECT list is repeated here with the same
            // ISNULL wrappers. A select column added or changed above must change here too, or the
            // statement fails.
            strSql.AppendLine(" GROUP BY TSE.FSTOCKORGID,TSE.FOWNERTYPEID,VO.FITEMID,TSE.FBALDATE,TM.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ");
            strSql.AppendLine(" ISNULL(TBLM.FNUMBER,' '),ISNULL(TSE.FMTONO,' '),TBS.FSTOCKID,ISNULL(TSE.FSTOCKLOCID,0),TSE.FSTOCKSTATUSID ");
            strSql.AppendLine(" ,TSE.FKEEPERTYPEID,VK.FITEMID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TB.FID, 0)");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

        }
        /// <summary>
        /// 取数据SQL-已结账取期初数据
        /// </summary>
        /// <param name="lstSql"></param>
        public virtual void GetClosedQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            // Same columns, joins and extra filters as GetUnClosedQcDataSql; only the date
            // expression and the date filter differ.
            strSql.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0} ( ", tmpFullTbl));
            strSql.AppendLine(" FFORMID,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FDATE,FORDERBY,FSTOCKIO, ");
            strSql.AppendLine(" FMATERIALID,FAUXPROPID,FLOTNO,FMTONO, ");
            strSql.AppendLine(" FSTOCKID,FSTOCKLOCID,FSTOCKSTATUSID, ");
            strSql.AppendLine(" FKEEPERTYPEID, FKEEPERID, FPRODUCEDATE, FEXPIRYDATE, FBOMID,");

            strSql.AppendLine(" FBASEQCQTY,FSECQCQTY ");
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" SELECT ");

            // Balance rows matched by closedbalDateFilter lie one day before the organization's
            // date. Adding one day sets FDATE to that date, the same FDATE the other statement
            // produces.
            strSql.AppendLine(" 'STKINV',TSE.FSTOCKORGID AS FSTOCKORGID, TSE.FOWNERTYPEID AS FOWNERTYPEID, VO.FITEMID AS FOWNERID, DATEADD(D,1,TSE.FBALDATE) AS FDATE ,");//核算维度赋值
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TM.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TBLM.FNUMBER,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            strSql.AppendLine(" TBS.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,VK.FITEMID AS FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TB.FID, 0) AS FBOMID,");
            strSql.AppendLine(" SUM(TSE.FBASEENDQTY) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(TSE.FSECENDQTY) AS FBASEQCQTY ");

            #region 表点模式
            strSql.AppendLine(" FROM T_STK_INVBAL TSE ");
            strSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "TSE", "T_BD_MATERIAL", "TM", "BD_MATERIAL", "FMATERIALID", "FSTOCKORGID"));
            strSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "TSE", "T_BD_STOCK", "TBS", "BD_STOCK", "FSTOCKID", "FSTOCKORGID"));
            //新增BOM维度过滤处理
            strSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "TSE", "T_ENG_BOM", "TB", "ENG_BOM", "FBOMID", "FSTOCKORGID", "LEFT"));
            //取货主       
            strSql.AppendLine(CommonService.GetMultiItemJoinSql(this.Context, "TSE", "V_ITEMCLASS_OWNER", "VO", "FOWNERTYPEID", "FOWNERID", "FSTOCKORGID", "LEFT", true));
            strSql.AppendLine(CommonService.GetMultiItemJoinSql(this.Context, "TSE", "V_ITEMCLASS_KEEPER", "VK", "FKEEPERTYPEID", "FKEEPERID", "FSTOCKORGID", "LEFT", true));
            strSql.AppendFormat(" LEFT JOIN T_BD_LOTMASTER TBLM ON ISNULL(TSE.FLOT,0)=TBLM.FMASTERID AND TBLM.FUSEORGID IN ({0}) ", stkOrgFilter);
            #endregion
            strSql.AppendLine(string.Format(" WHERE TSE.FSTOCKORGID IN ({0}) ", stkOrgFilter));
            // closedbalDateFilter restricts the rows to FBALTYPE = 0 and the day-before balance
            // dates.
            strSql.AppendLine(closedbalDateFilter);
            if (mtrlFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", stkFilter));
            }
            //批号过滤
            if (lotFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", lotFilter.Replace("TSE.FLOT_TEXT", "TBLM.FNUMBER")));
            }
            if (forbidFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            // Groups on the shifted date expression rather than on FBALDATE, matching the SELECT
            // list.
            strSql.AppendLine(" GROUP BY TSE.FSTOCKORGID,TSE.FOWNERTYPEID,VO.FITEMID,DATEADD(D,1,TSE.FBALDATE),TM.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ");
            strSql.AppendLine(" ISNULL(TBLM.FNUMBER,' '),ISNULL(TSE.FMTONO,' '),TBS.FSTOCKID,ISNULL(TSE.FSTOCKLOCID,0),TSE.FSTOCKSTATUSID ");
            strSql.AppendLine(" ,TSE.FKEEPERTYPEID,VK.FITEMID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TB.FID, 0)");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

        }
    }
}
