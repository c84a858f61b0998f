/*
 * Provides shared groundwork for a cashier detail report service. SetDecimalControl ties the
 * precision of six amount columns to the FAmountDecimal column. BuildRptTitle reads the custom
 * filter object through GetDataByKey and turns each begin/end pair into a header caption with
 * GetTitleScrope. JoinFilterString and GetKsqlDatetime help build KSQL filter text. The protected
 * fields hold report state, and DropTmpTbl deletes the three temporary tables whose names are kept
 * in tmpRptTbl, tmpRptTblA and tmpRptTblB.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Kingdee.BOS;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.App;
using IxbeNo.DE.Core;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.DynamicForm;
using System.Linq;
using IxbeNo.FIN.HS.App.Report;
using System.Data.SqlClient;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class CashierDetailRptCommon_New : SysReportBaseService
    {
        protected DataTable pageDt;

        /// <summary>
        /// A parameterless DateTime constructor gives DateTime.MinValue, so this holds that value
        /// until something assigns it.
        /// </summary>
        protected DateTime beginDate = new DateTime();

        protected bool isNoHappenNoShow;

        protected bool isNoQtyNoShow = false;

        protected bool isNoBalanceNoShow;

        /// <summary>
        /// This name is deleted by DropTmpTbl along with tmpRptTblA and tmpRptTblB. It starts
        /// empty, so the table must be named before DropTmpTbl is called.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        /// <summary>
        /// 临时表A
        /// </summary>
        protected string tmpRptTblA = string.Empty;
        /// <summary>
        /// 临时表B
        /// </summary>
        protected string tmpRptTblB = string.Empty;

        protected string tmpListTbl = string.Empty;

        protected string tmpFullTbl = string.Empty;

        protected string moreFilter = string.Empty;

        protected string stockOrgId = string.Empty;

        protected string stkOrgIdCollect = string.Empty;

        protected bool canViewAmount = true;

        protected string parentFilter = string.Empty;

        /// <summary>
        /// Both dictionaries are created with the object, so they are empty but never null when
        /// first read.
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        protected DynamicObject StkOrgAcctPeriod;
        #region 小数位控制
        protected SendReceiveRptPager pagerParm;
        /// <summary>
        /// 设置金额字段的小数位控制
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry pairs an amount column (ByDecimalControlFieldName) with FAmountDecimal,
            // the column that supplies its number of decimal places. All six columns share that
            // one precision column.
            List<DecimalControlField> decimalFieldList = new List<DecimalControlField>();
            //金额字段的小数点位数按核算金额小数位控制
            DecimalControlField ctrlField = new DecimalControlField();
            ctrlField.ByDecimalControlFieldName = "FBillAmt";
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            decimalFieldList.Add(ctrlField);

            ctrlField = new DecimalControlField();
            ctrlField.ByDecimalControlFieldName = "FActualAmt";
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            decimalFieldList.Add(ctrlField);
          
            ctrlField = new DecimalControlField();
            ctrlField.ByDecimalControlFieldName = "FCredit";
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            decimalFieldList.Add(ctrlField);

            ctrlField = new DecimalControlField();
            ctrlField.ByDecimalControlFieldName = "FInvAmt";
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            decimalFieldList.Add(ctrlField);

            ctrlField = new DecimalControlField();
            ctrlField.ByDecimalControlFieldName = "FBusinessAmt";
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            decimalFieldList.Add(ctrlField);

            ctrlField = new DecimalControlField();
            ctrlField.ByDecimalControlFieldName = "FNoBusinessAmt";
            ctrlField.DecimalControlFieldName = "FAmountDecimal";
            decimalFieldList.Add(ctrlField);

            // This assigns a new list and replaces any list already on ReportProperty, so calling
            // the method again does not add duplicate entries.
            this.ReportProperty.DecimalControlFieldList = decimalFieldList;
        }
        #endregion

        /// <summary>
        ///  收银员报表明细参数显示标题设置
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            // 取过滤条件
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            //组织
            ReportTitles reportTitle = new ReportTitles();

            // Titles are only added when the organization filter has a non-blank value. Otherwise
            // an empty ReportTitles object is returned.
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                // ToShortDateString formats the parsed date with the current culture's short date
                // pattern.
                reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
                reportTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
                // Each begin/end entry is cast to DynamicObject. A null entry passes the cast, and
                // when both ends lack a number the caption falls back to the localized "all" text.
                reportTitle.AddTitle("FBillScope", GetTitleScrope(
                    (DynamicObject)dyFilter["FBeginBillNumber"], (DynamicObject)dyFilter["FEndBillNumber"]));

                reportTitle.AddTitle("FPeriodScope", GetTitleScrope(
                    (DynamicObject)dyFilter["FBeginPeriodId"], (DynamicObject)dyFilter["FEndPeriodId"]));

                reportTitle.AddTitle("FFloorScope", GetTitleScrope(
                    (DynamicObject)dyFilter["FBeginFloorId"], (DynamicObject)dyFilter["FEndFloorId"]));

                reportTitle.AddTitle("FRoomScope", GetTitleScrope(
                    (DynamicObject)dyFilter["FBeginRoomId"], (DynamicObject)dyFilter["FEndRoomId"]));

                reportTitle.AddTitle("FCashierScope", GetTitleScrope(
                    (DynamicObject)dyFilter["FBeginCashierId"], (DynamicObject)dyFilter["FEndCashierId"]));

                reportTitle.AddTitle("FStationScope", GetTitleScrope(
                    (DynamicObject)dyFilter["FBeginStationId"], (DynamicObject)dyFilter["FEndStationId"]));
            }

            return reportTitle;
        }

        /// <summary>
        /// 收银员报表明细获取动态对象值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // This returns an empty string for a null object, a null value or a whitespace-only
            // value. Otherwise it returns the value's ToString() text unchanged, without trimming.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 字段范围标题处理
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string s = string.Empty;
            // Example: from Number 01 with Name A and to Number 05 with Name B gives
            // "01(A)--05(B)". Only the from value gives "01(A)--", and only the to value gives
            // "--05(B)". A blank Name still leaves empty brackets, as in "01()".
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                s = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                s += "--";
                s += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));

            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                s = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                s += "--";

            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                s = "--";
                s += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));

            }
            else { s = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SM); }

            return s;
        }
        /// <summary>
        /// 合并两个过滤条件
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1 , string filter2)
        {
            // If filter1 is empty, filter2 is returned as it is, even when it is also empty.
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            else if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            else 
            {
                //用()把OR包起来，防止OR把筛选条件带出去
                return string.Format("{0} \n AND ({1})", filter1, filter2);
            }
        }

        /// <summary>
        /// 将日期格式转换成ksql格式
        /// </summary>
        /// <param name="dateTime">需转换数据</param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // This produces the KSQL timestamp escape {ts 'yyyy-MM-dd HH:mm:ss'} on a 24-hour
            // clock. Fractions of a second are dropped, so two times within the same second give
            // the same text.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }



        /// <summary>
        /// 根据过滤参数设置属性基类实现
        /// </summary>
        /// <param name="filter"></param>
        protected virtual void SetFilter(IRptParams filter)
        {

        }

        /// <summary>
        /// 删除公共临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // All three temporary table names are passed to DeleteTemporaryTableName in a single
            // call. Their values are not checked here first.
            IDBService service = ServiceHelper.GetService<IDBService>();
            service.DeleteTemporaryTableName(this.Context, new string[] {
                            tmpRptTbl,tmpRptTblA,tmpRptTblB});
        }
    }
}
