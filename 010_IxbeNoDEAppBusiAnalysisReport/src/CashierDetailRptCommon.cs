/*
 * Holds the shared state and helpers that derived report services build on, from temp table names
 * and filter strings to display flags and a pager. It registers which amount columns take their
 * decimal places from FAmountDecimal and builds the report header from the custom filter: a date
 * range plus six from/to ranges, each rendered by GetTitleScrope. Small helpers read DynamicObject
 * values as strings, join SQL filter fragments and format dates as timestamp literals. SetFilter
 * is an empty virtual hook for derived reports. DropTmpTbl releases the three temp tables named in
 * the fields, so derived code must set those names before calling it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 收付款明细表 单据类型、明细类型
    /// </summary>
    public class CashierDetailRptCommon : SysReportBaseService
    {
 
        #region Members Description
        /// <summary>
        /// 本次查询的全部数据
        /// </summary>
        protected DataTable pageDt;
        /// <summary>
        /// 期初时间
        /// </summary>
        protected DateTime beginDate;
        /// <summary>
        /// 不显示无发生
        /// </summary>
        protected bool isNoHappenNoShow;
        /// <summary>
        /// 不显示无数量
        /// </summary>
        protected bool isNoQtyNoShow;
        /// <summary>
        /// 不显示无余额
        /// </summary>
        protected bool isNoBalanceNoShow;
        #region 组织记账日期
        /// <summary>
        /// 组织会计期间
        /// </summary>
        protected DynamicObject StkOrgAcctPeriod;
        #endregion
        /// <summary>
        /// This name, tmpRptTblA and tmpRptTblB are the three names DropTmpTbl passes to the
        /// database service. All start empty, so derived code must assign them before that call.
        /// </summary>
        protected string tmpRptTbl = string.Empty;//报表数据临时表
        protected string tmpRptTblA = string.Empty;
        /// <summary>
        /// 分组合计（入库）临时表
        /// </summary>
        protected string tmpRptTblB = string.Empty;
        /// <summary>
        /// 报表当前数据
        /// </summary>
        protected string tmpListTbl = string.Empty;
        /// <summary>
        /// 报表分页数据
        /// </summary>
        protected string tmpFullTbl = string.Empty;
        /// <summary>
        /// 更多筛选条件
        /// </summary>
        protected string moreFilter = string.Empty;
        /// <summary>
        /// 本次查询的库存组织
        /// </summary>
        protected string stockOrgId = string.Empty;
        /// <summary>
        /// 本次汇总的库存组织集合
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;
        /// <summary>
        /// 是否查看金额
        /// </summary>
        protected bool canViewAmount = true;
        /// <summary>
        /// 父过滤条件
        /// </summary>
        protected string parentFilter = string.Empty;
        /// <summary>
        /// 物料辅助属性
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        /// <summary>
        /// 组织日期
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        /// <summary>
        /// 分页参数
        /// </summary>
        protected SendReceiveRptPager pagerParm;
        #endregion

        #region 设置报表小数精度
        /// <summary>
        /// 设置报表小数精度
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry ties a display column (ByDecimalControlFieldName) to the column that
            // holds its number of decimal places. All six amount columns here share
            // FAmountDecimal, so the report data must carry that column.
            List<DecimalControlField> displayControlFields = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBillAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            displayControlFields.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FActualAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            displayControlFields.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FCredit";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            displayControlFields.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FInvAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            displayControlFields.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBusinessAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            displayControlFields.Add(decimalControlField);            
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FNoBusinessAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            displayControlFields.Add(decimalControlField);           
            decimalControlField = new DecimalControlField();
            // Assigning the list replaces whatever DecimalControlFieldList held before, so only
            // these six columns get precision control after this call.
            this.ReportProperty.DecimalControlFieldList = displayControlFields;
        }
        #endregion

        /// <summary>
        /// 创建报表的标题
        /// </summary>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            // The custom filter holds the user's criteria. It is read only through GetDataByKey,
            // which turns a missing filter or value into an empty string.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles titles = new ReportTitles();
            // Titles are added only when an organization is chosen; otherwise the returned
            // ReportTitles is empty. Inside this branch both dates are parsed with
            // Convert.ToDateTime, so they must hold date values whenever an organization is set.
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                //开始日期
                titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                //结束日期
                titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                // Each from/to pair is cast to DynamicObject and passed to GetTitleScrope. A null
                // entry casts without error and, because GetDataByKey treats null as empty, the
                // title then reads as the localized "all" text.
                titles.AddTitle("FBillScope", GetTitleScrope((DynamicObject)customFilter["FBeginBillNumber"], (DynamicObject)customFilter["FEndBillNumber"]));//单据区间
                titles.AddTitle("FPeriodScope", GetTitleScrope((DynamicObject)customFilter["FBeginPeriodId"], (DynamicObject)customFilter["FEndPeriodId"]));//CVM区间
                titles.AddTitle("FFloorScope", GetTitleScrope((DynamicObject)customFilter["FBeginFloorId"], (DynamicObject)customFilter["FEndFloorId"]));//楼层区间
                titles.AddTitle("FRoomScope", GetTitleScrope((DynamicObject)customFilter["FBeginRoomId"], (DynamicObject)customFilter["FEndRoomId"]));//房间号区间
                titles.AddTitle("FCashierScope", GetTitleScrope((DynamicObject)customFilter["FBeginCashierId"], (DynamicObject)customFilter["FEndCashierId"]));//收银员区间
                titles.AddTitle("FStationScope", GetTitleScrope((DynamicObject)customFilter["FBeginStationId"], (DynamicObject)customFilter["FEndStationId"]));//前台号区间
            }
            return titles;
        }

        /// <summary>
        /// 获取动态对象，按Key对应的Value
        /// </summary>
        /// <param name="dy">动态对象</param>
        /// <param name="key">属性名称</param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // The value is returned as its ToString text only when the object and the value are
            // both non-null and the text is not blank. Every other case yields string.Empty, which
            // callers test with Length > 0.
            if (dy != null && dy[key] != null
                && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取重载标题范围描述
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string scrope = string.Empty;
            // Both ends set, e.g. from Number "001" Name "A" and to Number "009" Name "B", gives
            // "001(A)--009(B)". Only the start gives "001(A)--", and only the end gives
            // "--009(B)". A blank Name still leaves empty parentheses, as in "001()".
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                scrope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scrope += "--";
                scrope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scrope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scrope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scrope = "--";
                scrope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // With neither end set the range means everything, so the localized "all" text is
                // loaded by its resource key under the GL subsystem.
                scrope = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.GL);
            }
            return scrope;
        }

        #region 父过滤条件拼接
        /// <summary>
        /// 父过滤条件拼接
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // An empty side returns the other side unchanged. For example, "A=1" and "" gives
            // "A=1", while "A=1" and "B=2" gives "A=1 \n AND (B=2)". Only the second part is
            // wrapped in parentheses, so a first part containing OR needs its own parentheses to
            // keep its meaning.
            if (StringUtils.IsEmpty(filter1)) { return filter2; }
            if (StringUtils.IsEmpty(filter2)) { return filter1; }
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }
        #endregion

        #region K3 Storm转换成存储过程支持时间类型格式
        /// <summary>
        /// K3 Storm转换成存储过程支持时间类型格式
        /// </summary>
        /// <param name="dateTime">日期</param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // The result is an escaped timestamp literal of the form {ts 'yyyy-MM-dd HH:mm:ss'} on
            // a 24-hour clock. Any fraction of a second is dropped.
            return @"{ts '" + (dateTime.ToString("yyyy-MM-dd HH:mm:ss")) + @"'}";
        }
        #endregion

        /// <summary>
        /// 通用设置报表过滤条件，不同报表再各自重写该方法
        /// </summary>
        /// <param name="filter"></param>
        protected virtual void SetFilter(IRptParams filter) { }

        #region 功能：清除临时数据表
        /// <summary>
        /// 功能：清除临时数据表
        /// </summary>
        protected void DropTmpTbl()
        {
            // All three temp table names go to the service in a single call. Any name still empty
            // is passed along as it is.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl, tmpRptTblA, tmpRptTblB });
        }
        #endregion

        
    }
}
