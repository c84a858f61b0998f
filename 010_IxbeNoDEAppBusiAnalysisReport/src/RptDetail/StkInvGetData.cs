/*
 * Builds one SQL statement that fills the full temporary table with stock balances summed per
 * organization, owner, material, auxiliary property, lot, warehouse, location and stock status.
 * InitialOrgDate turns the organization-to-date map into a date condition kept in balDateFilter.
 * GetFullSql later adds that condition to the WHERE clause, together with the inherited
 * organization, material, warehouse, lot and forbid filters, so InitialOrgDate must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.BusiAnalysis.Report.RptDetail
{
    /// <summary>
    /// 库存必要分录取数
    /// 库存必要分录：通过【库存余额表】汇总得到
    /// 库存必要分录分组：组织DL,所有者类型C,所有者DL,物料DL,辅助属性DL,批号DL,仓库DL，仓位DL,库存状态F
    /// </summary>
    public class StkInvGetData : AbstractBADetailGetData
    {
        /// <summary>
        /// Stays empty until InitialOrgDate runs, and in that case GetFullSql applies no balance
        /// date condition.
        /// </summary>
        private string balDateFilter = string.Empty;
        /// <summary>
        /// 初始化（外部调用）
        /// </summary>
        /// <param name="dct">(库存组织：日期)</param>
        public override void InitialOrgDate(Dictionary<long, DateTime> dct)
        {
            dctOrgDate = dct;
            StringBuilder sbWhere = new StringBuilder();
            sbWhere.AppendLine(" AND ( ");
            List<string> filters = new List<string>();
            // Each date is paired with its own organization, so with {1: Jan 31, 2: Feb 28} an
            // organization-1 row dated Feb 28 does not pass the date filter.
            foreach (KeyValuePair<long, DateTime> orgDate in dctOrgDate)//循环日期
            {
                // DATEDIFF by day equal to zero matches any balance row on the same calendar day
                // as the organization's date, whatever its time part.
                filters.Add(string.Format(" (TSE.FSTOCKORGID={0} AND DATEDIFF(D,{1},{2})=0) ", orgDate.Key, "TSE.FBALDATE",
                            GetKsqlDatetime(orgDate.Value, false)));
            }
            sbWhere.AppendLine(string.Join(" OR ", filters));
            sbWhere.AppendLine(" ) ");
            balDateFilter = sbWhere.ToString();
        }
        /// <summary>
        /// 获取全科目属性SQL条件
        /// </summary>
        public override void GetFullSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            StringBuilder sbSql = new StringBuilder();
            // INSERT ... SELECT fills columns by position, so the SELECT list below must keep the
            // order of this column list.
            sbSql.AppendLine(string.Format(" INSERT INTO {0} ( ", tmpFullTbl));
            sbSql.AppendLine(" FSTOCKORGID,FOWNERTYPEID,FOWNERID,FORDERBY,FSTOCKIO, ");
            sbSql.AppendLine(" FMATERIALID,FAUXPROPID,FLOTNO, ");
            sbSql.AppendLine(" FSTOCKID,FSTOCKLOCID,FSTOCKSTATUSID, ");
            sbSql.AppendLine(" FBASEQCQTY,FSECQCQTY ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" TSE.FSTOCKORGID AS FSTOCKORGID, TSE.FOWNERTYPEID AS FOWNERTYPEID, TSE.FOWNERID AS FOWNERID, ");
            sbSql.AppendLine(" -200 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            // Null auxiliary property, lot and location become 0 or a blank so that rows lacking
            // them fall into one group, and the GROUP BY repeats the same ISNULL expressions.
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(" ISNULL(TBLM.FNUMBER,' ') AS FLOTNO, ");
            sbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            //基本单位数量
            sbSql.AppendLine(" SUM(TSE.FBASEENDQTY) AS FBASEQCQTY, ");
            //辅助单位数量
            sbSql.AppendLine(" SUM(TSE.FSECENDQTY) AS FBASEQCQTY ");
            sbSql.AppendLine(" FROM T_STK_INVBAL TSE ");//库存余额表
            // Because this is an inner join, balance rows whose material has no record for one of
            // the listed organizations are left out.
            sbSql.AppendLine(string.Format(" INNER JOIN T_BD_MATERIAL TM ON TSE.FMATERIALID=TM.FMASTERID AND TM.FUSEORGID IN ({0}) ", stkOrgFilter));//物料
            LinkStockTable(sbSql);//关联仓库
            // The left join keeps rows that have no lot, and their lot number becomes a blank.
            sbSql.AppendFormat(" LEFT JOIN T_BD_LOTMASTER TBLM ON ISNULL(TSE.FLOT,0)=TBLM.FMASTERID AND TBLM.FUSEORGID IN ({0}) ", stkOrgFilter);//批号
            //条件
            sbSql.AppendLine(string.Format(" WHERE TSE.FSTOCKORGID IN ({0}) ", stkOrgFilter));//库存组织
            sbSql.AppendLine(balDateFilter);//余额日期-dateDiff
            if (mtrlFilter.Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND ({0}) ", mtrlFilter));
            }
            if (stkFilter.Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND ({0}) ", stkFilter));
            }
            if (lotFilter.Length > 0)
            {
                // The lot condition names the balance table's lot text column, but here the lot
                // number comes from the lot master, so the column name is swapped.
                sbSql.AppendLine(string.Format(" AND ({0}) ", lotFilter.Replace("TSE.FLOT_TEXT", "TBLM.FNUMBER")));
            }
            if (forbidFilter.Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND ({0}) ", forbidFilter));
            }
            //汇总
            sbSql.AppendLine(" GROUP BY TSE.FSTOCKORGID,TSE.FOWNERTYPEID,TSE.FOWNERID,TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ");
            sbSql.AppendLine(" ISNULL(TBLM.FNUMBER,' '),TSE.FSTOCKID,ISNULL(TSE.FSTOCKLOCID,0),TSE.FSTOCKSTATUSID ");
            // All values are formatted into the text, so the parameter list is empty.
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(sbSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }
    }
}
