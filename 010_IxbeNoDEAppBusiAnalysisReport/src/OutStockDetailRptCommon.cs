/*
 * Serves as a shared base for outbound stock detail reports. It holds the state its subclasses
 * fill and read: temporary table names, filter text, organization and date maps, paging data and
 * display flags. It adds two helpers. SetDecimalControl tells the report which precision field
 * governs each quantity, price and amount column. BuildRptTitle fills the report titles from the
 * custom filter when a stock organization has been chosen.
 */
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    using Kingdee.BOS;
    using Kingdee.BOS.App;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Bill;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Metadata.ConvertElement;
    using Kingdee.BOS.Core.Metadata.EntityElement;
    using Kingdee.BOS.Core.Report;
    using Kingdee.BOS.JSON;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.Util;
    using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// Values that GetDataByKey and GetTitleScrope work on are reached through base.
    /// </summary>
    public class OutStockDetailRptCommon : OutStockRptCommon
    {
        /// <summary>
        /// 变量
        /// </summary>
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
        /// <summary>
        /// Temporary table names start empty and are set by the subclasses that create those
        /// tables.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        //月初余额表
        protected string tmpFullTbl = string.Empty;
        //月报全字段临时表
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        //简易查询传入库存组织
        protected string stkOrgIdCollect = string.Empty;
        //根据简易列表上得组织和简易查询传入库存组织一起生成
        protected bool canViewAmount = true;
        //是否有查看成本的权限
        protected string parentFilter = string.Empty;
        //父报表刷选条件
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        /// <summary>
        /// The map is keyed by a long organization id and holds one DateTime per key.
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected DataTable pageDt;
        protected DateTime beginDate;
        protected bool isNoHappenNoShow;
        //不显示无发生额
        protected bool isNoQtyNoShow;
        //不显示零余额
        protected bool isNoBalanceNoShow;
        //不显示零余额
        protected DynamicObject StkOrgAcctPeriod;
        //库存组织会计核算体系


        protected AppGoodsSumRptPager pagerParm;

        /// <summary>
        /// Each entry pairs a precision field with a value column. FREALQTY and FAUXUNITQTY follow
        /// FQtyDecimal, FPRICE and FCOSTPRICE follow FPriceDecimal, and FAMOUNT and FCOSTAMOUNT
        /// follow FAmountDecimal.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> list = new List<DecimalControlField>();
            DecimalControlField item = new DecimalControlField
            {
                DecimalControlFieldName = "FQtyDecimal",
                ByDecimalControlFieldName = "FREALQTY"
            };
            list.Add(item);
            // The variable item is reassigned to a new object only after the previous one is
            // added, so the list ends with six distinct entries.
            item = new DecimalControlField
            {
                DecimalControlFieldName = "FQtyDecimal",
                ByDecimalControlFieldName = "FAUXUNITQTY"
            };
            list.Add(item);
            item = new DecimalControlField
            {
                DecimalControlFieldName = "FPriceDecimal",
                ByDecimalControlFieldName = "FPRICE"
            };
            list.Add(item);
            item = new DecimalControlField
            {
                DecimalControlFieldName = "FAmountDecimal",
                ByDecimalControlFieldName = "FAMOUNT"
            };
            list.Add(item);
            item = new DecimalControlField
            {
                DecimalControlFieldName = "FPriceDecimal",
                ByDecimalControlFieldName = "FCOSTPRICE"
            };
            list.Add(item);
            item = new DecimalControlField
            {
                DecimalControlFieldName = "FAmountDecimal",
                ByDecimalControlFieldName = "FCOSTAMOUNT"
            };
            list.Add(item);
            // Assigning the list replaces any list set before on ReportProperty.
            base.ReportProperty.DecimalControlFieldList = list;
        }

        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles titles = new ReportTitles();
            // With no stock org, the empty ReportTitles is returned and no range titles appear.
            if (base.GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                // Dates are formatted with ToShortDateString in the current culture.
                titles.AddTitle("FBeginDate", Convert.ToDateTime(base.GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(base.GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                // Each range title comes from a begin and end pair. The casts require each filter
                // value to be a DynamicObject or null.
                titles.AddTitle("FMaterialGroupScope", base.GetTitleScrope((DynamicObject)customFilter["BeginMaterialGroup"], (DynamicObject)customFilter["EndMaterialGroup"]));
                titles.AddTitle("FMaterialScope", base.GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));
                titles.AddTitle("FStockScope", base.GetTitleScrope((DynamicObject)customFilter["BeginStockId"], (DynamicObject)customFilter["EndStockId"]));
                titles.AddTitle("FLotNoScope", base.GetTitleScrope((DynamicObject)customFilter["BeginLotNo"], (DynamicObject)customFilter["EndLotNo"]));
            }
            return titles;
        }
    }
}
