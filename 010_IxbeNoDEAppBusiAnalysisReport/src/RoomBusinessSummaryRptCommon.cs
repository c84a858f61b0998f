/*
 * A shared base for a hotel room business summary report service. It holds state that derived
 * report services fill in, such as temporary table names, filter text, dates and display flags. It
 * also supplies helpers: one registers decimal precision for the report's amount and price
 * columns, and others build the report header titles from the custom filter object and format
 * range text. Further helpers join SQL filter fragments and render dates as timestamp literals.
 * SetFilter is an empty virtual hook, and DropTmpTbl removes the temporary table named in
 * tmpRptTbl once a report run is finished.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.JSON;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.FIN.Core;
using IxbeNo.SCM.App;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{

    /// <summary>
    /// 酒店分析-客房经营汇总表服务端
    /// </summary>
    public class RoomBusinessSummaryRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Name of the temporary report table, which DropTmpTbl later deletes; it stays empty until
        /// a derived service assigns it.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected DataTable pageDt;
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected DateTime beginDate;
        /// <summary>
        /// Starts as true, so amounts are visible unless a derived service clears the flag.
        /// </summary>
        protected bool canViewAmount = true;
        protected Boolean isNoHappenNoShow;
        protected Boolean isNoQtyNoShow;
        protected Boolean isNoBalanceNoShow;
        protected Dictionary<String, String> dctMtrlAuxVal = new Dictionary<string, string>();
        protected DynamicObject StkOrgAcctPeriod;
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected string parentFilter = string.Empty;
        protected SendReceiveRptPager pagerParm;

        /// <summary>
        /// 设置币别、小数精度等控制字段
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry ties a displayed column to the column holding its precision; FDiscPrice
            // alone uses FPriceDecimal, and every other column listed uses FAmountDecimal.
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FFoodAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FTotalAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FTotalAmtCap";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FServAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FRoomAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FDiscPrice";
            df.DecimalControlFieldName = "FPriceDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FDiscPerAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FDiscCoupon";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FDiscCouponAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FCap";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FBillAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FActualAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FCredit";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FIncome";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FCashAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FInvAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FBusinessAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FNoBusinessAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FAverageAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FSingleAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FAttendance";
            df.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(df);

            // Assigning replaces any list already on ReportProperty instead of adding to it, so
            // columns registered elsewhere before this call are dropped.
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        /// <summary>
        /// 报表标题头部赋值
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject objCustom = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();

            // Titles are filled only when FOrgId holds a non-blank value; without an organization
            // the method returns an empty ReportTitles.
            if (GetDataByKey(objCustom, "FOrgId").Length > 0)
            {
                // FBeginDate and FEndDate must both be set whenever FOrgId is set, because
                // GetDataByKey returns an empty string for a blank value and Convert.ToDateTime
                // throws a FormatException on an empty string.
                title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(objCustom, "FBeginDate")).ToShortDateString());
                title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(objCustom, "FEndDate")).ToShortDateString());

                // Passes the same field names the helper uses by default, so period ranges render
                // as "number(name)" like the floor, room type and room ranges below.
                title.AddTitle("FPeriodScope", GetTitleScrope((DynamicObject)objCustom["FBeginPeriodId"], (DynamicObject)objCustom["FEndPeriodId"], "Number", "Name"));

                title.AddTitle("FFloorScope", GetTitleScrope((DynamicObject)objCustom["FBeginFloorId"], (DynamicObject)objCustom["FEndFloorId"]));

                title.AddTitle("FRoomTypeScope", GetTitleScrope((DynamicObject)objCustom["FBeginRoomTypeId"], (DynamicObject)objCustom["FEndRoomTypeId"]));

                title.AddTitle("FRoomScope", GetTitleScrope((DynamicObject)objCustom["FBeginRoomId"], (DynamicObject)objCustom["FEndRoomId"]));

                // Replaces the literal value "ALL" with the localized text for "all"; any other
                // status value is shown unchanged.
                title.AddTitle("FBillStatus", GetDataByKey(objCustom, "FBillStatus").ToString().Replace("ALL", ResManager.LoadKDString("全部", "016053000000042", Kingdee.BOS.Resource.SubSystemType.SCMA)));

            }

            return title;
        }

        /// <summary>
        /// Returns an empty string when the object is null, the value is null, or the value is
        /// blank or whitespace, so callers can test only for Length &gt; 0.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString())) return dy[key].ToString();
            return string.Empty;
        }

        /// <summary>
        /// 加载过滤范围
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to, string number = "Number", string name = "Name")
        {
            // Example: from F01 named East and to F09 named West gives "F01(East)--F09(West)";
            // from F01 alone gives "F01(East)--"; to F09 alone gives "--F09(West)". A missing name
            // leaves the brackets empty, as in "F01()".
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
                // With neither end set, the range is shown as the localized text for "all".
                title = ResManager.LoadKDString("全部", "016053000000042", Kingdee.BOS.Resource.SubSystemType.SCMA);
            }

            return title;
        }

        protected string JoinFilterString(string filter1, string filter2)
        {
            // When one fragment is empty, the other is returned unchanged, so joining two empty
            // filters gives filter2.
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            // Example: "A=1" and "B=2" give "A=1 \n AND (B=2)". Only filter2 is wrapped in
            // parentheses, so a caller whose filter1 contains OR must bracket it beforehand.
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }
        /// <summary>
        /// 根据datetime返回转化后的字符串，SQL Server  {ts '2018-01-30 17:58:03'}
        /// </summary>
        /// <param name="dateTime">时间</param>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // The 24-hour HH keeps afternoon times distinct, and the format stops at seconds, so
            // any milliseconds are dropped; for example 30 Jan 2018 17:58:03.250 becomes {ts
            // '2018-01-30 17:58:03'}.
            return "{ts '" + dateTime.ToString(@"yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        ///  设置过滤字段
        /// </summary>
        protected virtual void SetFilter(IRptParams filter)
        {
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            //删除临时表
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // Deletes only the table named in tmpRptTbl; any other temporary table names held in
            // the fields are left for the derived service to handle.
            dbService.DeleteTemporaryTableName(this.Context, new[] { tmpRptTbl });
        }



    }
}
