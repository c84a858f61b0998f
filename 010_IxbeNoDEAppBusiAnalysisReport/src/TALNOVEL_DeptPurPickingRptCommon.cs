/*
 * Supplies shared helpers and state for the department direct-transfer and picking report service.
 * SetDecimalControl registers which precision column governs each quantity and price column.
 * BuildRptTitle turns the custom filter into header titles for the date range and the material,
 * purchaser and supplier ranges. Every filter read goes through GetDataByKey, which turns null or
 * blank values into an empty string, and GetTitleScrope builds each range label from it.
 * GetKsqlDatetime renders a DateTime as a KSQL timestamp literal, and the protected fields carry
 * table names, filter text, organization data, display flags and the current page for derived
 * classes.
 */
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 部门直拨及领料报表(通用版)
    /// </summary>
    public class TALNOVEL_DeptPurPickingRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Each DecimalControlField pairs a result column (ByDecimalControlFieldName) with the
        /// column that supplies its decimal places (DecimalControlFieldName). FREALQTY follows
        /// FQtyDecimal, while the four price columns FMAXPRICE, FAVPRICE, FLOWESTPRICE and
        /// FNEWESTPRICE all follow FAmountDecimal.
        /// </summary>
        protected void SetDecimalControl()
        {
            //本期的保留小数位数
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";//采购日期本数精度
            decimalControlField.ByDecimalControlFieldName = "FREALQTY";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";//采购日期本金额精度
            decimalControlField.ByDecimalControlFieldName = "FMAXPRICE";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";//移动平均价精度
            decimalControlField.ByDecimalControlFieldName = "FAVPRICE";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";//最低价精度
            decimalControlField.ByDecimalControlFieldName = "FLOWESTPRICE";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";//最新金额精度
            decimalControlField.ByDecimalControlFieldName = "FNEWESTPRICE";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            // Assigning the list replaces whatever precision list ReportProperty held before, so
            // every column that needs precision must be added above.
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        /// <summary>
        /// 处理标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitles = new ReportTitles();
            // Titles are produced only when PurchaseOrgId has a non-blank value; otherwise an
            // empty ReportTitles is returned and no header field is filled.
            if (GetDataByKey(customFilter, "PurchaseOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "BeginDate")))
                {
                    // Convert.ToDateTime parses the stored text and ToShortDateString formats it
                    // in the current culture, so the header shows only the date part.
                    reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                }
                else
                {
                    // A blank title is still added when no begin date is set, so FBeginDate always
                    // gets an entry once an organization is chosen; FEndDate below follows the
                    // same rule.
                    reportTitles.AddTitle("FBeginDate", "");
                }

                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "EndDate")))
                {
                    reportTitles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                }
                else
                {
                    reportTitles.AddTitle("FEndDate", "");
                }
                // Each range reads a begin and an end base-data object. A null filter value casts
                // to null and GetDataByKey treats it as blank, which gives the 全部 label; a value
                // that is not a DynamicObject would throw InvalidCastException.
                reportTitles.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));
                reportTitles.AddTitle("FPurchaserScope", GetTitleScrope(
                    (DynamicObject)customFilter["BeginPurchaser"], (DynamicObject)customFilter["EndPurchaser"]));
                reportTitles.AddTitle("FSupplierScope", GetTitleScrope(
                    (DynamicObject)customFilter["BeginSupplierId"], (DynamicObject)customFilter["EndSupplierId"]));
            }
            return reportTitles;
        }

        /// <summary>
        /// 日期数据库表达式
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Wraps the value in the {ts '...'} escape form with a 24-hour clock, so a value at
            // half past two in the afternoon ends in 14:30:00 and the text can be embedded
            // directly in a KSQL condition.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 根据取数名取值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the field's ToString text unchanged when the object and the field value
            // exist and are not blank. A null object, a null value or whitespace-only text all
            // yield string.Empty, which is why callers test Length > 0 instead of null.
            if (dy !=null && dy[key]!=null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 报表页面过滤条件过滤范围显示
        /// </summary>
        /// <param name="from">起始</param>
        /// <param name="to">结束</param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string value = string.Empty;
            // Labels use Number(Name). With both ends set the result is like
            // M01(Steel)--M09(Bolt), with only a start it is M01(Steel)--, and with only an end it
            // is --M09(Bolt); a missing Name leaves empty brackets, as in M01().
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                value = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                value += "--";
                value += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                value = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                value += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                value = "--";
                value += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // With neither end numbered, the range is shown as the localized 全部 text loaded
                // from the MF subsystem resources.
                value = Kingdee.BOS.Resource.ResManager.LoadKDString("全部", "016053000000042", Kingdee.BOS.Resource.SubSystemType.MF);
            }
            return value;
        }

        /// <summary>所有单据的取数设置采购或库存业务表主键字段和单据实际接口上字段的映射关系。接口上字段用于拼写SQL时临时表里的字段名，业务表主键字段作为SQL返回数据中的字段名（业务主要通过这个字段对应不同单据的所有取数结果）</summary>
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();

        /// <summary>报表中间表名（即计算结果临时表名称，由报表基类的构造函数初始化）</summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>报表中间表名（用于统计报表进度，由报表基类的构造函数初始化）</summary>
        protected string tmpFullRptTbl = string.Empty;

        /// <summary>更多过滤脚本</summary>
        protected string moreFilter = string.Empty;

        /// <summary>库存组织</summary>
        protected string stockOrgId = string.Empty;

        /// <summary>库存组织集合（逗号分隔）</summary>
        protected string stkOrgIdCollect = string.Empty;

        /// <summary>能否查看金额，长沙项目用到此逻辑，默认总是可以显示金额</summary>
        protected bool canViewAmount = true;

        /// <summary>部门过滤条件（公共的，各个单据都要用到）</summary>
        protected string parentFilter = string.Empty;

        /// <summary>获取资料（库存组织、库存组织当期会计起始日期）</summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>会计期初日期</summary>
        protected DateTime beginDate;

        /// <summary>无发生不显示</summary>
        protected bool isNoHappenNoShow;

        /// <summary>无数量不显示</summary>
        protected bool isNoQtyNoShow;

        /// <summary>无余额不显示</summary>
        protected bool isNoBalanceNoShow;

        /// <summary>库存组织的会计期间对象</summary>
        protected DynamicObject StkOrgAcctPeriod;

        /// <summary>显示数据页</summary>
        protected DataTable pageDt;
    }
}
