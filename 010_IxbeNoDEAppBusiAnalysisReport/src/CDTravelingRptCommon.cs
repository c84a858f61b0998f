/*
 * Base for report services built on SysReportBaseService. It keeps protected state that subclasses
 * fill in: temporary table names, filter text, organization and date data, display flags and a
 * pager object. SetDecimalControl registers precision fields for the quantity, price and amount
 * columns on ReportProperty. BuildRptTitle reads the custom filter through GetDataByKey and
 * GetTitleScrope to build header titles. JoinFilterString and GetKsqlDatetime build pieces of
 * query text. DropTmpTbl hands the report temporary table back to the database service, so
 * tmpRptTbl must hold a name before it is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using IxbeNo.FIN.Core;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 往来游离类
    /// </summary>
    public class CDTravelingRptCommon : SysReportBaseService
    {
        protected DataTable pageDt;

        /// <summary>
        /// Created empty with the object, so a loop over it before anything is added does nothing.
        /// </summary>
        protected List<RptDetail.AbstractBADetailGetData> lstRptBill = new List<RptDetail.AbstractBADetailGetData>();

        /// <summary>
        /// The temporary table names start as empty strings and nothing in this class assigns them.
        /// DropTmpTbl passes only tmpRptTbl, so a subclass must set it before that call.
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        protected string tmpListTbl = string.Empty;

        protected string tmpQcpTbl = string.Empty;

        protected string tmpFullTbl = string.Empty;

        protected DateTime beginDate;

        protected string moreFilter = string.Empty;

        protected string stockOrgId = string.Empty;

        protected string stkOrgIdCollect = string.Empty;

        /// <summary>
        /// These three flags start false, as bool fields do, and this class neither reads nor sets
        /// them.
        /// </summary>
        protected bool isNoHappenNoShow;

        protected bool isNoQtyNoShow;

        protected bool isNoBalanceNoShow;

        /// <summary>
        /// Starts true, so amounts count as viewable unless later code sets it to false.
        /// </summary>
        protected bool canViewAmount = true;

        protected DynamicObject StkOrgAcctPeriod;

        protected string parentFilter = string.Empty;

        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        /// <summary>
        /// Created empty; keys are long values, unlike the string ids held in stockOrgId and
        /// stkOrgIdCollect.
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        protected AppGoodsSumRptPager pagerParm;


        /// <summary>
        /// Builds one DecimalControlField per numeric report column and assigns the whole list to
        /// ReportProperty.DecimalControlFieldList, replacing any earlier list. Quantities and
        /// auxiliary quantities point to FQtyDecimal, prices to FPriceDecimal and amounts to
        /// FAmountDecimal. Each group (opening, receipts, issues, adjustments, closing, cumulative
        /// receipts and cumulative issues) lists quantity, auxiliary quantity, price and amount,
        /// and the opening group adds cost price and cost amount. A column added to the report gets
        /// no precision entry until a matching block is added here.
        /// </summary>
        protected void SetDecimalControl()
        {
            var dcList = new List<DecimalControlField>();
            var dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FCDOQTY";//期初数量
            dcList.Add(dcLess);
            // The variable is reused, so each block must create a new instance first. Without
            // that, the list would hold one object several times, all carrying the last names set.
            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FCDOAUXQTY";//期初数量
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FPriceDecimal";
            dcLess.ByDecimalControlFieldName = "FCDOPRICE";//期初单价
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FAmountDecimal";
            dcLess.ByDecimalControlFieldName = "FCDOAMOUNT";//期初金额
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FPriceDecimal";
            dcLess.ByDecimalControlFieldName = "FCDOCOSTPRICE";//期初成本价
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FAmountDecimal";
            dcLess.ByDecimalControlFieldName = "FCDOCOSTAMOUNT";//期初成本额
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FRECQTY";//本期收入数量 
            dcList.Add(dcLess);
            
            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FRECAUXQTY";//本期收入数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FPriceDecimal";
            dcLess.ByDecimalControlFieldName = "FRECPRICE";//本期收入单价 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FAmountDecimal";
            dcLess.ByDecimalControlFieldName = "FRECAMOUNT";//本期收入金额
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FCDUQTY";//本期发出数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FCDUAUXQTY";//本期发出数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FPriceDecimal";
            dcLess.ByDecimalControlFieldName = "FCDUPRICE";//本期发出单价 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FAmountDecimal";
            dcLess.ByDecimalControlFieldName = "FCDUAMOUNT";//本期发出金额
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FSRQTY";//本期调整数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FSRAUXQTY";//本期调整数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FPriceDecimal";
            dcLess.ByDecimalControlFieldName = "FSRPRICE";//本期调整单价 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FAmountDecimal";
            dcLess.ByDecimalControlFieldName = "FSRAMOUNT";//本期调整金额
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FCDRQTY";//期末数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FCDRAUXQTY";//期末数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FPriceDecimal";
            dcLess.ByDecimalControlFieldName = "FCDRPRICE";//期末单价 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FAmountDecimal";
            dcLess.ByDecimalControlFieldName = "FCDRAMOUNT";//期末金额
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FRECUQTY";//累计收入数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FRECUAUXQTY";//累计收入数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FPriceDecimal";
            dcLess.ByDecimalControlFieldName = "FRECUPRICE";//累计收入单价 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FAmountDecimal";
            dcLess.ByDecimalControlFieldName = "FRECUAMOUNT";//累计收入金额
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FRETUQTY";//累计发出数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FQtyDecimal";
            dcLess.ByDecimalControlFieldName = "FRETUAUXQTY";//累计发出数量 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FPriceDecimal";
            dcLess.ByDecimalControlFieldName = "FRETUPRICE";//累计发出单价 
            dcList.Add(dcLess);

            dcLess = new DecimalControlField();
            dcLess.DecimalControlFieldName = "FAmountDecimal";
            dcLess.ByDecimalControlFieldName = "FRETUAMOUNT";//累计发出金额
            dcList.Add(dcLess);


            // All 30 entries are assigned in one step, after the list is complete.
            this.ReportProperty.DecimalControlFieldList = dcList;
        }
        /// <summary>
        /// 构建报表标题
        /// </summary>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject custFilter = filter.FilterParameter.CustomFilter;
            ReportTitles rt = new ReportTitles();
            // Titles are added only when CDOrgId is non-blank. Otherwise an empty ReportTitles is
            // returned and the header shows no dates or ranges.
            if (GetDataByKey(custFilter, "CDOrgId").Length > 0)
            {
                // ToShortDateString uses the current culture's short date pattern and drops the
                // time part.
                rt.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(custFilter, "BeginDate")).ToShortDateString());
                rt.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(custFilter, "EndDate")).ToShortDateString());
                // The casts require these filter values to be DynamicObject or null;
                // GetTitleScrope treats a null side as empty.
                rt.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)custFilter["BeginMaterialId"],
                        (DynamicObject)custFilter["EndMaterialId"]));
                // The two bill numbers are joined by a single hyphen even when one is blank. A
                // begin of "A01" with no end gives "A01-", and both blank give "-".
                rt.AddTitle("FBillNoScope", GetDataByKey(custFilter, "BeginBillNo").ToString() + "-" + GetDataByKey(custFilter, "EndBillNo").ToString());
            }
            return rt;
        }

        /// <summary>
        /// 根据指定key返回状态为有效的DynamicObject某个属性值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null object, a null value, or text that is empty or whitespace all return
            // string.Empty, so callers can test Length > 0 without null checks. Non-blank text
            // comes back untrimmed.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 编码(名称)--编码(名称) or 编码(名称)--  or --编码(名称) 
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
            // Picks one of four forms by which side has a non-blank Number. Both sides give
            // "M01(Bolt)--M09(Nut)", only the start gives "M01(Bolt)--", only the end gives
            // "--M09(Nut)", and neither gives 全部. A missing Name leaves empty parentheses, as in
            // "M01()", and a Name without a Number is ignored.
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = "全部";
            }

            return result;
        }
        /// <summary>
        /// 连接两个查询条件字符串filter1 AND (filter2)
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // If one side is empty, the other is returned unchanged; when both are empty, filter2
            // comes back as passed. Otherwise "A=1" and "B=2" become "A=1 \n AND (B=2)". Only
            // filter2 gets parentheses, so a filter1 that contains OR must already be
            // parenthesized by the caller to keep its meaning.
            if (StringUtils.IsEmpty(filter1))
                return filter2;

            if (StringUtils.IsEmpty(filter2))
                return filter1;

            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }
        /// <summary>
        /// 获取系统中支持的sql日期格式
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Wraps the value in the ODBC timestamp escape {ts '...'} using a 24-hour clock and
            // whole seconds, so fractions of a second are lost. For example, 2:07:09 PM is written
            // with the time 14:07:09.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }
        protected void DropTmpTbl()
        {
            // Only the name in tmpRptTbl goes to DeleteTemporaryTableName; tmpListTbl, tmpQcpTbl
            // and tmpFullTbl are not passed here.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(this.Context, new[] { tmpRptTbl });
        }
    }
}
