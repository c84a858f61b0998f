/*
 * Holds state shared by the out-stock summary and detail reports: temporary table names, display
 * flags, unit and organization-date lookups, and the list of bill data sources. It also supplies
 * two helpers that derived reports call. SetDecimalControl, called from Initialize in
 * OutStockDetailRpt, tells the framework which precision column governs each numeric column.
 * BuildRptTitle turns the custom filter into header titles.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm;
using System.Data;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Enums;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class OutStockSumRptCommon : OutStockRptCommon
    {
        protected DataTable pageDt;

        /// <summary>开始日期</summary>
        protected DateTime beginDate;

        //查询区间本期未发生数据不显示
        protected bool isNoHappenNoShow;
        //查询区间其期间期末数量为零的数据不显示
        protected bool isNoQtyNoShow;
        //查询区间期末余额为零的数据不显示
        protected bool isNoBalanceNoShow;
        protected DynamicObject StkOrgAcctPeriod;
        protected AppGoodsSumRptPager pagerParm;

        #region 各单据获取出入库数量

        /// <summary>
        /// 所有明细单据列表
        /// </summary>
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();

        /// <summary>
        /// Holds the name of the temporary table that is the source for a report's final copy.
        /// OutStockDetailRpt assigns it in Initialize and reads it in GetRptDataSql.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;

        #region 子报表参数
        /// <summary>
        /// 父报表查询的过滤条件
        /// </summary>
        protected string parentFilter = string.Empty;

       
        #endregion

        #endregion

        #region 度量单位对应的辅助单位

        /// <summary>
        /// 获取计量单位对应的辅助单位ID，Dictionary<string,string>为"物料ID_计量单位ID"-"辅助单位ID"
        /// 如果存在多个辅助单位，则取最近的辅助单位作为转换辅助单位
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        #endregion

        #region 业务组织当前帐期的开帐日期

        /// <summary>
        /// 业务及结账组织的日期
        /// Key:业务组织ID
        /// Value:业务组织开账日期
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        #endregion

        #region 报表服务端插件--设置控制精度方法

        /// <summary>
        /// 设置控制精度
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry pairs a display column (ByDecimalControlFieldName) with the result column
            // that holds its number of decimal places. FBillCount follows FQtyDecimal, and the
            // three amount columns share FAmountDecimal. The finished list replaces whatever list
            // the report property held before.
            var decimalControlField = new List<DecimalControlField>();

            DecimalControlField item = new DecimalControlField();
            item.DecimalControlFieldName = "FQtyDecimal";
            item.ByDecimalControlFieldName = "FBillCount";
            decimalControlField.Add(item);

            item = new DecimalControlField();
            item.DecimalControlFieldName = "FAmountDecimal";
            item.ByDecimalControlFieldName = "FAMOUNT";
            decimalControlField.Add(item);

            item = new DecimalControlField();
            item.DecimalControlFieldName = "FAmountDecimal";
            item.ByDecimalControlFieldName = "FALLAMOUNT";
            decimalControlField.Add(item);

            item = new DecimalControlField();
            item.DecimalControlFieldName = "FAmountDecimal";
            item.ByDecimalControlFieldName = "FCOSTAMOUNT";
            decimalControlField.Add(item);

            this.ReportProperty.DecimalControlFieldList = decimalControlField;
        }
        #endregion

        #region 报表标题和滚动条分页设置
        /// <summary>
        /// 生成报表表头标题
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            ReportTitles titles = new ReportTitles();

            // Titles are filled only when a stock organization is chosen; otherwise an empty title
            // set is returned. Dates are formatted with ToShortDateString, and the two range
            // titles are built by GetTitleScrope from the begin and end objects.
            if (this.GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                titles.AddTitle("FMaterialGroupScope", this.GetTitleScrope((DynamicObject)customFilter["BeginMaterialGroup"], (DynamicObject)customFilter["EndMaterialGroup"]));
                titles.AddTitle("FStockScope", this.GetTitleScrope((DynamicObject)customFilter["BeginStockId"], (DynamicObject)customFilter["EndStockId"]));
            }
            return titles;
        }
        #endregion
    }
}
