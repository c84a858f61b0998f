/*
 * Supports a report that compares received stock against payables, as a base service whose
 * protected state and helpers derived report services can use. SetDecimalControl binds received,
 * payable and difference quantity, price and amount columns to precision fields. BuildRptTitle
 * turns the custom filter into date and material-range titles, using GetDataByKey and
 * GetTitleScrope to read values safely. GetKsqlDatetime formats timestamp literals, and
 * ContactString joins WHERE fragments. Of the fields, only tmpRptTbl is read by the shown methods,
 * in DropTmpTbl.
 */
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class DE_SCMH_InStockPayableDifRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Holds detail-data providers; no shown method adds to or reads this list.
        /// </summary>
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();

        /// <summary>
        /// 临时报表表名称
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>
        /// 临时的全部单据表，用来在出库明细表和库存调整单联查时，找到对应的单据编码
        /// </summary>
        protected string tmpFullRptTbl = string.Empty;

        /// <summary>
        /// 更多条件过滤
        /// </summary>
        protected string moreFilter = string.Empty;

        /// <summary>
        /// 库存组织ID
        /// </summary>
        protected string stockOrgId = string.Empty;

        /// <summary>
        /// 库存组织内码字符串
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;

        /// <summary>
        /// 用于存储金额公共处理字段是否出现在报表中，以便分组、合计项的处理时进行动态列判断
        /// </summary>
        protected bool canViewAmount = true;

        /// <summary>
        /// 父节点动态过滤条件
        /// </summary>
        protected string parentFilter = string.Empty;

        /// <summary>
        /// 报表查询分页结果表
        /// </summary>
        protected DataTable pageDt;

        /// <summary>
        /// 启用日期
        /// </summary>
        protected DateTime beginDate;

        /// <summary>
        /// 存储最新实际数据
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>
        /// 判断是否 无发生不显示
        /// </summary>
        protected bool isNoHappenNoShow;

        /// <summary>
        /// 判断是否 无数量不显示
        /// </summary>
        protected bool isNoQtyNoShow;

        /// <summary>
        /// 判断是否 无余额不显示
        /// </summary>
        protected bool isNoBalanceNoShow;

        /// <summary>
        /// 会计期间
        /// </summary>
        protected DynamicObject StkOrgAcctPeriod;

        /// <summary>
        /// 设置精度
        /// </summary>
        protected void SetDecimalControl()
        {
            // The list is filled below and then assigned to ReportProperty as a whole, replacing
            // any list set earlier.
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField = null;

            // A fresh DecimalControlField is created before every Add; reusing one instance would
            // add the same object nine times, and every entry would end up with the last names
            // set.
            decimalControlField = new DecimalControlField();
            // FQtyDecimal, FPriceDecimal and FAmountDecimal supply the precision for quantity,
            // price and amount columns, in that order within each group of three.
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FRECQTY";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FPriceDecimal";
            decimalControlField.ByDecimalControlFieldName = "FRECPRICE";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlField.ByDecimalControlFieldName = "FRECAMOUNT";
            decimalControlFieldList.Add(decimalControlField);

            // Same precision mapping applied to the payable columns.
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FPAYQTY";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FPriceDecimal";
            decimalControlField.ByDecimalControlFieldName = "FPAYPRICE";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlField.ByDecimalControlFieldName = "FPAYAMOUNT";
            decimalControlFieldList.Add(decimalControlField);

            // Same mapping for the difference columns, so differences round like their sources.
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlField.ByDecimalControlFieldName = "FDIFQTY";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FPriceDecimal";
            decimalControlField.ByDecimalControlFieldName = "FDIFPRICE";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlField.ByDecimalControlFieldName = "FDIFAMOUNT";
            decimalControlFieldList.Add(decimalControlField);

            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        /// <summary>
        /// 构建报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            // All title values come from the custom filter object rather than from the quick
            // filter.
            DynamicObject queryParam = filter.FilterParameter.CustomFilter;
            ReportTitles rptTitles = new ReportTitles();
            // Titles are added only when RecOrgId holds a non-blank value; otherwise the empty
            // ReportTitles is returned.
            if (GetDataByKey(queryParam, "RecOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(GetDataByKey(queryParam, "BeginDate")))
                {
                    // The stored value is read back as a string and reparsed, and
                    // ToShortDateString then formats it in the current culture.
                    rptTitles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(queryParam, "BeginDate")).ToShortDateString());
                }
                else
                {
                    // The key is still added with an empty value, so the title placeholder is
                    // always present once the organization check passes.
                    rptTitles.AddTitle("FBeginDate", "");
                }
                if (!string.IsNullOrWhiteSpace(GetDataByKey(queryParam, "EndDate")))
                {
                    rptTitles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(queryParam, "EndDate")).ToShortDateString());
                }
                else
                {
                    rptTitles.AddTitle("FEndDate", "");
                }
                // A null entry passes the cast and GetDataByKey treats it as blank, but a
                // non-DynamicObject value would throw InvalidCastException here.
                rptTitles.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)queryParam["BeginMaterialId"], (DynamicObject)queryParam["EndMaterialId"]));
            }
            return rptTitles;
        }
        /// <summary>
        /// 构造时间格式
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Produces an escaped timestamp literal on a 24-hour clock, so 3 PM is written as 15,
            // and seconds are kept while fractions are dropped.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 根据键获得dy的值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null object, a null value or a whitespace-only value all return an empty string;
            // any other value is returned as its untrimmed ToString.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }

            return string.Empty;
        }
        /// <summary>
        /// 构建物料范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string strScrope = string.Empty;
            // Example: a start of A01 named Bolt and an end of A09 named Nut give
            // "A01(Bolt)--A09(Nut)"; a blank Name still yields "A01()".
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                strScrope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strScrope += "--";
                strScrope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                // An open-ended range keeps the dashes, so a start alone gives "A01(Bolt)--".
                strScrope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strScrope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                // An end alone gives "--A09(Nut)".
                strScrope = "--";
                strScrope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // With neither bound set, the title becomes the localized SCM text for "all" (全部).
                strScrope = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM, new object[0]);
            }

            return strScrope;
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // Only tmpRptTbl is released through the database service.
            dbService.DeleteTemporaryTableName(this.Context, new string[]{tmpRptTbl});
        }

        /// <summary>
        /// 拼装语句
        /// </summary>
        /// <param name="strWhere">旧的Where语句</param>
        /// <param name="strAdvance">需要拼装的字段</param>
        /// <returns></returns>
        protected string ContactString(string strWhere, string strAdvance)
        {
            string strCost = "";
            // Either argument being null throws NullReferenceException on Length, so callers pass
            // empty strings instead.
            if (strWhere.Length > 0)
            {
                strCost = strWhere;
                if (strAdvance.Length > 0)
                {
                    // No separator is inserted, so strAdvance must carry its own leading
                    // connector; for example "A=1" plus " AND B=2" gives "A=1 AND B=2".
                    strCost += strAdvance;
                }
            }
            else
            {
                // With an empty base, strAdvance is returned as is, so a leading " AND " in it
                // would remain at the front.
                strCost = strAdvance;
            }

            return strCost;
        }
    }
}
