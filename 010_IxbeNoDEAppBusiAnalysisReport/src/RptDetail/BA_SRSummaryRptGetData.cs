/*
 * Produces the SQL for production receipt entries: one INSERT ... SELECT for bills inside the
 * report period, and one for opening balances summed from earlier bills. Both statements rely on
 * comFilter, qzDateFilter and qcDateFilter having already been built by the base class. They are
 * only appended to the caller's list and are not executed here.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.App.BusiAnalysis.Report.RptDetail
{
    /// <summary>
    /// 生产入库使用
    /// </summary>
    public class BA_SRSummaryRptGetData : AbstractBADetailGetData
    {
        /// <summary>
        /// 生产入库
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // Period rows get FORDERBY 0 and direction I, with real quantities in the inbound
            // columns and zeros in the opening and outbound columns.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetInsertSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.SelListFieldSql());
            sb.AppendLine(" ,0 AS FORDERBY, ");
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            sb.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            sb.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" ISNULL(TS.FCURRID,0) AS FCURRID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            sb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");

            // For this bill type the form id is written as an empty literal.
            sb.AppendLine(string.Format(" '{0}' AS FFORMID, ", ""));
            sb.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("生产入库单", "016003000000329", (SubSystemType)13, new object[0])));
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sb.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");
            sb.AppendLine(" 0 AS FSECQCQTY, ");
            sb.AppendLine(" TSE.FBASEREALQTY AS FBASEINQTY, ");
            sb.AppendLine(" 0 AS FBASEINPRICE, ");
            sb.AppendLine(" TSE.FSECREALQTY AS FSECINQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sb.AppendLine(" 0 AS FSECOUTQTY ");
            // The header is aliased TS and the entry TSE, matching the base-class field names. The
            // optional joins come after these fixed joins and before comFilter's WHERE.
            sb.AppendLine(" FROM T_PRD_INSTOCKENTRY TSE ");
            sb.AppendLine(" INNER JOIN T_PRD_INSTOCK TS ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(this.comFilter);
            //使用日期过滤
            sb.AppendLine(string.Format(" AND ({0}) ", this.qzDateFilter));
            // An empty parameter list is passed because every value is already inlined into the
            // SQL text.
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));

            //期初数据 
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// 期初数据处理：生产入库
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Opening rows are the same entries dated before the period, summed per key. Their
            // FORDERBY of -200 sets them apart from the period rows, which use 0.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetInsertQcSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.SelListFieldSql());
            sb.AppendLine(" ,-200 AS FORDERBY, ");
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // Real quantities are summed into the opening-balance columns. The grouping comes from
            // GetGroupbyQcSql, whose expressions match the non-aggregated items above.
            sb.AppendLine(" SUM(TSE.FBASEREALQTY) AS FBASEQCQTY, ");
            sb.AppendLine(" SUM(TSE.FSECREALQTY) AS FSECQCQTY ");
            sb.AppendLine(" FROM T_PRD_INSTOCKENTRY TSE ");
            sb.AppendLine(" INNER JOIN T_PRD_INSTOCK TS ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(this.comFilter);
            //使用日期过滤
            sb.AppendLine(string.Format(" AND ({0}) ", this.qcDateFilter));
            // GROUP BY must follow the WHERE clause and the appended date condition.
            sb.AppendLine(this.GetGroupbyQcSql());

            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
        }
    }
}
