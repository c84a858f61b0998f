/*
 * Defines shared state and two helpers for in-stock reports, on top of InStockRptCommon. The
 * protected fields hold temp-table names, filter flags, the stock-org and period values, and
 * lookup dictionaries. Subclasses fill and read these fields during a report run.
 * SetDecimalControl tells the report framework which column supplies the display precision of each
 * quantity, price and amount column. BuildRptTitle turns the custom filter into title values.
 * Titles are filled only when a stock organisation is chosen.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using IxbeNo.DE.Common;
using IxbeNo.SCM.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Transactions;
using Kingdee.BOS.Core.Bill;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 外购入库单表，供应商部分去掉了部分。
    /// </summary>
    public class InStockDetailRptCommon : InStockRptCommon
    {
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();

        protected DataTable pageDt;
        protected DateTime beginDate;

        /// <summary>
        /// Temporary report table name; stays empty until a subclass assigns a generated name.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;//期初数据表
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected string moreFilter = string.Empty;
        /// <summary>
        /// Stock organisation filter value, kept as text so it can be placed directly into SQL.
        /// </summary>
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        //存在无交易次数的数据不显示,存在无交易数量的数据不显示,存在无交易金额的数据不显示
        protected bool isNoHappenNoShow = false;
        protected bool isNoQtyNoShow = false;
        protected bool isNoBalanceNoShow = false;
        protected bool canViewAmount = true;//是否具有金额显示权限

        protected string parentFilter = string.Empty;
        /// <summary>
        /// Accounting period record of the stock organisation; null until a subclass loads it.
        /// </summary>
        protected DynamicObject StkOrgAcctPeriod;
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by organisation id; holds one date per organisation.
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected AppGoodsSumRptPager pagerParm;

        /// <summary>
        /// Pairs each value column with the column holding its decimal places. There are nine value
        /// columns and four precision columns: FQtyDecimal, FPriceQtyDecimal, FPriceDecimal and
        /// FAmountDecimal. Result rows must therefore carry the precision columns for formatting to
        /// apply.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> lstDecimalControlField = new List<DecimalControlField>();
            DecimalControlField decimalField = new DecimalControlField();
            #region 数量相关字段
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FREALQTY";
            lstDecimalControlField.Add(decimalField);

            //辅单位
            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FPriceQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FPRICEQTY";
            lstDecimalControlField.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FAUXUNITQTY";
            lstDecimalControlField.Add(decimalField);
            #endregion

            #region 单价相关字段
            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FPriceDecimal";
            decimalField.ByDecimalControlFieldName = "FPRICE";
            lstDecimalControlField.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FPriceDecimal";
            decimalField.ByDecimalControlFieldName = "FTAXPRICE";
            lstDecimalControlField.Add(decimalField);
            #endregion

            #region 金额相关字段
            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FAmountDecimal";
            decimalField.ByDecimalControlFieldName = "FAMOUNT";
            lstDecimalControlField.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FAmountDecimal";
            decimalField.ByDecimalControlFieldName = "FALLAMOUNT";
            lstDecimalControlField.Add(decimalField);
            #endregion

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FPriceDecimal";
            decimalField.ByDecimalControlFieldName = "FCOSTPRICE";
            lstDecimalControlField.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FAmountDecimal";
            decimalField.ByDecimalControlFieldName = "FCOSTAMOUNT";
            lstDecimalControlField.Add(decimalField);
            // Assignment replaces any precision list already on the report property, so this
            // covers the full set of controlled columns.
            base.ReportProperty.DecimalControlFieldList = lstDecimalControlField;
        }
        /// <summary>
        /// 创建报表标题
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            // Custom filter values are read by key through GetDataByKey or by indexing the
            // DynamicObject directly.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles titles = new ReportTitles();
            // 库存组织 只允许有一个有权限的库存组织
            if (GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                // ToShortDateString formats with the current thread culture, so the title text
                // follows the server's regional settings.
                titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                //物料分组
                titles.AddTitle("FMaterialGroupScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialGroup"], (DynamicObject)customFilter["EndMaterialGroup"]));
                titles.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));
                titles.AddTitle("FStockScope", GetTitleScrope((DynamicObject)customFilter["BeginStockId"], (DynamicObject)customFilter["EndStockId"]));
                titles.AddTitle("FLotNoScope", GetTitleScrope((DynamicObject)customFilter["BeginLotNo"], (DynamicObject)customFilter["EndLotNo"]));
            }
            return titles;
        }
    }
}
