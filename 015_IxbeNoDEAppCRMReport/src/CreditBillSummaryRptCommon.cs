/*
 * Supports a customer statement report built on the Kingdee BOS report service: it sets which
 * amount columns take their precision from a decimal column, builds title lines from the custom
 * filter, and provides helpers for filter SQL and temp-table cleanup. GetDataByKey is the shared
 * read path; every title helper uses it and falls back to a localized "全部" label when neither end
 * of a range has a value. The protected fields hold filter, organisation and table state for
 * subclasses. Of that state, only tmpRptTbl is read here, by DropTmpTbl.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 客户对账单报表
    /// </summary>
    public class CreditBillSummaryRptCommon : SysReportBaseService
    {
        #region 变量
        //报表临时表名
        protected string tmpRptTbl = string.Empty;
        //清单列表临时表名
        protected string tmpListTbl = string.Empty;
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;
        protected DataTable pageDt;
        //用来保存一些需要传入下层方法计算的变量
        protected string parentFilter = string.Empty;
        protected DateTime beginDate;
        //当选择客户（非全部）的时候，不显示期初余额为0并且本期无发生额的数据
        protected bool isNoHappenNoShow;
        //当选择客户（非全部）的时候，不显示期初为0 但是本期有发生额数据
        protected bool isNoQtyNoShow;
        protected bool isNoBalanceNoShow;
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected DynamicObject StkOrgAcctPeriod;
        #endregion

        /// <summary>
        /// 设置CellStyle的数组集合
        /// </summary>
        public DynamicObjectCollection objCell;
        /// <summary>
        /// 设置小数位参数
        /// </summary>
        protected void SetDecimalControl() {
            // Four entries are built, each binding one amount column to the FAmountDecimal column,
            // so each row's amount display uses the precision stored in that row's FAmountDecimal
            // value.
            List<DecimalControlField> list = new List<DecimalControlField>();
            DecimalControlField decimalControl = new DecimalControlField();
            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FCreditAmount";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            list.Add(decimalControl);
            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FAOnAccountAmt";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            list.Add(decimalControl);
            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FCReceivedAmt";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            list.Add(decimalControl);
            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FCReceivableAmt";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            list.Add(decimalControl);

            // Assigning replaces any list already on ReportProperty rather than appending to it.
            this.ReportProperty.DecimalControlFieldList = list;
        }
        /// <summary>
        /// 报表标题
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            // CustomFilter carries the fields the user filled in on the filter form, read below by
            // key.
            DynamicObject objSec = filter.FilterParameter.CustomFilter;
            ReportTitles otitle = new ReportTitles();
            // Titles are added only when an organisation is set; otherwise an empty ReportTitles
            // is returned.
            if (GetDataByKey(objSec, "FOrgId").Length > 0)
            {
                // Dates are rendered with ToShortDateString, so the title follows the current
                // culture's short date pattern.
                otitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(objSec, "FBeginDate")).ToShortDateString());
                otitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(objSec, "FEndDate")).ToShortDateString());
                // GetTitleScrope accepts null objects, since GetDataByKey returns an empty string
                // for them.
                otitle.AddTitle("FGuestRange",GetTitleScrope((DynamicObject)objSec["FBeginGuestNo"],(DynamicObject)objSec["FEndGuestNo"]));
                otitle.AddTitle("FAgreementRange",GetTitleScrope((DynamicObject)objSec["FBeginAgreementNo"],(DynamicObject)objSec["FEndAgreementNo"]));
            }
            return otitle;
        }

        /// <summary>
        /// Returns the value as a string, or empty when the object is null, the value is null or
        /// whitespace, or the indexer throws, because every exception is swallowed. Non-string
        /// values are converted, so a numeric 0 gives "0", not empty.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key]+""))
                {
                    result = dy[key] + "";
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// Builds "Number(Name)" for each end joined by "--". From C001 named A with no upper bound
        /// gives "C001(A)--". With only an upper bound the text starts with "--". A missing Name
        /// still yields "C001()". With neither Number set the localized label is returned.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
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
                result = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.BOS);
            }
            return result;
        }
        /// <summary>
        /// Same range text as GetTitleScrope, but for plain strings without a name part. Both
        /// arguments must be non-null, since .Length is read directly.
        /// </summary>
        protected string GetTitleScropeStr(string from, string to)
        {
            string result = string.Empty;
            if (from.Length > 0 && to.Length > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
                result += string.Format("{0}", to);
            }
            else if (from.Length > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
            }
            else if (to.Length > 0)
            {
                result = "--";
                result += string.Format("{0}", to);
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.BOS);
            }
            return result;
        }


        /// <summary>
        /// 报表标题
        /// </summary>
        protected string GetTitleScropeUser(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
            if (GetDataByKey(from, "UserAccount").Length > 0 && GetDataByKey(to, "UserAccount").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "UserAccount"), GetDataByKey(from, "Name"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "UserAccount"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "UserAccount").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "UserAccount"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "UserAccount").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "UserAccount"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.BOS);
            }
            return result;
        }
        /// <summary>
        /// 拼接过滤字段
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // An empty side is dropped, so joining a filter with an empty one returns the other
            // unchanged, and two empty inputs return filter2.
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            // Only filter2 is wrapped in parentheses: "A=1" and "B=2 OR C=3" give "A=1 \n AND (B=2
            // OR C=3)", with filter1 inserted as is.
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// 获取合法的时间串
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Produces a KSQL timestamp literal in 24-hour form with whole seconds; any
            // milliseconds on the value are dropped.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 删除临时建立的表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Only the name in tmpRptTbl is passed to the service, so it must hold the table
            // created for this report before this runs.
            IDBService service = ServiceHelper.GetService<IDBService>();
            //删除服务中非持久型数据
            service.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
        }


    }
}
