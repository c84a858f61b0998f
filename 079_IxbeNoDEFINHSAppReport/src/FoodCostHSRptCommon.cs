/*
 * Base service for the food cost accounting reports. Derived reports call SetFilter to copy the
 * organization, start date and hide-row flags from the custom filter into shared protected fields.
 * They call SetDecimalControl to tie output columns to precision settings, and BuildRptTitle to
 * produce header titles either from that filter or from an open-parameter dictionary. The small
 * helpers build KSQL filter and timestamp text. DropTmpTbl releases the report temporary table
 * named in tmpRptTbl once a derived report has filled it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.FIN.HS.App.Report
{
    /// <summary>
    /// Fields are protected so derived report services share one set of state per instance, filled
    /// by SetFilter and read while building data.
    /// </summary>
    public class FoodCostHSRptCommon : SysReportBaseService
    {
        /// <summary>
        /// This is the only temporary table name that DropTmpTbl releases.
        /// </summary>
        protected string tmpRptTbl = string.Empty;            //数据临时表
        protected string tmpListTbl = string.Empty;           //临时表-核算调整某些核算字段
        protected string tmpQcpTbl = string.Empty;            //盘点数据临时表
        protected string tmpFullTbl = string.Empty;
        protected string moreFilter = string.Empty;           //更多过滤条件
        protected string stockOrgId = string.Empty;           //单组织，组织collect的首组织
        /// <summary>
        /// SetFilter fills this and stockOrgId from the same StockOrgId value.
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;      //多组织，组织列表
        protected System.Data.DataTable pageDt;
        protected DateTime beginDate;   //开始日期
        protected bool isNoHappenNoShow;
        protected bool isNoQtyNoShow;
        protected bool isNoBalanceNoShow;
        protected Kingdee.BOS.Orm.DataEntity.DynamicObject StkOrgAcctPeriod;
        /// <summary>
        /// Starts true, so amounts stay visible unless a derived report turns this off.
        /// </summary>
        protected bool canViewAmount = true;
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>(); //物料-辅助属性
        protected string parentFilter = string.Empty;

        /// <summary>
        /// 账簿-当前期间
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>
        /// These four names are the precision settings that SetDecimalControl links report columns
        /// to.
        /// </summary>
        private static readonly string PriceDecimalControl = "FPriceDecimal";
        private static readonly string AmountDecimalControl = "FAmountDecimal";
        private static readonly string QtyDecimalControl = "FQtyDecimal";
        private static readonly string RateDecimalControl = "FRateDecimal";
        /// <summary>
        /// Replaces the whole decimal control list on ReportProperty, so a derived report that adds
        /// columns must extend it after this call, not before.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> lstDecimalControlField = new List<DecimalControlField>();

            lstDecimalControlField.Add(new DecimalControlField(QtyDecimalControl, "FCOSTQTY"));
            lstDecimalControlField.Add(new DecimalControlField(AmountDecimalControl, "FINCOMEAMT"));
            lstDecimalControlField.Add(new DecimalControlField(PriceDecimalControl, "FSTANDARDCOSTPRICE"));
            lstDecimalControlField.Add(new DecimalControlField(AmountDecimalControl, "FSTANDARDCOSTAMOUNT"));
            lstDecimalControlField.Add(new DecimalControlField(PriceDecimalControl, "FACTUALCOSTPRICE"));
            lstDecimalControlField.Add(new DecimalControlField(AmountDecimalControl, "FACTUALCOSTAMOUNT"));
            lstDecimalControlField.Add(new DecimalControlField(AmountDecimalControl, "FPROFITAMOUNT"));
            lstDecimalControlField.Add(new DecimalControlField(RateDecimalControl, "FPROFITRATE"));
            // FASRATE is formatted with amount precision, unlike FPROFITRATE, which uses rate
            // precision.
            lstDecimalControlField.Add(new DecimalControlField(AmountDecimalControl, "FASRATE"));
            base.ReportProperty.DecimalControlFieldList = lstDecimalControlField;
        }
        /// <summary>
        /// 报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = (filter as IRptParams).FilterParameter.CustomFilter;

            ReportTitles result = new ReportTitles();

            //如果非服务器端从核算端打开 参数不是FilterParameter
            if (filter != null && filter.FilterParameter.CustomFilter != null && Convert.ToInt64(filter.FilterParameter.CustomFilter["ACCTGSYSTEMID_Id"]) != 0)
            {
                //单据体核算组织不等于0
                if (GetDataByKey(customFilter, "ACCTGORGID").Length > 0)
                {
                    // Organization title is shaped as "Number(Name)", for example "100(Main)".
                    result.AddTitle("FOrgName", string.Format("{0}({1})", ((customFilter["ACCTGORGID"] as DynamicObject))["Number"].ToString(), ((customFilter["ACCTGORGID"] as DynamicObject))["Name"].ToString()));
                    result.AddTitle("FAccountYear", string.Format("{0}--{1}", customFilter["BeginYear"].ToString(), customFilter["EndYear"].ToString()));
                    result.AddTitle("FAccountPeriod", string.Format("{0}--{1}", customFilter["BeginPeriod"].ToString(), customFilter["EndPeriod"].ToString()));
                    result.AddTitle("FDept", GetTitleScrope(customFilter["BeginDept"] as DynamicObject, customFilter["EndDept"] as DynamicObject));
                    result.AddTitle("FFoodKind", GetTitleScrope(customFilter["BeginFoodKindID"] as DynamicObject, customFilter["EndFoodKindID"] as DynamicObject));
                    result.AddTitle("FFood", GetTitleScrope(customFilter["BeginFoodId"] as DynamicObject, customFilter["EndFoodId"] as DynamicObject));
                }
            }
            //如果是服务端打开 
            else
            {
                // The as cast gives null when OpenParameter is not a string-keyed dictionary, and
                // then no titles are added.
                Dictionary<string, object> openParameter = (filter.CustomParams["OpenParameter"] as Dictionary<string, object>);
                if (openParameter != null && openParameter.Any(o => o.Key.Equals("ACCTGORGID")))
                {
                    // These defaults are overwritten by TryGetValue, which sets a missing key to
                    // null, so a title key that is absent shows as empty text even though
                    // "ACCTGORGID" exists.
                    object ACCTGSYSTEMID = "0", ACCTGORGID = "0", ACCTPOLICYID = "0", BeginYear = "0", EndYear = "0",
                        BeginPeriod = "0", EndPeriod = "0", ACCTGORGName = "", ACCTGORGNumber = "0";

                    openParameter.TryGetValue("ACCTGSYSTEMID", out ACCTGSYSTEMID);
                    openParameter.TryGetValue("ACCTGORGID", out ACCTGORGID);
                    openParameter.TryGetValue("ACCTPOLICYID", out ACCTPOLICYID);
                    openParameter.TryGetValue("BeginYear", out BeginYear);
                    openParameter.TryGetValue("EndYear", out EndYear);
                    openParameter.TryGetValue("BeginPeriod", out BeginPeriod);
                    openParameter.TryGetValue("EndPeriod", out EndPeriod);
                    openParameter.TryGetValue("ACCTGORGName", out ACCTGORGName);
                    openParameter.TryGetValue("ACCTGORGNumber", out ACCTGORGNumber);
                    // Convert.ToString on a null value returns an empty string, so missing number
                    // and name keys give the text "()".
                    result.AddTitle("FOrgName", string.Format("{0}({1})", Convert.ToString(ACCTGORGNumber), Convert.ToString(ACCTGORGName)));
                    result.AddTitle("FAccountYear", string.Format("{0}--{1}", Convert.ToString(BeginYear), Convert.ToString(EndYear)));
                    result.AddTitle("FAccountPeriod", string.Format("{0}--{1}", Convert.ToString(BeginPeriod), Convert.ToString(EndPeriod)));

                    //多选基础资料和数值范围后，报表标题不显示范围内容，而是显示 全部。其他标题名称不变
                    result.AddTitle("FDept", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM));
                    result.AddTitle("FFoodKind", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM));
                    result.AddTitle("FFood", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM));
                }
            }

            // The result can be empty when neither branch finds organization data.
            return result;

        }

        /// <summary>
        /// Returns empty text for a null object, a null value or whitespace; otherwise it returns
        /// the value's ToString, so callers test Length &gt; 0 as a presence check.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 返回标题范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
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
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM);
            }
            return result;
        }

        /// <summary>
        /// An empty side returns the other unchanged. Only the second filter is parenthesized, for
        /// example "a=1" and "b=2 OR c=3" give "a=1 \n AND (b=2 OR c=3)", so a filter1 holding OR
        /// must already be bracketed by the caller.
        /// </summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// Builds a KSQL timestamp escape literal in 24-hour form with seconds; milliseconds are
        /// dropped.
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 外部调用组织参数赋值
        /// </summary>
        /// <param name="filter"></param>
        protected virtual void SetFilter(IRptParams filter)
        {
            //初始化参数
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;
            // When the report is opened by drill-down rather than refreshed, and CustomParams
            // holds more than one entry including ParentReportFilter, the parent report's custom
            // filter replaces this report's own.
            if (!filter.IsRefresh && ((Dictionary<string, object>)filter.CustomParams).Count() > 1 && ((Dictionary<string, object>)filter.CustomParams).ContainsKey("ParentReportFilter"))
            {
                filterObj = ((FilterParameter)((Dictionary<string, object>)filter.CustomParams)["ParentReportFilter"]).CustomFilter;
            }

            this.stkOrgIdCollect = filterObj["StockOrgId"].ToString();
            this.stockOrgId = filterObj["StockOrgId"].ToString();
            // Convert.ToDateTime on a null value gives DateTime.MinValue rather than throwing.
            this.beginDate = Convert.ToDateTime(filterObj["BeginDate"]);
            this.isNoBalanceNoShow = Convert.ToBoolean(filterObj["NoBalanceNoShow"]);
            // The two flags below are converted from their string form, so the filter must supply
            // text such as "True" or "False".
            this.isNoHappenNoShow = Convert.ToBoolean(filterObj["NoHappenNoShow"].ToString());
            this.isNoQtyNoShow = Convert.ToBoolean(filterObj["NoQtyNoShow"].ToString());
        }

        protected void DropTmpTbl()
        {
            // Only tmpRptTbl is released here; derived reports that create the list, count or full
            // tables release those themselves.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(Context, new string[] { this.tmpRptTbl });
        }
    }
}
