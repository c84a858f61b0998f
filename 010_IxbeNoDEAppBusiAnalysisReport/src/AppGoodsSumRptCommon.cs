/*
 * Base report service holding state and helpers shared by the requisition summary report. The
 * derived class fills and reads the scratch table name, pager, parent filter and cached page rows
 * kept in its fields. The helpers set decimal precision mappings, build the title from the custom
 * filter, and read filter values null-safely. They also format material ranges, join filter
 * strings, format KSQL timestamps and drop the scratch table when the report instance closes.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core;
using System.Linq;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using IxbeNo.DE.Core;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class AppGoodsSumRptCommon : SysReportBaseService
    {
        #region 定义私有变量
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
        /// <summary>
        /// Name of the scratch table, set by the derived CreateDataTable and released by
        /// DropTmpTbl.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected DataTable pageDt;
        protected DateTime beginDate;
        protected bool isNoHappenNoShow;
        protected bool isNoQtyNoShow;
        protected bool isNoBalanceNoShow ;
        protected DynamicObject StkOrgAcctPeriod;
        protected AppGoodsSumRptPager pagerParm;
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;
        protected string parentFilter = string.Empty;
       
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        #endregion


        #region 定义私有方法
        /// <summary>
        /// 单据详情报表通用设置
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry makes one quantity field take its decimal places from the row's
            // FQtyDecimal column.
            List<DecimalControlField> fieldList = new List<DecimalControlField>();
            DecimalControlField field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FAPPTOTALQTY";
            fieldList.Add(field);
            field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FHQSTOCKQTY";
            fieldList.Add(field);
            field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FSTOCKOUTQTY";
            fieldList.Add(field);
            field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FAPPLICATIONQTY";
            fieldList.Add(field);
            field = new DecimalControlField();
            field.DecimalControlFieldName = "FQtyDecimal";
            field.ByDecimalControlFieldName = "FOUTLETSTOCKQTY";
            fieldList.Add(field);
            field = new DecimalControlField();
            this.ReportProperty.DecimalControlFieldList = fieldList;
        }

        /// <summary>
        /// 绑报表表头
        /// </summary>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customParams = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitles = new ReportTitles();
            // When the cache is empty, it is rebuilt from pageDt keyed by row position. If neither
            // source has rows, no title object is returned (null).
            if (CacheDataList == null || CacheDataList.Count == 0)
            {
                if (pageDt == null || pageDt.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    CacheDataList = new Dictionary<int, DataRow>();
                    for (int i = 0; i < pageDt.Rows.Count; i++)
                    {
                        CacheDataList[i] = pageDt.Rows[i];
                    }
                }
            }
            // Titles are added only when an applying organization is chosen, the same test
            // GetWhere uses before returning any data.
            if (GetDataByKey(customParams, "ApplyOrgId").Length > 0)
            {
                reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customParams, "BeginDate")).ToShortDateString());
                reportTitles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customParams, "EndDate")).ToShortDateString());
                reportTitles.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)customParams["BeginMaterialId"], (DynamicObject)customParams["EndMaterialId"]));
            }
            return reportTitles;
        }       

        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value as text, or an empty string when the object, the value or its text
            // is null, empty or whitespace, so callers can just test Length > 0.
            if (null != dy && null != dy[key] && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取表头的查询范围
        /// </summary>
        /// <param name="from">from</param>
        /// <param name="to">to</param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string scope = string.Empty;
            // Example: start A01(N1) and end A09(N9) give A01(N1)--A09(N9). Only a start gives
            // A01(N1)--, only an end gives --A09(N9), and neither gives the localized word for
            // all.
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                scope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scope += "--";
                scope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scope = "--";
                scope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                scope = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM);
            }
            return scope;
        }

        /// <summary>
        /// 将过滤条件拼接
        /// </summary>
        /// <param name="filter1">条件1</param>
        /// <param name="filter2">条件2</param>
        /// <returns>组合的条件</returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // An empty side returns the other one unchanged. Otherwise the second filter is
            // wrapped in parentheses, so its own OR terms cannot bind to the first.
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
        /// 获取K3SQL格式的时间格式
        /// </summary>
        /// <param name="dateTime">时间对象</param>
        /// <returns>K3SQL格式的时间字符串</returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Produces an ODBC-style timestamp literal with a 24-hour clock and no fractional
            // seconds.
            return @"{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        protected void DropTmpTbl()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // Called from the derived CloseReportInstance to release the table named in tmpRptTbl.
            dbService.DeleteTemporaryTableName(Context, new string[] { tmpRptTbl });
        }
        #endregion
    }

}
