/*
 * Builds a purchase report for one third-party platform, listing orders with their summed inbound
 * stock and returns. BuilderReportSqlAndTempTable reads the filter into fields and runs one SQL
 * batch. That batch fills a scratch table, copies it with row numbers into the framework's table,
 * then drops the scratch table. GetReportTitles reuses the stored filter fields, so it needs the
 * build to have run first. Initialize obtains the scratch table name once, and CloseReportInstance
 * releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.App;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.SCM.App.Report
{
    [Description("平台采购工作台报表服务器插件")]
    public class PurchasePlatformRpt : SysReportBaseService
    {
        /// <summary>
        /// Name of a scratch table obtained once in Initialize. Each build fills it and then drops
        /// it in the same batch, so the same name can be filled again on the next refresh.
        /// </summary>
        string tmpRptTbl = string.Empty;

        /// <summary>
        /// Filter values captured by BuilderReportSqlAndTempTable and read again by
        /// GetReportTitles, so they only hold values after a build. orgIdList holds organization
        /// ids as strings for the string-list SQL parameter.
        /// </summary>
        List<string> orgIdList;
        string thirdPurchasePlatform;
        string beginDate;
        string endDate;

        public override void Initialize()
        {
            // The report properties are set before base.Initialize runs. The scratch table name is
            // created here once per report instance, not once per query.
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.IsUIDesignerColumns = true;
            base.Initialize();
            IDBService dbSertive = ServiceHelper.GetService<IDBService>();
            // 创建自定义临时表
            this.tmpRptTbl = dbSertive.CreateTemporaryTableName(this.Context);

        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {

            ReportTitles reportTitles = new ReportTitles();             
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Resolves the selected organization ids to names in the user's locale. The WHERE on
            // FLOCALEID leaves out organizations with no name row in that locale.
            String bizOrgSql = String.Format(@"select b.fname from T_ORG_Organizations a
                                        left join T_ORG_Organizations_l b on a.forgid=b.forgid
                                        inner join TABLE(fn_StrSplit(@orgIdList,',',1)) org on a.forgid = org.FId
                                        where b.FLOCALEID = {0} ", this.Context.UserLocale.LCID);
            // The id list is joined through fn_StrSplit as rows with an FId column. An empty list
            // yields no names and an empty title.
            SqlParam orgParam = new SqlParam("@orgIdList", KDDbType.udttStringList, this.orgIdList.ToArray());
            DynamicObjectCollection orgs = DBUtils.ExecuteDynamicObject(this.Context, bizOrgSql, null, null, CommandType.Text, new SqlParam[] { orgParam });
            List<string> orgNameList = new List<string>();
            foreach (DynamicObject o in orgs)
            {
                orgNameList.Add(o["fname"].ToString());
            }              
            // Names are joined with ';', so organizations named A and B give the title A;B.
            reportTitles.AddTitle("FOrgIDList", String.Join(";", orgNameList)); 
            // The platform title is the enum caption rather than the raw value. The dates are the
            // short-date strings formatted during the build.
            reportTitles.AddTitle("FThirdPlatformList", thirdPurchasePlatform);
            reportTitles.AddTitle("FBeginDate", beginDate);
            reportTitles.AddTitle("FEndDate", endDate);
            return reportTitles;
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // FOrgid is a multi-select field; each selected entry's FOrgid_id is stored as a
            // string.
            DynamicObjectCollection bizOrgs = customFilter["FOrgid"] as DynamicObjectCollection;
            orgIdList = new List<string>();
            foreach (DynamicObject n in bizOrgs)
            {
                orgIdList.Add(n["FOrgid_id"].ToString());
            }
            // The raw platform value is passed as @thirdPlatform for matching the shop
            // configuration. Its caption becomes @thirdPlatformName, the text shown in the
            // FThirdPlatform column.
            thirdPurchasePlatform = this.GetEnumName(this.Context, customFilter["FThirdPlatform"].ToString());
            // Dates are formatted with the current culture's short date pattern and placed as text
            // in the BETWEEN condition of the query.
            beginDate = Convert.ToDateTime(customFilter["FBeginDate"]).ToShortDateString();
            endDate = Convert.ToDateTime(customFilter["FEndDate"]).ToShortDateString();     

            List<SqlObject> lstSql = new List<SqlObject>();

            //报表数据
            StringBuilder strSql = new StringBuilder();
            List<SqlParam> paramters = new List<SqlParam>();
            strSql.AppendLine(GetRptDataSql(tableName, filter));
            paramters = new List<SqlParam>()
            {
                new SqlParam("@orgIdList",KDDbType.udttStringList,this.orgIdList.ToArray()),
                new SqlParam("@thirdPlatformName",KDDbType.String,this.thirdPurchasePlatform),
                new SqlParam("@thirdPlatform",KDDbType.String,customFilter["FThirdPlatform"].ToString())
            };
            lstSql.Add(new SqlObject(strSql.ToString(), paramters));
            // All statements from GetRptDataSql run as one batch in this order: fill the scratch
            // table, copy it with row numbers into tableName, then drop the scratch table.
            DBUtils.ExecuteBatch(this.Context, lstSql);
            
        }

        /// <summary>
        /// 获取报表数据SQL
        /// </summary>     
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            // An order can appear on several rows. Inbound and return bills are grouped per bill
            // number and source bill number, so each matching pair gives its own row.
            StringBuilder sbSql = new StringBuilder();
                                 
            sbSql.AppendLine("select @thirdPlatformName FThirdPlatform,a.FTHIRDMALLBILLNO FPlatformOrderNo,a.FTHIRDMALLBILLSTATUS FPlatformOrderStatus,");
            sbSql.AppendLine("a.FTHIRDMALLDATE FPurchaseOrderUploadTime,a.FTHIRDMALLREMARKS FUploadRemark,a.FBILLNO FPurchaseOrderNo,a.FDATE,a.FDOCUMENTSTATUS FPurchaseOrderStatus,");
            sbSql.AppendLine("b.FBILLNO FPurchaseInStockNo,b.FDOCUMENTSTATUS FPurchaseInStockStatus,c.FBILLNO FPurchaseReturnNo,c.FDOCUMENTSTATUS FPurchaseReturnStatus,");
            sbSql.AppendLine("a.FPurchaseOrgId,f.FName FPurchaseOrgName,b.FReceivableQty,b.FRealQty,c.FReturnQty,c.FPlatformReturnQty ");
            sbSql.AppendLine(String.Format("INTO {0}", this.tmpRptTbl));
            sbSql.AppendLine("from t_PUR_POOrder a " );
            // Inbound entries are summed per inbound bill into receivable (FMustQty) and received
            // (FRealQty) totals. They are matched to the order through the entry's source bill
            // number.
            sbSql.AppendLine("left join (select a.FBILLNO,b.FSRCBILLNO,a.FDOCUMENTSTATUS,sum(b.FMustQty) FReceivableQty,SUM(b.FRealQty) FRealQty from T_STK_INSTOCK a " );
            sbSql.AppendLine("inner join T_STK_INSTOCKENTRY b on a.FID=b.FID group by a.FBILLNO,b.FSRCBILLNO,a.FDOCUMENTSTATUS) b on a.FBILLNO=b.FSRCBILLNO ");
            // Return entries are summed per return bill and linked to the inbound bill, not to the
            // order. With no inbound bill, the return columns stay NULL.
            sbSql.AppendLine("left join (select a.FBILLNO,b.FSRCBILLNO,a.FDOCUMENTSTATUS,SUM(FRMREALQTY) FReturnQty,SUM(b.FThirdPlatformRefundQty) FPlatformReturnQty from t_PUR_MRB a " );
            sbSql.AppendLine("inner join t_PUR_MRBENTRY b on a.FID=b.FID group by a.FBILLNO,b.FSRCBILLNO,a.FDOCUMENTSTATUS) c on b.FBILLNO=c.FSRCBILLNO ");
            // This inner join keeps only orders whose purchase organization and supplier appear in
            // a shop configuration for the chosen platform, with document status C and forbid
            // status A. Each matching configuration row repeats the order.
            sbSql.AppendLine("inner join (SELECT d.FSUPPLIERID,c.ORGNUM FOrgID  FROM POS_YZInfoDEF a INNER JOIN t_TALNOVEL_YZShopInfo b ON a.FID=b.FID INNER JOIN t_TALNOVEL_YZWDInfo c ");
            sbSql.AppendLine("ON b.FEntryID=c.FEntryID INNER JOIN t_TALNOVEL_YZWDInfoItem d ON c.FDetailID=d.FDetailID WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' ");
            sbSql.AppendLine("and a.FTHIRDMALL=@thirdPlatform) e on a.FPurchaseOrgId=e.FOrgId and a.FSUPPLIERID=e.FSUPPLIERID ");
            // Restricts orders to the organizations chosen in the filter.
            sbSql.AppendLine("INNER JOIN TABLE(fn_StrSplit(@orgIdList,',',1)) org ON a.FPURCHASEORGID = org.FId ");
            sbSql.AppendLine(String.Format("left join T_ORG_ORGANIZATIONS_L  f on a.FPurchaseOrgId=f.FOrgID and f.FLOCALEID={0}", this.Context.UserLocale.LCID));
            sbSql.AppendLine(String.Format("where a.FDATE between '{0}' and '{1}' ", beginDate, endDate));

            // Rows are always ordered by purchase organization, then newest date first; a user
            // sort is appended only when IsSortString accepts it. For example, the sort FBILLNO
            // desc gives ROW_NUMBER() OVER(ORDER BY a.FPURCHASEORGID,a.FDate Desc,FBILLNO desc )
            // FIDENTITYID.
            string sortString = "a.FPURCHASEORGID,a.FDate Desc";
            if (filter.FilterParameter.SortString.Length > 0 && IsSortString(filter.FilterParameter.SortString))
            {
                sortString = sortString + "," + filter.FilterParameter.SortString;
            }
            this.KSQL_SEQ = String.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sortString);
            // The numbered copy goes into the framework's tableName, with alias a standing for the
            // scratch table, which the sort columns refer to.
            sbSql.AppendLine(String.Format(" select a.*, {0} INTO {1} FROM {2} a ", KSQL_SEQ, tableName, this.tmpRptTbl));
            sbSql.AppendLine(String.Format(" DROP TABLE {0} ", this.tmpRptTbl));
            return sbSql.ToString();
        }

        /// <summary>
        /// 关闭报表,释放资源,该方法需在对象(IRptParams)从Session删除之前调用
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表,释放资源,该方法需在对象(IRptParams)从Session删除之后调用
        /// </summary>
        public override void CloseReportInstance()
        {
            //删除临时表
            DropTmpTbl();

            // DropTmpTbl runs before the base cleanup, so the name obtained in Initialize is
            // released with the report instance.
            base.CloseReportInstance();
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // 释放临时表
            IDBService dbSertive = ServiceHelper.GetService<IDBService>();
            // The table itself was already dropped by the report batch; this hands the name back
            // through the same service that created it.
            dbSertive.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
        }

        private static bool IsSortString(string sortString)
        {
            // Accepts only comma-separated column names made of word characters and dots, each
            // optionally followed by asc or desc, in any letter case. For example, FDATE desc,
            // a.FBILLNO matches, while any text containing a semicolon or a parenthesis does not.
            return Regex.IsMatch(sortString,
                @"^\s*[\w.]+(\s+(asc|desc))?\s*(,\s*[\w.]+(\s+(asc|desc))?\s*)*$",
                RegexOptions.IgnoreCase);
        }

        private string GetEnumName(Context ctx, string value)
        {
            // Returns the caption of the enum item whose value equals the given value, within one
            // fixed enum definition. The value is passed as a parameter, not placed in the SQL
            // text.
            string sql = @"select a.FCAPTION from T_META_FORMENUMITEM_L a 
            inner join T_META_FORMENUMITEM b on a.FENUMID=b.FENUMID
            inner join T_META_FORMENUM c on b.FID=c.FID
            where c.FID='1ee1ad44-5459-48f0-8f52-1b69a64e90dc' and b.FVALUE = @value";

            return DBUtils.ExecuteScalar<string>(ctx, sql, "", new SqlParam[] { new SqlParam("@value", KDDbType.String, value) });

        }
    }


}
