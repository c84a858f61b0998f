/*
 * Produces a grouped report of materials received into stock, netted against purchase returns, per
 * organization, department, warehouse, date and material. getRptData creates a temporary table
 * name and builds one SQL statement. That statement fills the table from inbound stock entries of
 * one bill type and purchase return entries of another, with the return quantities and amounts
 * negated. It then applies the user's filter string and GetWhere's range conditions.
 * BuilderReportSqlAndTempTable runs that statement, copies the rows into the framework's report
 * table with a sequence column, and then truncates the temporary table. The name sits in
 * tmpRptTbl, shared by getRptData, BuilderReportSqlAndTempTable and DropTmpTbl, which CloseReport
 * calls to release it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Log;
using Kingdee.BOS.KDThread;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report plugin whose header and summary keys are all among the eighteen columns selected by
    /// getRptData and GetRptFieldSql, so renaming a column means changing it in all of them.
    /// </summary>
    [Description("分类领料明细报表客户端插件")]
    public class MaterialClassificationRpt_YH : DiningRptCommon
    {
        public override void Initialize()
        {
            // Group summaries, the report type and the localized report name are all set before
            // base.Initialize is called, so they are already in place when it runs.
            this.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue("分类领料明细报表", base.Context.UserLocale.LCID);
            SetDecimalControl();//设置小数位控制
            base.Initialize();
        }

        /// <summary>
        /// Registers a single decimal-control rule; the list assigned to ReportProperty holds only
        /// this entry, so any further rule has to be added to decControlField before the
        /// assignment.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decControlField = new List<DecimalControlField>();
            DecimalControlField d = new DecimalControlField();
            d.ByDecimalControlFieldName = "FSaleAmount";//根据那个字段的小数点位数控制
            d.DecimalControlFieldName = "FDecimal";//需根据小数点位数控制的字段

            decControlField.Add(d);
            base.ReportProperty.DecimalControlFieldList = decControlField;
        }    

        //设置表头显示的内容
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // CustomFilter holds the values chosen on the filter form; the same keys are read
            // again in GetWhere to build the SQL conditions.
            DynamicObject FilterPara = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitles = new ReportTitles();
            // Dates are shown with ToShortDateString, so their format follows the current culture.
            reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(FilterPara, "FBeginDate")).ToShortDateString());
            reportTitles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(FilterPara, "FEndDate")).ToShortDateString());
            // Each range title pairs a begin and an end base-data object; a value that is not a
            // DynamicObject reaches GetTitleScrope as null through the as cast.
            reportTitles.AddTitle("FDeptRange", GetTitleScrope(FilterPara["FBEGINDEPTNUMBER"] as DynamicObject, FilterPara["FENDDEPTNUMBER"] as DynamicObject));
            reportTitles.AddTitle("FWarehouseRange", GetTitleScrope(FilterPara["FBEGINWAREHOUSENUMBER"] as DynamicObject, FilterPara["FENDWAREHOUSENUMBER"] as DynamicObject));
            reportTitles.AddTitle("FMaterialGroupRange", GetTitleScrope(FilterPara["FBEGINMATERIALGROUPNUMBER"] as DynamicObject, FilterPara["FENDMATERIALGROUPNUMBER"] as DynamicObject));
            reportTitles.AddTitle("FMaterialRange", GetTitleScrope(FilterPara["FBEGINMATERIALNUMBER"] as DynamicObject, FilterPara["FENDMATERIALNUMBER"] as DynamicObject));
            return reportTitles;
        }
  

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column keys here must match columns of the report table built in
            // BuilderReportSqlAndTempTable; the id and number columns exist in the data but are
            // not given a header by this method.
            ReportHeader reportHeader = new ReportHeader();
            reportHeader.AddChild("FOrgName", new LocaleValue("组织机构", base.Context.UserLocale.LCID));
            reportHeader.AddChild("FMaterialGroupName", new LocaleValue("物料分组", base.Context.UserLocale.LCID));
            reportHeader.AddChild("FMaterialName", new LocaleValue("物料名称", base.Context.UserLocale.LCID));
            // An unnamed parent header groups the auxiliary and main unit columns under one shared
            // caption.
            ListHeader UnitHeader = reportHeader.AddChild();
            UnitHeader.Caption = new LocaleValue(ResManager.LoadKDString("单位", "016003000000182", SubSystemType.PUR), base.Context.UserLocale.LCID);
            UnitHeader.AddChild("FAssistUnit", new LocaleValue(ResManager.LoadKDString("辅助单位", "016003000000177", SubSystemType.PUR), base.Context.UserLocale.LCID));
            UnitHeader.AddChild("FBaseUnit", new LocaleValue(ResManager.LoadKDString("主单位", "016003000000178", SubSystemType.PUR), base.Context.UserLocale.LCID));
            // A second parent header groups quantity, price and amount; FAmount is the only child
            // added with an explicit decimal storage type.
            ListHeader QtyHeader = reportHeader.AddChild();
            QtyHeader.Caption = new LocaleValue(ResManager.LoadKDString("本期领入", "016003000000182", SubSystemType.PUR), base.Context.UserLocale.LCID);
            QtyHeader.AddChild("FAssistQty", new LocaleValue(ResManager.LoadKDString("辅助数量", "016003000000177", SubSystemType.PUR), base.Context.UserLocale.LCID));
            QtyHeader.AddChild("FBaseQty", new LocaleValue(ResManager.LoadKDString("数量", "016003000000178", SubSystemType.PUR), base.Context.UserLocale.LCID));
            QtyHeader.AddChild("FPrice", new LocaleValue(ResManager.LoadKDString("单价", "016003000000178", SubSystemType.PUR), base.Context.UserLocale.LCID));
            QtyHeader.AddChild("FAmount", new LocaleValue(ResManager.LoadKDString("金额", "016003000000178", SubSystemType.PUR), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return reportHeader;
        }

     

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Sorting falls back to FMATERIALID when the user chose no sort; the chosen expression
            // is placed into KSQL_SEQ to form the sequence column.
            string seqSql = string.Format(KSQL_SEQ, string.IsNullOrEmpty(filter.FilterParameter.SortString) ? "FMATERIALID" : filter.FilterParameter.SortString);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("/*dialect*/");
            // getRptData must run before the string.Format two lines below, because it is the call
            // that assigns tmpRptTbl, which that format reads.
            strSql.AppendLine(getRptData(filter));

            // The second statement copies the temporary rows plus the sequence column into
            // tableName with SELECT INTO, and it sits after the first statement in the batch
            // because it reads what the first one wrote.
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(GetRptFieldSql());
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}  ", seqSql, tableName, tmpRptTbl));

            // Both statements go to the database in one batch.
            DBUtils.Execute(base.Context, strSql.ToString());
            strSql.Clear();
            // After the copy the rows are removed but the table itself remains until DropTmpTbl
            // releases its name when the report closes.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(base.Context, strSql.ToString());
        }

 

        /// <summary>
        /// Only returns SQL text and runs nothing. It does have two side effects: it stores a new
        /// temporary table name in tmpRptTbl, and through GetWhere it clears the filter's quick
        /// filter string.
        /// </summary>
        protected string getRptData(IRptParams filter)
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // Each call overwrites tmpRptTbl, so a name obtained by an earlier call is no longer
            // held by this object.
            tmpRptTbl = dbService.CreateTemporaryTableName(base.Context);
            // The locale id is concatenated into the SQL as an integer and restricts every
            // localized join to one name row per record.
            int lcid = base.Context.UserLocale.LCID;

            StringBuilder strSql = new StringBuilder();

            // The outer SELECT INTO creates tmpRptTbl from the grouped subquery; its column list
            // must stay in step with GetRptFieldSql.
            strSql.AppendLine(@" select 
                                    forgid,
                                        FOrgNumber,
                                        FOrgName ,
                                        fdeptid,
                                        fdeptnumber,
                                        FStockNumber,
                                        fdate,
                                        FMATERIALID,
                                        FMaterialNumber,
                                        FMaterialName ,
                                        FMaterialGroupNumber,
                                        FMaterialGroupName ,
                                        FAssistUnit ,
                                        FBaseUnit ,
                                        FAssistQty ,
                                        FBaseQty ,
                                        FPrice ,
                                        FAmount
                            ");
            strSql.AppendLine(string.Format("         into {0}", tmpRptTbl));
            strSql.AppendLine(" from ");

            strSql.AppendLine(" ( ");
            // UNION ALL stacks stock receipt lines with purchase return lines whose quantities and
            // amounts are negated, so grouping per organization, date, department, warehouse,
            // material and unit nets them. Price is total amount over total base quantity, or 0
            // when that total is 0. For example, a receipt of 10 for 100 and a return of 2 for 20
            // give 80 / 8 = 10.00. The auxiliary unit is a LEFT JOIN with its locale in the ON
            // clause, so a missing unit yields an empty name. All other joins are inner and drop
            // lines that have no match.
            strSql.AppendLine(@"
                                SELECT  
                                        forgid,
                                        FOrgNumber,
                                        FOrgName ,
                                        fdeptid,
                                        fdeptnumber,
                                        FStockNumber,
                                        fdate,
                                        FMATERIALID,
                                        FMaterialNumber,
                                        FMaterialName ,
                                        FMaterialGroupNumber,
                                        FMaterialGroupName ,
                                        FAssistUnit ,
                                        FBaseUnit ,
                                        SUM(FAssistQty) AS FAssistQty ,
                                        SUM(FBaseQty) AS FBaseQty ,
                                        CONVERT(NUMERIC(18, 2), CASE WHEN SUM(FBaseQty) = 0 THEN 0
                                                                     ELSE SUM(FAmount) / SUM(FBaseQty)
                                                                END) AS FPrice ,
                                        SUM(FAmount) AS FAmount
                                FROM    ( SELECT    
                                                    z.FOrgId as FOrgId,
                                                    z.FNumber as FOrgNumber,
                                                    ZZ.FNAME AS FOrgName ,
                                                    b.fdeptid AS fdeptid,
                                                    b.FNumber as FDeptNumber,
                                                    BM.FNAME AS FDeptName ,
                                                    stk.FNumber AS FStockNumber,
                                                    CGBT.FDATE AS FDate ,
                                                    WLID.FMATERIALID as FMATERIALID,
                                                    WLID.fnumber AS FMaterialNumber,
                                                    WL.FNAME AS FMaterialName ,
                                                    WLFZ.Fnumber AS FMaterialGroupNumber,
                                                    WLFZL.FNAME AS FMaterialGroupName ,
                                                    ISNULL(FZDW.FNAME, '') AS FAssistUnit ,
                                                    ZDW.FNAME AS FBaseUnit ,
                                                    CONVERT(NUMERIC(18, 2), cgmx.FAUXUNITQTY) AS FAssistQty ,
                                                    CONVERT(NUMERIC(18, 2), CGMX.FREALQTY) AS FBaseQty ,
                                --Convert(numeric(18,2),CGMXC.FAMOUNT_LC/CGMX.FREALQTY) AS FPrice,
                                                    CONVERT(NUMERIC(18, 2), CGMXC.FAMOUNT_LC) AS FAmount
                                          FROM      t_STK_InStock CGBT
                                                    JOIN T_STK_INSTOCKENTRY CGMX ON CGBT.FID = cgmx.FID
                                                    JOIN t_bd_stock stk ON CGMX.FStockId = stk.FStockId
                                                    join t_bd_stock_l stkl ON CGMX.FStockId = stkl.FStockId
                                                    JOIN T_STK_INSTOCKENTRY_F CGMXC ON CGMXC.FENTRYID = cgmx.FENTRYID
                                                    JOIN T_BD_DEPARTMENT B on CGBT.FSTOCKDEPTID = b.FDEPTID
                                                    JOIN T_BD_DEPARTMENT_L BM ON BM.FDEPTID = CGBT.FSTOCKDEPTID                                                    
                                                    JOIN T_BD_MATERIAL_L WL ON WL.FMATERIALID = CGMX.FMATERIALID
                                                    JOIN T_BD_MATERIAL WLID ON WL.FMATERIALID = WLID.FMATERIALID
                                                    LEFT JOIN T_BD_UNIT_L FZDW ON FZDW.FUNITID = CGMX.FAUXUNITID AND FZDW.FLocaleId = " + lcid + @"
                                                    JOIN T_BD_UNIT_L ZDW ON ZDW.FUNITID = CGMX.FUNITID
                                                    JOIN T_BD_MATERIALGROUP WLFZ ON WLFZ.FID = WLID.FMATERIALGROUP
                                                    JOIN T_BD_MATERIALGROUP_L WLFZL ON WLFZL.FID = WLID.FMATERIALGROUP
                                                    JOIN T_ORG_ORGANIZATIONS_L ZZ ON ZZ.FORGID = CGBT.FSTOCKORGID
                                                    JOIN T_ORG_ORGANIZATIONS Z on ZZ.FORGID = Z.FORGID
                                          WHERE     cgbt.FBILLTYPEID = '5fb172652c004717bb08bfa85972982b'
                                                    AND stkl.FLocaleId = " + lcid + @" AND BM.FLocaleId = " + lcid + @" AND WL.FLocaleId = " + lcid + @" AND ZDW.FLocaleId = " + lcid + @" AND WLFZL.FLocaleId = " + lcid + @" AND ZZ.FLocaleId = " + lcid + @"
                                          UNION ALL
                                          SELECT    
                                                    z.FOrgId as FOrgId,
                                                    Z.FNumber as FOrgNumber,
                                                    ZZ.FNAME AS FOrgName ,
												    b.fdeptid AS fdeptid,                                                    
                                                    b.FNumber as FDeptNumber,
                                                    BM.FNAME AS FDeptName ,
                                                    stk.FNumber AS FStockNumber,
                                                    CGTBT.FDATE AS FDate ,
                                                    WLID.FMATERIALID as FMATERIALID,
                                                    WLID.fnumber AS FMaterialNumber,
                                                    WL.FNAME AS FMaterialName ,
                                                    WLFZ.Fnumber AS FMaterialGroupNumber,
                                                    WLFZL.FNAME AS FMaterialGroupName ,
                                                    ISNULL(FZDW.FNAME, '') AS FAssistUnit ,
                                                    ZDW.FNAME AS FBaseUnit ,
                                                    0 - CONVERT(NUMERIC(18, 2), cgTmx.FAUXUNITQTY) AS FAssistQty ,
                                                    0 - CONVERT(NUMERIC(18, 2), CGTMX.FRMREALQTY) AS FBaseQty ,
                                --Convert(numeric(18,2),CGTMXC.FAMOUNT_LC/CGTMX.FRMREALQTY) AS FPrice,
                                                    0 - CONVERT(NUMERIC(18, 2), CGTMXC.FAMOUNT_LC) AS FAmount
                                          FROM      t_PUR_MRB CGTBT
                                                    JOIN t_PUR_MRBENTRY CGTMX ON CGTBT.FID = cgTmx.FID
                                                    JOIN t_bd_stock stk ON CGTMX.FStockId = stk.FStockId
                                                    join t_bd_stock_l stkl ON CGTMX.FStockId = stkl.FStockId
                                                    JOIN t_PUR_MRBENTRY_F CGTMXC ON CGTMXC.FENTRYID = cgTmx.FENTRYID
                                                    JOIN T_BD_DEPARTMENT B on CGTBT.FMRDEPTID = b.FDEPTID
                                                    JOIN T_BD_DEPARTMENT_L BM ON BM.FDEPTID = CGTBT.FMRDEPTID                                                    
                                                    JOIN T_BD_MATERIAL_L WL ON WL.FMATERIALID = CGTMX.FMATERIALID
                                                    JOIN T_BD_MATERIAL WLID ON WL.FMATERIALID = WLID.FMATERIALID
                                                    LEFT JOIN T_BD_UNIT_L FZDW ON FZDW.FUNITID = CGTMX.FAUXUNITID AND FZDW.FLocaleId = " + lcid + @"
                                                    JOIN T_BD_UNIT_L ZDW ON ZDW.FUNITID = CGTMX.FUNITID
                                                    JOIN T_BD_MATERIALGROUP WLFZ ON WLFZ.FID = WLID.FMATERIALGROUP
                                                    JOIN T_BD_MATERIALGROUP_L WLFZL ON WLFZL.FID = WLID.FMATERIALGROUP
                                                    JOIN T_ORG_ORGANIZATIONS_L ZZ ON ZZ.FORGID = CGTBT.FSTOCKORGID
                                                    JOIN T_ORG_ORGANIZATIONS Z on ZZ.FORGID = Z.FORGID
                                          WHERE     cgTbt.FBILLTYPEID = 'e3f4411a35224a0f94de42b352ddf92e'
                                                    AND stkl.FLocaleId = " + lcid + @" AND BM.FLocaleId = " + lcid + @" AND WL.FLocaleId = " + lcid + @" AND ZDW.FLocaleId = " + lcid + @" AND WLFZL.FLocaleId = " + lcid + @" AND ZZ.FLocaleId = " + lcid + @"
                                        ) T
                                        GROUP BY forgid,
                                             FOrgNumber,
                                             FOrgName,
                                             fdate,
                                             fdeptid ,
                                             FStockNumber,
                                             fdeptnumber,
                                            FMATERIALID,
                                            FMaterialName ,
                                            FAssistUnit ,
                                            FBaseUnit ,
                                            FMaterialGroupNumber,
                                            FMaterialGroupName,
                                            FMaterialNumber                 
                                
                            ");
            // The derived table is aliased result, so the WHERE below works on the grouped column
            // names such as fdate and FDeptNumber.
            strSql.AppendLine(" ) as result ");


            // The framework's filter string is inserted as is. Every condition from GetWhere
            // starts with AND, which is why the branch without a filter string opens with the
            // always-true (1=1). The semicolon ends the first statement of the batch.
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                strSql.AppendLine(string.Format(" WHERE {0} {1};", filter.FilterParameter.FilterString, GetWhere(filter)));
            }
            else
            {
                strSql.AppendLine(string.Format(" WHERE (1=1) {0}; ", GetWhere(filter)));
            }

            return strSql.ToString();

        }

      

        /// <summary>
        /// Copies every row of the base result into a new table with the same schema; when the base
        /// returns no rows, the original table is returned instead.
        /// </summary>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            string groupSumLevelFieldName = base.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string groupingFieldName = base.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            DataTable reportData = base.GetReportData(tablename, filter);
            DataTable resultData = reportData.Clone();
            if (reportData == null || reportData.Rows.Count == 0)
            {
                return reportData;
            }
            // Select with no expression returns all rows of reportData.
            System.Data.DataRow[] rows = reportData.Select();
            if (!reportData.Columns.Contains(groupSumLevelFieldName))
            {
                groupSumLevelFieldName = "";
            }
            foreach (System.Data.DataRow dr in rows)
            {
                // ImportRow copies each row's values and state into resultData, whose columns were
                // cloned from reportData.
                resultData.ImportRow(dr);
            }
            return resultData;
        }

        /// <summary>
        /// Builds the AND conditions placed after the WHERE in getRptData. Every value comes from
        /// CustomFilter, and text values pass through EscapeSqlText before being put inside quotes.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder strSql = new StringBuilder();

            DynamicObject FilterPara = filter.FilterParameter.CustomFilter;
            var parentFilter = filter.GetParentReportFilter();

            // Organization ids are required: if FOrgId is empty or holds no numeric ids, AND 1<>1
            // makes the query return no rows. For example, the text '100001', 100002, abc becomes
            // IN (100001,100002).
            string orgIds = GetDataByKey(FilterPara, "FOrgId").Length > 0 ? ToIdList(FilterPara["FOrgId"]) : string.Empty;
            if (orgIds.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND FOrgId IN ({0}) ", orgIds));
            }
            else
            {
                strSql.AppendLine(" AND 1<>1 ");
            }


            //部门范围
            if (GetDataByKey(FilterPara, "FBeginDeptNumber").Length > 0 && (FilterPara["FBeginDeptNumber"] as DynamicObject)["Number"] != null)
            {
                // Department bounds are inclusive and compare numbers as text. With begin 01 and
                // end 03, the number 02.1 falls inside but 1 does not, since '1' sorts after '03'.
                strSql.AppendLine(string.Format(" AND FDeptNumber >= '{0}' ", EscapeSqlText((FilterPara["FBeginDeptNumber"] as DynamicObject)["Number"])));
            }
            if (GetDataByKey(FilterPara, "FEndDeptNumber").Length > 0 && (FilterPara["FEndDeptNumber"] as DynamicObject)["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND FDeptNumber <= '{0}' ", EscapeSqlText((FilterPara["FEndDeptNumber"] as DynamicObject)["Number"])));
            }

            //时间范围
            if (GetDataByKey(FilterPara, "FBeginDate").Length > 0 && FilterPara["FBeginDate"] != null)
            {
                // Date bounds are inclusive, and the value is written inside quotes as
                // Convert.ToString's text of the filter value, leaving the database to convert it
                // to a date.
                strSql.AppendLine(string.Format(" AND fdate >= '{0}' ", EscapeSqlText(FilterPara["FBeginDate"])));
            }
            if (GetDataByKey(FilterPara, "FEndDate").Length > 0 && FilterPara["FEndDate"] != null)
            {
                strSql.AppendLine(string.Format(" AND fdate <= '{0}' ", EscapeSqlText(FilterPara["FEndDate"])));
            }


            //物料分组范围
            if (GetDataByKey(FilterPara, "FBEGINMATERIALGROUPNUMBER").Length > 0 && (FilterPara["FBEGINMATERIALGROUPNUMBER"] as DynamicObject)["Number"] != null)
            {
                // Material group and material ranges use the same inclusive text comparison,
                // applied to their number columns.
                strSql.AppendLine(string.Format(" AND FMaterialGroupNumber >= '{0}' ", EscapeSqlText((FilterPara["FBEGINMATERIALGROUPNUMBER"] as DynamicObject)["Number"])));
            }
            if (GetDataByKey(FilterPara, "FENDMATERIALGROUPNUMBER").Length > 0 && (FilterPara["FENDMATERIALGROUPNUMBER"] as DynamicObject)["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND FMaterialGroupNumber <= '{0}' ", EscapeSqlText((FilterPara["FENDMATERIALGROUPNUMBER"] as DynamicObject)["Number"])));
            }

            //物料范围
            if (GetDataByKey(FilterPara, "FBEGINMATERIALNUMBER").Length > 0 && (FilterPara["FBEGINMATERIALNUMBER"] as DynamicObject)["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND FMaterialNumber >= '{0}' ", EscapeSqlText((FilterPara["FBEGINMATERIALNUMBER"] as DynamicObject)["Number"])));
            }
            if (GetDataByKey(FilterPara, "FENDMATERIALNUMBER").Length > 0 && (FilterPara["FENDMATERIALNUMBER"] as DynamicObject)["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND FMaterialNumber <= '{0}' ", EscapeSqlText((FilterPara["FENDMATERIALNUMBER"] as DynamicObject)["Number"])));
            }

            // Clears the quick filter string on the filter object passed in, a side effect of
            // every call.
            filter.FilterParameter.QuickFilterString = "";
            return strSql.ToString();
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside its quoted literal: 01'A becomes 01''A.
        /// A null value becomes an empty string.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, trims spaces and single quotes from each part, and keeps only parts
        /// that parse as long, so the result holds only digits, minus signs and commas. When no
        /// part is valid, it returns an empty string.
        /// </summary>
        private static string ToIdList(object value)
        {
            List<string> ids = new List<string>();
            foreach (string part in Convert.ToString(value).Split(','))
            {
                long id;
                if (long.TryParse(part.Trim().Trim('\''), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// Releases the temporary table before the base close logic runs.
        /// </summary>
        public override void CloseReport()
        {
            DropTmpTbl();
            base.CloseReport();
        }


        /// <summary>
        /// Releases only the name currently in tmpRptTbl, which is the one from the most recent
        /// getRptData call.
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(base.Context, new string[]
            {
                tmpRptTbl
            });
        }


        /// <summary>
        /// Column list for the copy into the report table. It must name the same columns that
        /// getRptData puts into tmpRptTbl, and it ends without a comma because
        /// BuilderReportSqlAndTempTable appends the sequence column after a leading comma.
        /// </summary>
        protected string GetRptFieldSql()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(@"
                                        forgid,
                                        FOrgNumber,
                                        FOrgName ,
                                        fdeptid,
                                        fdeptnumber,
                                        FStockNumber,
                                        fdate,
                                        FMATERIALID,
                                        FMaterialNumber,
                                        FMaterialName ,
                                        FMaterialGroupNumber,
                                        FMaterialGroupName ,
                                        FAssistUnit ,
                                        FBaseUnit ,
                                        FAssistQty ,
                                        FBaseQty ,
                                        FPrice ,
                                        FAmount 
                            ");

            return strSql.ToString();
        }


        /// <summary>
        /// Quantities and amount are summed, but price uses AVG, the plain mean of row prices. Rows
        /// priced 2 with quantity 1 and 4 with quantity 3 average to 3, whereas total amount over
        /// total quantity would be 14 / 4 = 3.5.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();
            SummaryField item = null;

            item = new SummaryField("FAssistQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);

            item = new SummaryField("FBaseQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);

            item = new SummaryField("FPrice", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG);
            list.Add(item);

            item = new SummaryField("FAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);

            return list;
        }


		/// <summary>
		/// Turns each summary field into one SQL aggregate expression followed by a comma; a NONE
		/// field adds nothing.
		/// </summary>
		protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
		{
			StringBuilder sql = new StringBuilder();
			foreach (SummaryField summaryField in summaryFields)
			{
				switch (summaryField.SummaryType)
				{
				// Reached by summary types with no case of their own, and only these four keys
				// produce output here. Each gives a percentage that is 0 when its denominator sum
				// is 0, e.g. FProfitRate with profit 25 and income 200 gives 25 / 200 * 100 =
				// 12.5.
				default:
					if (summaryField.Key == "FProfitRate")
					{
						sql.AppendFormat("case when isnull(sum(FIncomeAmountCost),0) = 0 then 0 else isnull(sum(FAmountProfit),0)/ isnull(sum(FIncomeAmountCost),0) * 100 end AS {0}", summaryField.Key);
						sql.Append(",");
					}
					else if (summaryField.Key == "FFoodProfitRate")
					{
						sql.AppendFormat("case when isnull(sum(FIncomeAmountCost),0) = 0 then 0 else isnull(sum(FFoodProfit),0)/ isnull(sum(FIncomeAmountCost),0)*100 end AS {0}", summaryField.Key);
						sql.Append(",");
					}
					else if (summaryField.Key == "FFoodCostRate")
					{
						sql.AppendFormat("case when isnull(sum(FIncomeAmountCost),0) = 0 then 0 else isnull(sum(FFoodCost),0)/ isnull(sum(FIncomeAmountCost),0)*100 end AS {0}", summaryField.Key);
						sql.Append(",");
					}
					else if (summaryField.Key == "FFoodLossRate")
					{
						sql.AppendFormat("case when isnull(sum(FFoodCost),0) = 0 then 0 else isnull(sum(FFoodLossCost),0)/ isnull(sum(FFoodCost),0)*100 end AS {0}", summaryField.Key);
						sql.Append(",");
					}
					break;
				case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NONE:
					break;
				case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:
					sql.AppendFormat("SUM({0}) AS {0}", summaryField.Key);
					sql.Append(",");
					break;
				case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.COUNT:
					sql.AppendFormat("Count(*) AS {0}", summaryField.Key);
					sql.Append(",");
					break;
				case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MAX:
					sql.AppendFormat("MAX({0}) AS {0}", summaryField.Key);
					sql.Append(",");
					break;
				case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MIN:
					sql.AppendFormat("MIN({0}) AS {0}", summaryField.Key);
					sql.Append(",");
					break;
				case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG:
					// The average is rounded to 10 decimal places; in this report that applies to
					// FPrice.
					sql.AppendFormat("ROUND(AVG({0}),10) AS {0}", summaryField.Key);
					sql.Append(",");
					break;
				}
			}
			// Drops the comma that follows the last expression.
			sql.Remove(sql.Length - 1, 1);
			return sql.ToString();
		}          
    }
}
