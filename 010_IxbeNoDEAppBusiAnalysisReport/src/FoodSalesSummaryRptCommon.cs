/*
 * Shared base for a food sales summary report built on the platform's report service. It turns the
 * custom filter's begin/end base-data pairs into header titles and formats dates as KSQL timestamp
 * literals. It joins SQL filter fragments, binds quantity, price and amount columns to their
 * decimal-place columns, and drops the report temp table. The protected fields hold temp-table
 * names, filter strings, flags and caches for use across a report run. SetFilter is virtual and
 * empty here, so any filter parsing comes from an override.
 */
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    using Kingdee.BOS.App;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.Contracts.Report;
    using Kingdee.BOS.Core.Report;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Resource;
    using Kingdee.BOS.Util;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class FoodSalesSummaryRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Temp-table names start empty; of these, DropTmpTbl releases only tmpRptTbl.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;
        protected string parentFilter = string.Empty;
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected DataTable pageDt;
        protected DateTime beginDate;
        protected bool isNoHappenNoShow;
        protected bool isNoQtyNoShow;
        protected bool isNoBalanceNoShow;
        protected DynamicObject StkOrgAcctPeriod;
        protected SendReceiveRptPager pagerParm;

        /// <summary>
        /// Titles are added only when FOrgId has a non-blank value; otherwise an empty ReportTitles
        /// is returned.
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles titles = new ReportTitles();
            if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // Dates are parsed from the filter value's string form and shown in the current
                // culture's short-date form.
                titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                // Each scope title comes from a Begin/End pair of base-data objects;
                // GetTitleScrope copes with either end being null.
                titles.AddTitle("FPeriodScope", this.GetTitleScrope((DynamicObject) customFilter["FBeginPeriodId"], (DynamicObject) customFilter["FEndPeriodId"]));
                titles.AddTitle("FFloorScope", this.GetTitleScrope((DynamicObject) customFilter["FBeginFloorId"], (DynamicObject) customFilter["FEndFloorId"]));
                titles.AddTitle("FRoomScope", this.GetTitleScrope((DynamicObject) customFilter["FBeginRoomId"], (DynamicObject) customFilter["FEndRoomId"]));
                titles.AddTitle("FFoodDeptScope", this.GetTitleScrope((DynamicObject) customFilter["FBeginFoodDeptId"], (DynamicObject) customFilter["FEndFoodDeptId"]));
                titles.AddTitle("FFoodKindScope", this.GetTitleScrope((DynamicObject) customFilter["FBeginFoodKindId"], (DynamicObject) customFilter["FEndFoodKindId"]));
                titles.AddTitle("FFoodGroupScope", this.GetTitleScrope((DynamicObject) customFilter["FBeginFoodGroupId"], (DynamicObject) customFilter["FEndFoodGroupId"]));
                titles.AddTitle("FFoodScope", this.GetTitleScrope((DynamicObject) customFilter["FBeginFoodId"], (DynamicObject) customFilter["FEndFoodId"]));
            }
            return titles;
        }

        /// <summary>
        /// A null object, a null value or a whitespace-only value all give an empty string, so
        /// callers test Length &gt; 0 rather than null.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            return ((dy != null) && ((dy[key] != null) && !string.IsNullOrWhiteSpace(dy[key].ToString()))) ? dy[key].ToString() : string.Empty;
        }

        /// <summary>
        /// Produces a KSQL/ODBC escape literal of the form {ts 'yyyy-MM-dd HH:mm:ss'}; fractional
        /// seconds are dropped.
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return ("{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}");
        }

        /// <summary>
        /// Presence is decided by Number alone; Name is appended in parentheses even when blank.
        /// Example: from Number 01 Name A, to Number 02 Name B gives "01(A)--02(B)". With only from
        /// set, it gives "01(A)--". With only to set, it gives "--02(B)". With neither set, it
        /// returns the localized resource string.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string str = string.Empty;
            if ((this.GetDataByKey(from, "Number").Length > 0) && (this.GetDataByKey(to, "Number").Length > 0))
            {
                str = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                str = str + "--";
                return (str + string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name")));
            }
            if (this.GetDataByKey(from, "Number").Length > 0)
            {
                str = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                str = str + "--";
                return str;
            }
            if (this.GetDataByKey(to, "Number").Length > 0)
            {
                str = "--";
                return (str + string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name")));
            }
            return ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BD, new object[0]);
        }

        /// <summary>
        /// If one side is empty, the other is returned unchanged. Otherwise only the second
        /// fragment is wrapped in parentheses. Example: "a=1" and "b=2 OR c=3" give "a=1 \n AND
        /// (b=2 OR c=3)". A first fragment containing OR therefore has to arrive already
        /// parenthesized to keep its meaning.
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
        /// Each entry ties a display column to the column holding its decimal-place count. Five
        /// quantity columns share FQtyDecimal, FAvgPrice uses FPriceDecimal, and eight amount
        /// columns share FAmountDecimal.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> list = new List<DecimalControlField>();
            DecimalControlField item = new DecimalControlField {
                ByDecimalControlFieldName = "FQty",
                DecimalControlFieldName = "FQtyDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FCancelQty",
                DecimalControlFieldName = "FQtyDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FSalesQty",
                DecimalControlFieldName = "FQtyDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FFreeQty",
                DecimalControlFieldName = "FQtyDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FNetSalesQty",
                DecimalControlFieldName = "FQtyDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FAvgPrice",
                DecimalControlFieldName = "FPriceDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FAmt",
                DecimalControlFieldName = "FAmountDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FCancelAmt",
                DecimalControlFieldName = "FAmountDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FSalesAmt",
                DecimalControlFieldName = "FAmountDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FFreeAmt",
                DecimalControlFieldName = "FAmountDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FSchemeDeductedAmt",
                DecimalControlFieldName = "FAmountDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FNetSalesAmt",
                DecimalControlFieldName = "FAmountDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FDiscAmt",
                DecimalControlFieldName = "FAmountDecimal"
            };
            list.Add(item);
            item = new DecimalControlField {
                ByDecimalControlFieldName = "FAfterDiscAmt",
                DecimalControlFieldName = "FAmountDecimal"
            };
            list.Add(item);
            // Assigning the list replaces any list already set on ReportProperty rather than
            // adding to it.
            base.ReportProperty.DecimalControlFieldList = list;
        }

        /// <summary>
        /// Does nothing in this class; filter handling takes effect only through an override.
        /// </summary>
        protected virtual void SetFilter(IRptParams filter)
        {
        }

        /// <summary>
        /// Only tmpRptTbl is passed to the platform database service for deletion under the current
        /// context; the list, initial-balance and full temp names are not released here.
        /// </summary>
        protected void DropTmpTbl()
        {
            ServiceHelper.GetService<IDBService>().DeleteTemporaryTableName(base.Context, new string[] { this.tmpRptTbl });
        }
    }
}
