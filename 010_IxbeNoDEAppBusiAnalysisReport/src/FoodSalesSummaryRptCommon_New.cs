/*
 * Shared report-service base for the food sales summary reports, deriving from
 * SysReportBaseService and keeping per-query state in protected fields for subclasses to fill.
 * SetDecimalControl pairs each quantity, price and amount column with the column that sets its
 * decimal places, then stores the list on ReportProperty. BuildRptTitle reads the custom filter
 * through GetDataByKey and formats each begin/end pair with GetTitleScrope. JoinFilterString and
 * GetKsqlDatetime help build SQL conditions. DropTmpTbl releases the table named in tmpRptTbl, so
 * that field must be set before it is called.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 食品销售汇总报表公共服务
    /// </summary>

    public class FoodSalesSummaryRptCommon_New : SysReportBaseService
    {
        #region 查询条件
        /// <summary>
        /// All of these start empty. In this class only tmpRptTbl is read, by DropTmpTbl, so a
        /// subclass has to assign it before dropping.
        /// </summary>
        protected string tmpRptTbl = String.Empty;
        protected string tmpListTbl = String.Empty;
        protected string tmpQcpTbl = String.Empty;
        protected String tmpFullTbl = String.Empty;
        protected string moreFilter = String.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;
        protected string parentFilter = string.Empty;
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected DataTable pageDt;//报表页数据缓存
        #endregion

        protected DateTime beginDate;//会计开账日期
        
        protected bool isNoHappenNoShow;//无发生额不显示
        protected bool isNoQtyNoShow;//无库存数量不显示
        protected bool isNoBalanceNoShow;//无结存金额不显示

        protected DynamicObject StkOrgAcctPeriod;

        protected SendReceiveRptPager pagerParm;

        /// <summary>
        /// 设置金额保留小数位
        /// </summary>
        protected void SetDecimalControl()
        {
            // The list is built from scratch on every call, so a second call replaces the
            // property's list instead of adding to it.
            List<DecimalControlField> decimalList = new List<DecimalControlField>();
            // Each entry maps a data column (ByDecimalControlFieldName) to the column whose value
            // sets its decimal places. The five quantity columns share FQtyDecimal, FAvgPrice uses
            // FPriceDecimal, and the eight amount columns share FAmountDecimal.
            DecimalControlField field = new DecimalControlField();
            // 1、数量
            field.ByDecimalControlFieldName = "FQty";
            field.DecimalControlFieldName = "FQtyDecimal";
            decimalList.Add(field);
            // A fresh object is needed for each entry. The list stores references, so reusing one
            // instance would leave every entry holding the last names assigned.
            field = new DecimalControlField();
            // 1、数量
            field.ByDecimalControlFieldName = "FCancelQty";
            field.DecimalControlFieldName = "FQtyDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 1、数量
            field.ByDecimalControlFieldName = "FSalesQty";
            field.DecimalControlFieldName = "FQtyDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 1、数量
            field.ByDecimalControlFieldName = "FFreeQty";
            field.DecimalControlFieldName = "FQtyDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 1、数量
            field.ByDecimalControlFieldName = "FNetSalesQty";
            field.DecimalControlFieldName = "FQtyDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 2、单价
            field.ByDecimalControlFieldName = "FAvgPrice";
            field.DecimalControlFieldName = "FPriceDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 3、金额
            field.ByDecimalControlFieldName = "FAmt";
            field.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            field.ByDecimalControlFieldName = "FCancelAmt";
            field.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            field.ByDecimalControlFieldName = "FSalesAmt";
            field.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 3、金额
            field.ByDecimalControlFieldName = "FFreeAmt";
            field.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 3、金额
            field.ByDecimalControlFieldName = "FSchemeDeductedAmt";
            field.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 3、金额
            field.ByDecimalControlFieldName = "FNetSalesAmt";
            field.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            // 3、金额
            field.ByDecimalControlFieldName = "FDiscAmt";
            field.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(field);
            field = new DecimalControlField();
            field.ByDecimalControlFieldName = "FAfterDiscAmt";
            field.DecimalControlFieldName = "FAmountDecimal";
            decimalList.Add(field);
            // Assigned only after all fourteen entries are added, replacing whatever list the
            // property held before.
            this.ReportProperty.DecimalControlFieldList = decimalList;
        }


        /// <summary>
        /// 报表标题，用于非列表报表自定义表头
        /// </summary>
        /// <param name="filter">过滤条件(包含条件默认值)</param>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            // CustomFilter is read directly, so filter and its FilterParameter must not be null.
            // The range entries below are cast to DynamicObject, and a null value there is
            // tolerated because GetTitleScrope reads through GetDataByKey.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Titles are added only when an organization is chosen; with FOrgId blank the returned
            // collection stays empty. When it is set, FBeginDate and FEndDate must hold
            // convertible dates, since Convert.ToDateTime rejects the empty text GetDataByKey
            // returns for a missing value.
            ReportTitles title = new ReportTitles();
            //库存组织
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                //开始日期
                title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                //截止日期
                title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                //会计期间范围
                title.AddTitle("FPeriodScope", GetTitleScrope((DynamicObject)customFilter["FBeginPeriodId"], (DynamicObject)customFilter["FEndPeriodId"]));
                //楼层范围
                title.AddTitle("FFloorScope", GetTitleScrope((DynamicObject)customFilter["FBeginFloorId"], (DynamicObject)customFilter["FEndFloorId"]));
                //包厢范围
                title.AddTitle("FRoomScope", GetTitleScrope((DynamicObject)customFilter["FBeginRoomId"], (DynamicObject)customFilter["FEndRoomId"]));
                //美食部门范围
                title.AddTitle("FFoodDeptScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodDeptId"], (DynamicObject)customFilter["FEndFoodDeptId"]));
                //美食大类范围
                title.AddTitle("FFoodKindScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodKindId"], (DynamicObject)customFilter["FEndFoodKindId"]));
                //美食小类范围
                title.AddTitle("FFoodGroupScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodGroupId"], (DynamicObject)customFilter["FEndFoodGroupId"]));
                //美食范围
                title.AddTitle("FFoodScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodId"], (DynamicObject)customFilter["FEndFoodId"]));
            }
            return title;
        }

        /// <summary>
        /// 按key获取动态对象中的参数值
        /// </summary>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null object, a null value and a value whose text is blank are treated alike and
            // return empty text. For example, a value of "  " yields "", so callers can test
            // emptiness with Length > 0 instead of checking for null.
            if (dy != null && dy[key] != null && !String.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取标题显示过滤条件范围(编码 名称--编码 名称)
        /// </summary>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Each bound that has a Number is written as Number(Name), and the bounds are joined
            // by "--". For example, from 01/Fish and to 05/Rice gives "01(Fish)--05(Rice)", from
            // alone gives "01(Fish)--", and to alone gives "--05(Rice)".
            string scroe = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                // A bound with a Number but no Name still prints empty brackets, e.g. "01()".
                scroe = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scroe += "--";
                scroe += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scroe = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scroe += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scroe = "--";
                scroe += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // When neither bound has a Number, the range shows the localized "all" text from
                // the FIN resources.
                scroe = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.FIN);
            }
            return scroe;
        }

        /// <summary>
        /// 添加FilterString
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // If either side is empty, the other is returned unchanged, so repeated joins can
            // start from an empty filter. When both are empty, the result is filter2.
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            else if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            // Only the second condition is parenthesized. For example, ("A=1", "B=2 OR C=3") gives
            // "A=1 \n AND (B=2 OR C=3)"; filter1 goes in bare, so a caller whose first condition
            // contains OR has to wrap it itself.
            return String.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// 根据日期get类型的外围字符串 Sql server 和k3的sql存在区别，好像k3 任何类型转换都需要? 《mssql：“2011-12-12”》k3：{ts “2011-12-12 00:00:00”}
        /// </summary>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Time is written in 24-hour form with seconds. For example, 2011-12-12 15:30:00
            // becomes {ts '2011-12-12 15:30:00'}, and a date-only value ends in 00:00:00.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 在插件中做来源过滤，或补充需要但未能单据头字段数据；用于父报表回填
        /// </summary>
        /// <param name="filter"></param>
        protected virtual void SetFilter(IRptParams filter)
        {
        }
        /// <summary>
        /// Hands the single table named in tmpRptTbl to the platform's IDBService for deletion, so
        /// it must run after the last query against that table. The other table-name fields are not
        /// included.
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(Context, new[] { tmpRptTbl });
        }

    }
}
