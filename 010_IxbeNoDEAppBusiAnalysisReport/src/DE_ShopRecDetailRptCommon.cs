/*
 * Extends the store receipt report base with fields for detail reports (display switches, period
 * info, temporary table names, lookup caches) and adds two helpers. SetDecimalControl tells the
 * report framework which precision column formats each numeric column of the detail table that the
 * base class builds. BuildRptTitle turns the custom filter into header titles, using the base
 * class helpers GetDataByKey and GetTitleScrope to read values and format ranges.
 */
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 报表处理Base类（门店收货）
    /// 说明 : 所有报表类继承该类.
    /// </summary>
    public class DE_ShopRecDetailRptCommon : DE_ShopRecRptCommon
    {
        protected DataTable pageDt;
        
        /// <summary>
        /// 期初日期
        /// </summary>
        protected DateTime beginDate;

        /// <summary>
        /// 无发生不显示
        /// </summary>
        protected bool isNoHappenNoShow;

        /// <summary>
        /// 数量为零不显示
        /// </summary>
        protected bool isNoQtyNoShow;

        /// <summary>
        /// 金额为零不显示
        /// </summary>
        protected bool isNoBalanceNoShow;

        /// <summary>
        /// 启用期间信息
        /// </summary>
        protected DynamicObject StkOrgAcctPeriod;
        /// <summary>
        /// 框架 - 默认汇报方案
        /// </summary>
        protected AppGoodsSumRptPager pagerParm; 

        /// <summary>
        /// Pairs each numeric column of the detail table with the column holding its number of
        /// decimals: FQtyDecimal for both quantities, FPriceDecimal for sale and cost price, and
        /// FAmountDecimal for amount and cost amount. GetRptDetailDataSql fills the precision
        /// columns per row from the unit precision and the settlement currency digits.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalControlFields = new List<DecimalControlField>();
            DecimalControlField decimalControl = new DecimalControlField();

            decimalControl.DecimalControlFieldName = "FQtyDecimal";
            decimalControl.ByDecimalControlFieldName = "FREALQTY";
            decimalControlFields.Add(decimalControl);
            // A fresh object is needed for each entry because the list stores references; reusing
            // one object would leave every entry holding the last pair.
            decimalControl = new DecimalControlField();

            decimalControl.DecimalControlFieldName = "FQtyDecimal";
            decimalControl.ByDecimalControlFieldName = "FAUXUNITQTY";
            decimalControlFields.Add(decimalControl);
            decimalControl = new DecimalControlField();

            decimalControl.DecimalControlFieldName = "FPriceDecimal";
            decimalControl.ByDecimalControlFieldName = "FPRICE";
            decimalControlFields.Add(decimalControl);
            decimalControl = new DecimalControlField();

            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            decimalControl.ByDecimalControlFieldName = "FAMOUNT";
            decimalControlFields.Add(decimalControl);
            decimalControl = new DecimalControlField();

            decimalControl.DecimalControlFieldName = "FPriceDecimal";
            decimalControl.ByDecimalControlFieldName = "FCOSTPRICE";
            decimalControlFields.Add(decimalControl);
            decimalControl = new DecimalControlField();

            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            decimalControl.ByDecimalControlFieldName = "FCOSTAMOUNT";
            decimalControlFields.Add(decimalControl);

            // This replaces any list set earlier on the report property rather than adding to it.
            this.ReportProperty.DecimalControlFieldList = decimalControlFields;
        }

        /// <summary>
        /// 构造标题中需要展示的信息
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitle = new ReportTitles();
            #region
            // Titles are built only when a stock organization is chosen; otherwise an empty
            // ReportTitles is returned. In this branch BeginDate and EndDate must hold parseable
            // dates, because an unset value reaches Convert.ToDateTime as an empty string, which
            // it cannot parse.
            if (GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                // ToShortDateString formats with the current thread culture, so the title text
                // follows the user's locale.
                reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                reportTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                // A null value passes through the cast, and GetTitleScrope then shows 全部 for a
                // range with neither end set; a value of any other type would throw
                // InvalidCastException.
                reportTitle.AddTitle("FMaterialGroupScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialGroup"], (DynamicObject)customFilter["EndMaterialGroup"]));
                reportTitle.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));
                reportTitle.AddTitle("FStockScope", GetTitleScrope((DynamicObject)customFilter["BeginStockId"], (DynamicObject)customFilter["EndStockId"]));
                reportTitle.AddTitle("FLotNoScope", GetTitleScrope((DynamicObject)customFilter["BeginLotNo"], (DynamicObject)customFilter["EndLotNo"]));
            }
            #endregion

            return reportTitle;
        }

        #region 变量
        /// <summary>
        /// Collections start empty and strings start as empty strings rather than null, so derived
        /// code can add or concatenate without null checks; canViewAmount starts as true.
        /// </summary>
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string moreFilter = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;
        protected string parentFilter = string.Empty;
        /// <summary>
        /// 物料辅助属性
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        /// <summary>
        /// 组织启用日期
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        #endregion
    }
}
