/*
 * Shared base for a food profit costing report service built on the platform's system report base.
 * SetFilter copies the report's own filter, or the parent report's filter when opened from one,
 * into protected fields. BuildRptTitle turns either a custom filter object or an open-parameter
 * dictionary into header titles, using GetTitleScrope and GetDataByKey for the range captions.
 * SetDecimalControl ties each numeric column to the column that holds its precision.
 * JoinFilterString and GetKsqlDatetime help build query text, and DropTmpTbl hands the tmpRptTbl
 * name back to the database service.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using IxbeNo.SCM.App;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 餐品利润核算报表公共基类
    /// </summary>
    public class FoodProfitHSRptCommon : SysReportBaseService
    {
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();

        /// <summary>
        /// These three display flags are filled by SetFilter from the NoHappenNoShow, NoQtyNoShow
        /// and NoBalanceNoShow filter values.
        /// </summary>
        protected bool isNoHappenNoShow;
        protected bool isNoQtyNoShow;
        protected bool isNoBalanceNoShow;
        /// <summary>
        /// Set by SetFilter from the filter's BeginDate; until then it holds DateTime's default
        /// value.
        /// </summary>
        protected DateTime beginDate;
        /// <summary>
        /// Of these temporary table names, only tmpRptTbl is released by DropTmpTbl. It starts
        /// empty and must be set before that call.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected string moreFilter = string.Empty;
        /// <summary>
        /// SetFilter fills stockOrgId and stkOrgIdCollect from the same StockOrgId value, so right
        /// after it they are equal.
        /// </summary>
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected DynamicObject StkOrgAcctPeriod;
        protected bool canViewAmount = true;
        protected string parentFilter = string.Empty;
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected SendReceiveRptPager pagerParm;

        protected DataTable pageDt;

        /// <summary>
        /// 设置字段精度
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry names a report column (ByDecimalControlFieldName) and the column whose
            // value gives its decimal places (DecimalControlFieldName). Prices use FPriceDecimal,
            // the quantity uses FQtyDecimal, and amounts and FPROFITRATE use FAmountDecimal.
            List<DecimalControlField> lstKCDetailDecimal = new List<DecimalControlField>();
            DecimalControlField fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FPriceDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FSALEPRICE";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FQtyDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FSALEQTY";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FAmountDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FSALEAMOUNT";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FAmountDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FACTUALPERAMT";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FPriceDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FSTANDARDCOSTPRICE";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FPriceDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FACTUALCOSTPRICE";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FAmountDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FSTANDARDCOSTAMOUNT";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FAmountDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FACTUALCOSTAMOUNT";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FAmountDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FPROFITAMOUNT";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();
            fieldDecimal.DecimalControlFieldName = "FAmountDecimal";
            fieldDecimal.ByDecimalControlFieldName = "FPROFITRATE";
            lstKCDetailDecimal.Add(fieldDecimal);

            fieldDecimal = new DecimalControlField();

            // Assigning the list replaces any precision bindings already set on ReportProperty
            // rather than adding to them.
            ReportProperty.DecimalControlFieldList = lstKCDetailDecimal;
        }

        /// <summary>
        /// Builds the header titles along one of two paths. The custom filter path is used when an
        /// accounting system is chosen. Otherwise titles come from the "OpenParameter" dictionary
        /// passed in by the form that opened the report.
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles rptTitle = new ReportTitles();

            // Convert.ToInt64 turns a null ACCTGSYSTEMID_Id into 0, so a filter with no accounting
            // system falls through to the open-parameter branch.
            if (filter != null && filter.FilterParameter.CustomFilter != null && Convert.ToInt64(filter.FilterParameter.CustomFilter["ACCTGSYSTEMID_Id"]) != 0)
            {
                // Titles are only added when an accounting organization is selected; otherwise an
                // empty ReportTitles is returned.
                if (GetDataByKey(customFilter, "ACCTGORGID").Length > 0)
                {
                    rptTitle.AddTitle("FOrgName", string.Format("{0}({1})", ((DynamicObject)customFilter["ACCTGORGID"])["Number"].ToString(), ((DynamicObject)customFilter["ACCTGORGID"])["Name"].ToString()));
                    // Both ends of the range are formatted as yyyy-MM-dd and joined with "--".
                    rptTitle.AddTitle("FDate", string.Format("{0}--{1}", Convert.ToDateTime(customFilter["BeginDate"]).ToString("yyyy-MM-dd"), Convert.ToDateTime(customFilter["EndDate"]).ToString("yyyy-MM-dd")));
                    // Each of these four ranges gets its caption from GetTitleScrope, so an open
                    // end shows as a bare "--" side and an unset range shows the localized "all"
                    // text.
                    rptTitle.AddTitle("FPeriod", GetTitleScrope((DynamicObject)customFilter["BeginPeriodID"], (DynamicObject)customFilter["EndPeriodID"]));
                    rptTitle.AddTitle("FDept", GetTitleScrope((DynamicObject)customFilter["BeginDept"], (DynamicObject)customFilter["EndDept"]));
                    rptTitle.AddTitle("FFoodKind", GetTitleScrope((DynamicObject)customFilter["BeginFoodKindID"], (DynamicObject)customFilter["EndFoodKindID"]));
                    rptTitle.AddTitle("FFood", GetTitleScrope((DynamicObject)customFilter["BeginFoodId"], (DynamicObject)customFilter["EndFoodId"]));
                }
            }
            else
            {

                // The as-cast gives null when the entry is not a string-to-object dictionary, and
                // then no titles are added.
                var openParams = filter.CustomParams["OpenParameter"] as Dictionary<string, object>;
                if (openParams != null)
                {
                    // Titles are added only when the caller passed ACCTGORGID. In this branch the
                    // keys are FAccountYear and FAccountPeriod rather than FDate and FPeriod.
                    if (openParams.Any(o => o.Key.Equals("ACCTGORGID")))
                    {
                        // TryGetValue sets the out value to null when the key is absent, so these
                        // "0" defaults do not survive a missing key and that title shows empty text.
                        object systemId = "0";
                        openParams.TryGetValue("ACCTGSYSTEMID", out systemId);
                        object orgId = "0";
                        openParams.TryGetValue("ACCTGORGID", out orgId);
                        object acctPolicyId = "0";
                        openParams.TryGetValue("ACCTPOLICYID", out acctPolicyId);
                        object beginDate = "0";
                        openParams.TryGetValue("BeginDate", out beginDate);
                        object endDate = "0";
                        openParams.TryGetValue("EndDate", out endDate);
                        object begin = "0";
                        openParams.TryGetValue("BeginPeriodID", out begin);
                        object end = "0";
                        openParams.TryGetValue("EndPeriodID", out end);
                        object name = "";
                        openParams.TryGetValue("ACCTGORGName", out name);
                        object number = "0";
                        openParams.TryGetValue("ACCTGORGNumber", out number);
                        // For number "01" and name "Head Office" this yields "01(Head Office)".
                        rptTitle.AddTitle("FOrgName", string.Format("{0}({1})", Convert.ToString(number), Convert.ToString(name)));
                        // The dates are shown through Convert.ToString, so their text is whatever
                        // the stored value prints as, not the yyyy-MM-dd form used in the other
                        // branch.
                        rptTitle.AddTitle("FAccountYear", string.Format("{0}--{1}", Convert.ToString(beginDate), Convert.ToString(endDate)));
                        rptTitle.AddTitle("FAccountPeriod", string.Format("{0}--{1}", Convert.ToString(begin), Convert.ToString(end)));
                        // This branch takes no department, food kind or food range from the
                        // parameters, so these three titles are always the localized "all" text.
                        rptTitle.AddTitle("FDept", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.STK));
                        rptTitle.AddTitle("FFoodKind", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.STK));
                        rptTitle.AddTitle("FFood", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.STK));
                    }
                }
            }
            return rptTitle;
        }
        /// <summary>
        /// Returns the value's ToString text, or an empty string when the object is null, the value
        /// is null, or the text is blank or whitespace. Callers test the result's Length to mean
        /// "is set".
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            return dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()) ? dy[key].ToString() : string.Empty;
        }
        /// <summary>
        /// Builds "Number(Name)--Number(Name)" from the two range ends, testing only Number to
        /// decide whether an end is set. For a from end of "01"/"Soup" and no to end, the result is
        /// "01(Soup)--". A missing Name gives "01()". With neither end set, the localized "all"
        /// text is returned.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string retuStr = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                retuStr = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                retuStr += "--";
                retuStr += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                retuStr = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                retuStr += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                retuStr = "--";
                retuStr += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                retuStr = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.STK);
            }
            return retuStr;
        }
        /// <summary>
        /// 追加过滤条件
        /// </summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // An empty or null side returns the other side unchanged, so joining two empty filters
            // yields filter2's value.
            if (StringUtils.IsEmpty(filter1)) return filter2;
            if (StringUtils.IsEmpty(filter2)) return filter1;

            // Only the second filter is wrapped in parentheses. For example, "A=1" and "B=2 OR
            // C=3" become "A=1 \n AND (B=2 OR C=3)".
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }
        /// <summary>
        /// 将时间转换成符合语法的日期时间
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Wraps the value in the {ts '...'} timestamp escape with a 24-hour clock. Seconds are
            // kept and fractions of a second are dropped.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }
        /// <summary>
        /// 设置查询条件
        /// </summary>
        protected virtual void SetFilter(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // When the report is opened as a drill-down (not a refresh, more than one custom
            // parameter, one of them ParentReportFilter), values are read from the parent report's
            // filter. A refresh always uses the report's own filter.
            if (!filter.IsRefresh && filter.CustomParams.Count > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
                customFilter = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;

            stkOrgIdCollect = customFilter["StockOrgId"].ToString();
            stockOrgId = customFilter["StockOrgId"].ToString();

            beginDate = Convert.ToDateTime(customFilter["BeginDate"]);
            // NoBalanceNoShow is converted directly, while the other two flags go through their
            // string form, which Convert.ToBoolean accepts only as "True" or "False" text.
            isNoBalanceNoShow = Convert.ToBoolean(customFilter["NoBalanceNoShow"]);
            isNoHappenNoShow = Convert.ToBoolean(customFilter["NoHappenNoShow"].ToString());
            isNoQtyNoShow = Convert.ToBoolean(customFilter["NoQtyNoShow"].ToString());
        }

        /// <summary>
        /// 摧毁临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dbSvr = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // Only tmpRptTbl is passed here. Any table named in tmpListTbl, tmpQcpTbl or
            // tmpFullTbl is not released by this method.
            dbSvr.DeleteTemporaryTableName(Context, new string[] { this.tmpRptTbl });
        }
    }
}
