/*
 * Shared base for a room-business summary report on the Kingdee BOS report service. It registers
 * which amount and price columns take their decimal precision from which precision fields. It
 * builds header titles from the custom filter, and offers helpers to read filter values, join SQL
 * filter fragments and format KSQL timestamps. The protected fields hold temp table names, filter
 * text and display flags for derived code to fill. DropTmpTbl releases only tmpRptTbl, so it has
 * an effect only after derived code has stored a table name there.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// SetFilter is an empty virtual hook, so filter parsing happens only in a derived class that
    /// overrides it.
    /// </summary>
    public class RoomBusinessSummaryRptCommon_New : SysReportBaseService
    {
        /// <summary>
        /// Of the four temp table names, only tmpRptTbl is passed to DropTmpTbl.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;


        protected DataTable pageDt;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;
        protected string parentFilter = string.Empty;

        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected DateTime beginDate;
        protected bool isNoHappenNoShow = false;
        protected bool isNoQtyNoShow = false;
        protected bool isNoBalanceNoShow = false;

        protected DynamicObject StkOrgAcctPeriod;
        protected SendReceiveRptPager pagerParm;

        /// <summary>
        /// Each entry pairs a displayed column (ByDecimalControlFieldName) with the column that
        /// holds its precision. FDiscPrice takes FPriceDecimal and every other column takes
        /// FAmountDecimal.
        /// </summary>
        protected void SetDecimalControl()
        {
            // 把小数点控制字段交给基类统一设置
            List<DecimalControlField> listDecimalControlField = new List<DecimalControlField>
            {
                new DecimalControlField { ByDecimalControlFieldName = "FFoodAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FTotalAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FTotalAmtCap", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FServAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FRoomAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FDiscPrice", DecimalControlFieldName = "FPriceDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FDiscPerAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FDiscCoupon", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FDiscCouponAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FCap", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FBillAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FActualAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FCredit", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FIncome", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FCashAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FInvAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FBusinessAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FNoBusinessAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FAverageAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FSingleAmt", DecimalControlFieldName = "FAmountDecimal" },
                new DecimalControlField { ByDecimalControlFieldName = "FAttendance", DecimalControlFieldName = "FAmountDecimal" }
            };
            // Assigning the property replaces any list set earlier instead of appending to it.
            this.ReportProperty.DecimalControlFieldList = listDecimalControlField;
        }



        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            var customFilterOption = filter.FilterParameter.CustomFilter;
            ReportTitles rptTitle = new ReportTitles();
            // Titles are added only when an organization is chosen; without FOrgId an empty
            // ReportTitles is returned.
            if (GetDataByKey(customFilterOption, "FOrgId").Length > 0)
            {
                // GetDataByKey returns an empty string for a missing date, and Convert.ToDateTime
                // on an empty string throws FormatException, so both dates must be set whenever
                // FOrgId is.
                rptTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilterOption, "FBeginDate")).ToShortDateString());
                rptTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilterOption, "FEndDate")).ToShortDateString());
                rptTitle.AddTitle("FPeriodScope", GetTitleScrope((DynamicObject)customFilterOption["FBeginPeriodId"], (DynamicObject)customFilterOption["FEndPeriodId"], "Number", "Name"));
                rptTitle.AddTitle("FFloorScope", GetTitleScrope((DynamicObject)customFilterOption["FBeginFloorId"], (DynamicObject)customFilterOption["FEndFloorId"], "Number", "Name"));
                rptTitle.AddTitle("FRoomTypeScope", GetTitleScrope((DynamicObject)customFilterOption["FBeginRoomTypeId"], (DynamicObject)customFilterOption["FEndRoomTypeId"], "Number", "Name"));
                rptTitle.AddTitle("FRoomScope", GetTitleScrope((DynamicObject)customFilterOption["FBeginRoomId"], (DynamicObject)customFilterOption["FEndRoomId"], "Number", "Name"));
                // Replace substitutes every "ALL" substring with the localized text for "all",
                // while any other status value is shown as stored.
                rptTitle.AddTitle("FBillStatus", (GetDataByKey(customFilterOption, "FBillStatus").ToString()).Replace("ALL", ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM)));//单据状态
            }
            return rptTitle;
        }


        /// <summary>
        /// Returns an empty string when the object is null, the value is null, or its text is blank
        /// or whitespace, so callers can test Length &gt; 0 instead of checking for null.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                return dy[key].ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Builds "number(name)" for each end of a range. For example, from F01/Lobby and to
        /// F05/Top gives "F01(Lobby)--F05(Top)". From alone gives "F01(Lobby)--", to alone gives
        /// "--F05(Top)", and neither gives the localized "all" text. An empty name still yields
        /// "F01()".
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to, string number = "Number", string name = "Name")
        {
            string title = string.Empty;
            if (GetDataByKey(from, number).Length > 0 && GetDataByKey(to, number).Length > 0)
            {
                title = string.Format("{0}({1})", GetDataByKey(from, number), GetDataByKey(from, name));
                title += "--";
                title += string.Format("{0}({1})", GetDataByKey(to, number), GetDataByKey(to, name));
            }
            else if (GetDataByKey(from, number).Length > 0)
            {
                title = string.Format("{0}({1})", GetDataByKey(from, number), GetDataByKey(from, name));
                title += "--";
            }
            else if (GetDataByKey(to, number).Length > 0)
            {
                title = "--";
                title += string.Format("{0}({1})", GetDataByKey(to, number), GetDataByKey(to, name));
            }
            else
            {
                title = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM);
            }
            return title;
        }

        /// <summary>
        /// Example: "A=1" and "B=2" give "A=1 \n AND (B=2)". Only the second fragment is
        /// parenthesized, so a first fragment containing OR must bring its own parentheses to keep
        /// its meaning. If either fragment is empty, the other is returned unchanged.
        /// </summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
            if (StringUtils.IsEmpty(filter1))
                return filter2;
            if (StringUtils.IsEmpty(filter2))
                return filter1;
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// Produces a {ts '...'} timestamp literal for embedding in KSQL text; milliseconds are
        /// dropped by the format.
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        protected virtual void SetFilter(IRptParams filter)
        {
        }

        /// <summary>
        /// Deletes the report's temporary table by name through the platform database service.
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dBService = ServiceHelper.GetService<IDBService>();
            // Only tmpRptTbl is released here; the other temp table name fields are not passed.
            dBService.DeleteTemporaryTableName(this.Context, new string[] { this.tmpRptTbl });
        }
    }
}
