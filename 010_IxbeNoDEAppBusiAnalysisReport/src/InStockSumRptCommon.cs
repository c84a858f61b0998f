/*
 * Extends the receipt report base with summary-report setup. SetDecimalControl tells the report
 * which precision column formats which value column. BuildRptTitle turns the custom filter into
 * title texts for the dates and for the material-group, warehouse and supplier ranges.
 */
using System;
using System.Data;
using System.Transactions;
using System.Collections.Generic;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.ServiceHelper;

using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.SqlBuilder;

using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class InStockSumRptCommon : InStockRptCommon
    {
        /// <summary>
        /// These new fields hide the base fields of the same names. Code in this class and its
        /// subclasses reads these copies, while base methods such as CreateDetailDataTable,
        /// GetRptDetailDataSql and DropTmpTbl still read and write the base tmpFullTbl.
        /// </summary>
        protected new DataTable pageDt;
        protected new DateTime beginDate;
        protected new bool isNoHappenNoShow;
        protected new bool isNoQtyNoShow;
        protected new bool isNoBalanceNoShow;
        protected new DynamicObject StkOrgAcctPeriod;
        protected AppGoodsSumRptPager pagerParm;
        protected new List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
        protected new string tmpRptTbl = string.Empty;
        protected new string tmpListTbl = string.Empty;
        protected new string tmpQcpTbl = string.Empty;
        protected new string tmpFullTbl = string.Empty;
        protected new string moreFilter = string.Empty;
        protected new string stockOrgId = string.Empty;
        protected new string stkOrgIdCollect = string.Empty;
        protected new bool canViewAmount = true;
        protected new string parentFilter = string.Empty;
        protected new Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected new Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        #region 普通方法

        /// <summary>
        /// 设置小数位数控制
        /// </summary>
        protected void SetDecimalControl()
        {
            // 关联小数位控制:根据指定的字段数据格式(数量、金额等)
            List<DecimalControlField> decimalControlList = new List<DecimalControlField>();
            // Each DecimalControlField pairs a precision column (DecimalControlFieldName) with the
            // value column it formats (ByDecimalControlFieldName). Here FBillCount takes its
            // digits from FQtyDecimal.
            DecimalControlField fieldControl = new DecimalControlField();
            fieldControl.DecimalControlFieldName = "FQtyDecimal";
            fieldControl.ByDecimalControlFieldName = "FBillCount";
            decimalControlList.Add(fieldControl);

            fieldControl = new DecimalControlField();
            fieldControl.DecimalControlFieldName = "FAmountDecimal";
            fieldControl.ByDecimalControlFieldName = "FAMOUNT";
            decimalControlList.Add(fieldControl);

            // FAmountDecimal is reused for cost amount, so FAMOUNT and FCOSTAMOUNT show the same
            // number of decimal places on a row.
            fieldControl = new DecimalControlField();
            fieldControl.DecimalControlFieldName = "FAmountDecimal";
            fieldControl.ByDecimalControlFieldName = "FCOSTAMOUNT";
            decimalControlList.Add(fieldControl);

            // The list replaces any earlier DecimalControlFieldList on the report property rather
            // than adding to it.
            base.ReportProperty.DecimalControlFieldList = decimalControlList;
        }

        /// <summary>
        /// 报表抬头
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject objCustom = filter.FilterParameter.CustomFilter;
            ReportTitles result = new ReportTitles();
            // Titles are only added when a stock organization is chosen; otherwise an empty
            // ReportTitles comes back.
            if (GetDataByKey(objCustom, "StockOrgId").Length > 0)
            {
                result.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(objCustom, "BeginDate")).ToShortDateString());
                result.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(objCustom, "EndDate")).ToShortDateString());
                // A null range end is cast to a null DynamicObject, which GetTitleScrope treats as
                // absent, so a range with neither end set shows 全部.
                result.AddTitle("FMaterialGroupScope", GetTitleScrope((DynamicObject)objCustom["BeginMaterialGroup"], (DynamicObject)objCustom["EndMaterialGroup"]));
                result.AddTitle("FStockScope", GetTitleScrope((DynamicObject)objCustom["BeginStockId"], (DynamicObject)objCustom["EndStockId"]));
                result.AddTitle("FSupplierScope", GetTitleScrope((DynamicObject)objCustom["BeginSupplierNo"], (DynamicObject)objCustom["EndSupplierNo"]));
            }
            return result;
        }
        #endregion
    }
}
