/*
 * Shared base for a cost-accounting summary report built on SysReportBaseService. It holds per-run
 * state that derived report services fill and read: temp table names, organisation id, begin date
 * and display switches. SetFilter loads that state from the report's own filter, or from the
 * parent report's filter on drill-down. BuildRptTitle builds the header either from the parent
 * report's clicked row or from the filter ranges through GetTitleScrope. JoinFilterString and
 * GetKsqlDatetime help compose KSQL conditions, SetDecimalControl binds precision columns, and
 * DropTmpTbl releases the main temp table once the run is done.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.FIN.HS.App.Report
{
    /// <summary>
    /// 菜品成本核算-收发汇总表 统一数据取得入口
    /// </summary>
    public class FoodCostDetailHSRptCommon: SysReportBaseService
    {
        /// <summary>
        /// 临时表
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>
        ///核算组织临时表
        /// </summary>
        protected string tmpListTbl = string.Empty;

        /// <summary>
        ///核算组织临时表(agnet:开启库存状态前取生成日期)
        /// </summary>
        protected string tmpQcpTbl = string.Empty;

        /// <summary>
        ///核算组织临时表(agnet:开启库存状态后取生成日期)
        /// </summary>
        protected string tmpFullTbl = string.Empty;

        /// <summary>
        ///     高级过滤自定义过滤条件
        /// </summary>
        protected string moreFilter = string.Empty;

        /// <summary>
        /// Names of the result columns that carry the number of decimals; SetDecimalControl pairs
        /// each with the value columns it governs.
        /// </summary>
        private static readonly string PriceDecimalControl = "FPriceDecimal";
        private static readonly string AmountDecimalControl = "FAmountDecimal";
        private static readonly string QtyDecimalControl = "FQtyDecimal";

        /// <summary>
        /// 声明成本核算范围ID
        /// </summary>
        protected string stockOrgId = string.Empty;

        /// <summary>
        /// 汇总后的成本核算范围ID
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;

        /// <summary>
        ///    是否有金额权限
        /// </summary>
        protected bool canViewAmount = true;

        /// <summary>
        /// 主数据表
        /// </summary>
        protected DataTable pageDt;

        /// <summary>
        /// 工作日开始日期
        /// </summary>
        protected DateTime beginDate;

        /// <summary>
        /// 上查过滤条件
        /// </summary>
        protected string parentFilter = string.Empty;

        /// <summary>
        /// Set by SetFilter from the NoHappenNoShow flag; false until SetFilter has run.
        /// </summary>
        protected bool isNoHappenNoShow = false;

        /// <summary>
        /// Set by SetFilter from the NoQtyNoShow flag.
        /// </summary>
        protected bool isNoQtyNoShow = false;

        /// <summary>
        /// Set by SetFilter from the NoBalanceNoShow flag.
        /// </summary>
        protected bool isNoBalanceNoShow = false;

        /// <summary>
        /// 物料辅助属性字典
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        //核算组织关联的期间

        protected DynamicObject StkOrgAcctPeriod;
        //核算组织和最小期间的取值
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>
        /// Quantity columns take their precision from FQtyDecimal, unit prices from FPriceDecimal,
        /// and amounts plus FCOSTBALANCE from FAmountDecimal.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> list = new List<DecimalControlField>();
            list.Add(new DecimalControlField(QtyDecimalControl, "FSTANDARDQTY"));
            list.Add(new DecimalControlField(PriceDecimalControl, "FSTANDARDCOSTPRICE"));
            list.Add(new DecimalControlField(AmountDecimalControl, "FSTANDARDCOSTAMOUNT"));
            list.Add(new DecimalControlField(QtyDecimalControl, "FACTUALQTY"));
            list.Add(new DecimalControlField(PriceDecimalControl, "FACTUALCOSTPRICE"));
            list.Add(new DecimalControlField(AmountDecimalControl, "FACTUALCOSTAMOUNT"));
            list.Add(new DecimalControlField(AmountDecimalControl, "FCOSTBALANCE"));

            // Assigning a new list replaces any mapping set earlier, so every controlled column
            // must be added above.
            this.ReportProperty.DecimalControlFieldList = list;
        }

        /// <summary>
        /// 构建报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            ReportTitles titles = new ReportTitles();

            // A non-null parent filter means the report was opened by drill-down, so the titles
            // copy the clicked parent row instead of the ranges. Each listed key must exist in
            // that row, or the dictionary lookup throws.
            FilterParameter filterPara = filter.GetParentReportFilter();
            if (filterPara != null)
            {
                Dictionary<string, object> dctCurrRow = filter.GetParentReportCurrentRow();
                titles.AddTitle("FOrgName", dctCurrRow["FORGNAME"].ToString());
                titles.AddTitle("FAccountYear", dctCurrRow["FACCOUNTYEAR"].ToString());
                titles.AddTitle("FAccountPeriod", dctCurrRow["FACCOUNTPERIOD"].ToString());
                titles.AddTitle("FDept", dctCurrRow["FDEPTNAME"].ToString());
                titles.AddTitle("FFoodKind", dctCurrRow["FFOODKINDNAME"].ToString());
                titles.AddTitle("FFood", dctCurrRow["FFOODNAME"].ToString());
            }
            else
            {
                //报表标题
                DynamicObject paramsObject = filter.FilterParameter.CustomFilter;
                // Titles are added only when an accounting organisation is chosen; otherwise the
                // returned collection stays empty.
                if (GetDataByKey(paramsObject, "ACCTGORGID").Length > 0)
                {
                    titles.AddTitle("FOrgName", string.Format("{0}({1})", ((DynamicObject)paramsObject["ACCTGORGID"])["Number"].ToString(), ((DynamicObject)paramsObject["ACCTGORGID"])["Name"].ToString()));
                    // Years and periods show as "begin--end", e.g. BeginPeriod 1 and EndPeriod 3
                    // give "1--3".
                    titles.AddTitle("FAccountYear", string.Format("{0}--{1}", paramsObject["BeginYear"].ToString(), paramsObject["EndYear"].ToString()));
                    titles.AddTitle("FAccountPeriod", string.Format("{0}--{1}", paramsObject["BeginPeriod"].ToString(), paramsObject["EndPeriod"].ToString()));
                    titles.AddTitle("FDept", GetTitleScrope((DynamicObject)paramsObject["BeginDept"], (DynamicObject)paramsObject["EndDept"]));
                    titles.AddTitle("FFoodKind", GetTitleScrope((DynamicObject)paramsObject["BeginFoodKindID"], (DynamicObject)paramsObject["EndFoodKindID"]));
                    titles.AddTitle("FFood", GetTitleScrope((DynamicObject)paramsObject["BeginFoodId"], (DynamicObject)paramsObject["EndFoodId"]));
                }
            }
            return titles;
        }


        /// <summary>
        /// 按键取条件对象的值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null object, a null value or a blank string all yield an empty string, which is
            // why callers test Length > 0 rather than null.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }

            return string.Empty;
        }


        /// <summary>
        /// 获取报表标题的范围信息
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string rtn = string.Empty;

            // Four cases. With both ends set, from Number "01" Name "Hot" and to Number "05" Name
            // "Cold" give "01(Hot)--05(Cold)". With only a start, it gives "01(Hot)--", and with
            // only an end, "--05(Cold)". With neither, it gives the localised "all" text. A
            // missing Name still leaves empty brackets, as in "01()".
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                rtn = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                rtn += "--"; //连接起始编码与结束编码
                rtn += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                rtn = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                rtn += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                rtn = "--";
                rtn += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // Localised text is looked up by resource id in the FIN subsystem.
                rtn =  ResManager.LoadKDString("全部", "016053000000042", SubSystemType.FIN);
            }
            return rtn;
        }

        /// <summary>
        /// 合并两个过滤字符
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // An empty side returns the other unchanged. Otherwise "A=1" and "B=2" give "A=1 \n
            // AND (B=2)". Only the second part is bracketed, so a first filter containing OR must
            // already carry its own brackets.
            if (StringUtils.IsEmpty(filter1))
            { return filter2; }
            else if (StringUtils.IsEmpty(filter2))
            { return filter1; }
            else
            { return string.Format("{0} \n AND ({1})", filter1, filter2); }
        }

        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Produces a KSQL timestamp literal; the time is kept to whole seconds and any
            // fractional part is dropped.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        protected virtual void SetFilter(IRptParams filter)
        {
            DynamicObject paramsObject = filter.FilterParameter.CustomFilter;

            // On drill-down the parent's filter, stored in CustomParams under
            // "ParentReportFilter", takes priority over this report's own filter. It is used only
            // when more than one custom parameter exists.
            if (filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                paramsObject = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;
            }

            // Both organisation fields get the same value; StockOrgId must be non-null or ToString
            // throws.
            stkOrgIdCollect = paramsObject["StockOrgId"].ToString();
            this.stockOrgId = paramsObject["StockOrgId"].ToString();
            // Convert.ToDateTime turns a null value into DateTime.MinValue rather than throwing.
            beginDate = Convert.ToDateTime(paramsObject["BeginDate"]);//期初日期
            isNoBalanceNoShow = Convert.ToBoolean(paramsObject["NoBalanceNoShow"]);
            // Going through ToString means these two flags must be present and parse as "True" or
            // "False"; NoBalanceNoShow, converted directly, treats null as false.
            isNoHappenNoShow = Convert.ToBoolean(paramsObject["NoHappenNoShow"].ToString());
            isNoQtyNoShow = Convert.ToBoolean(paramsObject["NoQtyNoShow"].ToString());
        }

        /// <summary>
        /// 清除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Only tmpRptTbl is handed to the service here.
            IDBService dBService = ServiceHelper.GetService<IDBService>();
            dBService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
        }
    }
}
