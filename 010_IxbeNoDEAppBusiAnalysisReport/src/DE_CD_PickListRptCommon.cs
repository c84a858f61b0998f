/*
 * Shared groundwork for a sales-outbound pick-list report service: it sets decimal precision for
 * the quantity columns, builds the report title lines from the custom filter, and offers small
 * helpers that read filter values, keep only numeric IDs, describe a from–to range and delete the
 * two temporary tables. The fields are the state subclasses share. The date fields and
 * temporary-table names are not assigned here, so whoever calls BuildRptTitle or DropTmpTbl must
 * set them first. BuildRptTitle gets its organization, date and range text through GetSafeIdList,
 * GetDataByKey and GetTitleScrope.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary> 
    /// 销售出库拣货单
    /// </summary> 
    public class DE_CD_PickListRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Names of the two temporary tables that DropTmpTbl deletes; they stay empty strings until
        /// something assigns them.
        /// </summary>
        protected string tmpFullRptTbl = string.Empty;
        protected string tmpRptGbTbl = string.Empty;
        protected string moreFilter = string.Empty;

        /// <summary>
        /// BuildRptTitle prints these fields, not the filter's raw date text, so they must be
        /// assigned before titles are built or the default DateTime value appears.
        /// </summary>
        protected DateTime dtBeginDate;
        protected DateTime dtEndDate;
        protected string SaleOrgId = string.Empty;
        protected string StockOrgId = string.Empty;
        protected int DeptLength = 1;

        protected string RptType = "1";
        protected string DateTypeName = "业务日期";
        protected string BillType = "1";
        protected string HEADTABLE = "T_SAL_OUTSTOCK";
        protected string ENTRYTABLE = "T_SAL_OUTSTOCKENTRY";
        protected string RECORGID = "INS.FRECORGID";
        protected string RECDEPTID = "INS.FRECDEPTID";
        protected string DATE = "INS.FDATE";


        /// <summary>
        /// 设置小数位
        /// </summary>
        protected void SetDecimalControl()
        {
            // A new DecimalControlField is created for every entry because the list holds
            // references; reusing one object would leave all entries with the last column pair.
            // The four stock quantities share the FQtyDecimal precision column, while the
            // base-unit quantity uses FBaseQtyDecimal.
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField field = new DecimalControlField();
            // 未拣货数量
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FQTY";
            decimalControlFieldList.Add(field);
            // 即时库存数量
            field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FInvStockQTY";
            decimalControlFieldList.Add(field);
            // 安全库存数量
            field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FSAFEQTY";
            decimalControlFieldList.Add(field);
            // 在途数量
            field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FLOWSTQTY";
            decimalControlFieldList.Add(field);
            // 基本单位拣货数量
            field = new DecimalControlField();
            field.DecimalControlFieldName = "FBaseQtyDecimal";
            field.ByDecimalControlFieldName = "FBaseQty";
            decimalControlFieldList.Add(field);

            // Assigning the list replaces any list set earlier, so every column needing precision
            // control has to be in this one list.
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        /// <summary>
        /// 设置报表头传参
        /// </summary>
        /// <param name="filter">传入的filter参数</param>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            string stockDayScrope = string.Empty;
            StringBuilder sbSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            //设置表头信息参数
            ReportTitles rptTitles = new ReportTitles();

            string strOrgName = string.Empty;
            // Every title, dates included, is added only when an OrgId filter value exists;
            // otherwise the returned ReportTitles is empty.
            if (GetDataByKey(customFilter, "OrgId").Length > 0)
            {
                sbSql.AppendLine("select FORGID,FNAME from T_ORG_Organizations_L");
                string safeOrgIds = GetSafeIdList(customFilter["OrgId"].ToString());
                // If no ID survives sanitizing, "0" is used so the IN list is never empty and the
                // SQL stays valid.
                sbSql.AppendLine(string.Format("WHERE FORGID in ({0})", safeOrgIds.Length > 0 ? safeOrgIds : "0"));
                // Restricts the names to the current user's language, so each organization
                // contributes at most one localized name.
                sbSql.AppendLine(string.Format("AND FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
                DataTable dt = DBUtils.ExecuteDataSet(Context, sbSql.ToString()).Tables[0];

                if (dt.Rows.Count > 0)
                {
                    strOrgName = dt.Rows[0]["FNAME"].ToString();
                }
                // Names after the first are appended with ';', so three organizations A, B and C
                // give "A;B;C".
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    strOrgName = string.Format("{0};{1}", strOrgName, dt.Rows[i]["FNAME"]);
                }
                rptTitles.AddTitle("FOrgScope", strOrgName);


                // The date text depends on which filter keys are filled: both give "begin~end",
                // begin only gives "begin", and end only gives "~end".
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "BeginDate")))
                {
                    stockDayScrope =this.dtBeginDate.ToString();
                }
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "EndDate")))
                {
                    stockDayScrope = string.Format("{0}~{1}", stockDayScrope, this.dtEndDate.ToString()); ;
                }
                rptTitles.AddTitle("FDateType", this.DateTypeName);
                rptTitles.AddTitle("FDateScope", stockDayScrope);
                // The material and category titles use the same from–to text rules as
                // GetTitleScrope.
                rptTitles.AddTitle("FMaterialScope", GetTitleScrope(customFilter["BeginMaterialId"] as DynamicObject, customFilter["EndMaterialId"] as DynamicObject));
                rptTitles.AddTitle("FCategoryScope", GetTitleScrope(customFilter["BeginCategoryID"] as DynamicObject, customFilter["EndCategoryID"] as DynamicObject));
            }

            return rptTitles;
        }

        /// <summary>
        /// 只保留数字ID
        /// </summary>
        /// <param name="valList"></param>
        /// <returns></returns>
        protected string GetSafeIdList(string valList)
        {
            if (string.IsNullOrEmpty(valList))
            {
                return valList;
            }
            long id;
            // Splits on commas, trims, and keeps only pieces that parse as long, so " 12, abc,7"
            // becomes "12,7". Null or empty input is returned unchanged, and input with nothing
            // numeric yields an empty string.
            return string.Join(",", valList.Split(',').Select(s => s.Trim()).Where(s => long.TryParse(s, out id)));
        }

        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns string.Empty when the object is null, the value is null or the value is only
            // whitespace, so callers can test emptiness with Length > 0.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
            // There are four outcomes: both ends give "M1(Bolt)--M9(Nut)", from only gives
            // "M1(Bolt)--", to only gives "--M9(Nut)", and neither gives the localized word for
            // all. A missing Name leaves empty parentheses, such as "M1()".
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.REPORT);
            }
            return result;
        }

        protected void DropTmpTbl()
        {
            // Each table name is passed in its own call, so both names are handed to the service
            // one at a time.
            IDBService service = ServiceHelper.GetService<IDBService>();
            service.DeleteTemporaryTableName(this.Context, new string[] { tmpFullRptTbl });
            service.DeleteTemporaryTableName(this.Context, new string[] { tmpRptGbTbl });
        }

        protected virtual void SetFilter(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            if (!filter.IsRefresh && filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                DynamicObject parentCustomFilter = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;
            }
        }


    }
}
