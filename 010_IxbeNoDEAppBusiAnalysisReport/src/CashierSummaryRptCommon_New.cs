/*
 * Base report service for a cashier summary report that keeps shared state for derived reports:
 * temporary table names, filter strings, display switches and the list of settlement types. It
 * builds header titles from the custom filter, registers decimal precision for amount columns, and
 * loads the settlement types that occur in POS bill balances. SetDecimalControl reads objCell, so
 * GetSettleType has to fill it first. Every title helper reads values through GetDataByKey, which
 * turns missing or blank values into empty strings, so an unset range falls back to the localized
 * all-entries text. The filter helpers combine SQL fragments, and SetFilter is an empty virtual
 * hook for derived classes.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.FIN;
using IxbeNo.SCM.App.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report {
    public class CashierSummaryRptCommon_New : SysReportBaseService {

        #region
        /// <summary> 临时表 </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpRptTblA = string.Empty;
        protected string tmpRptTblB = string.Empty;
        /// <summary>
        /// DropTmpTbl releases tmpRptTbl, tmpRptTblA and tmpRptTblB, but not this name.
        /// </summary>
        protected string tmpListTbl = string.Empty;

        /// <summary> 所要展示的内容 </summary>
        protected DataTable pageDt;

        /// <summary> SQL组合 </summary>
        protected string moreFilter = string.Empty;

        /// <summary> 库存组织 </summary>
        protected string stockOrgId = string.Empty;

        /// <summary> 汇总组织 </summary>
        protected string stkOrgIdCollect = string.Empty;

        /// <summary> 开始日期 </summary>
        protected DateTime beginDate;

        /// <summary> 是否查看金额 </summary>
        protected bool canViewAmount = true;

        /// <summary> 父级条件 </summary>
        protected string parentFilter = string.Empty;

        /// <summary> 不存在期间且无发生无展示 </summary>
        protected bool isNoHappenNoShow;

        /// <summary> 上期无数量 </summary>
        protected bool isNoQtyNoShow;

        /// <summary> 上期无结存无展示 </summary>
        protected bool isNoBalanceNoShow;

        /// <summary> 库存组织对应的账簿使用方式 </summary>
        protected DynamicObject StkOrgAcctPeriod;
        /// <summary> 逐项核算辅助属性 </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        /// <summary> 库存组织对应的期初启用日期 </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary> 分页参数内容 </summary>
        protected SendReceiveRptPager pagerParm;

        /// <summary>
        /// Filled by GetSettleType with one row per settlement type, holding FID, FColName, FNumber
        /// and FNAME. SetDecimalControl reads FColName from each row to add one dynamic amount
        /// column per type.
        /// </summary>
        public DynamicObjectCollection objCell;
        #endregion

        /// <summary>
        /// Makes every amount column take its decimal places from the FAmountDecimal column of the
        /// same row. The list holds eight fixed columns, then one per settlement type, then FTotal.
        /// For example, two settlement types numbered 01 and 02 give 8 + 2 + 1 = 11 entries,
        /// including Col01 and Col02.
        /// </summary>
        protected void SetDecimalControl()
        {
            var decimalControlList = new List<DecimalControlField>();
            var decimalControlM = new DecimalControlField();
            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FBillAmt";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);

            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FActualAmt";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);

            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FCredit";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);


            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FIncome";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);


            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FCashAmt";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);

            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FInvAmt";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);

            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FBusinessAmt";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);

            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FNoBusinessAmt";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);

            // The column names here match the ones GetSettleType builds as 'Col' plus the
            // settlement number, so the dynamic report columns must use the same naming.
            for (var i = 0; i < objCell.Count; i++)
            {
                decimalControlM = new DecimalControlField();
                decimalControlM.ByDecimalControlFieldName = objCell[i]["FColName"].ToString();
                decimalControlM.DecimalControlFieldName = "FAmountDecimal";
                decimalControlList.Add(decimalControlM);
            }

            decimalControlM = new DecimalControlField();
            decimalControlM.ByDecimalControlFieldName = "FTotal";
            decimalControlM.DecimalControlFieldName = "FAmountDecimal";
            decimalControlList.Add(decimalControlM);
            // Assigning the new list replaces any precision list set earlier, rather than adding
            // to it.
            this.ReportProperty.DecimalControlFieldList = decimalControlList;
        }
        /// <summary>
        /// Adds titles only when the filter has a non-blank FOrgId; otherwise it returns an empty
        /// ReportTitles. When FOrgId is set, FBeginDate and FEndDate are expected to hold parseable
        /// dates, because Convert.ToDateTime is applied to whatever GetDataByKey returns.
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter) {
            var rptFilter = filter.FilterParameter.CustomFilter;
            var titles = new ReportTitles();

            if (this.GetDataByKey(rptFilter, "FOrgId").Length > 0) {
                titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(rptFilter, "FBeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(rptFilter, "FEndDate")).ToShortDateString());
                titles.AddTitle("FPeriodScope", GetTitleScrope((DynamicObject)rptFilter["FBeginPeriodId"], (DynamicObject)rptFilter["FEndPeriodId"]));
                titles.AddTitle("FFloorScope", GetTitleScrope((DynamicObject)rptFilter["FBeginFloorId"], (DynamicObject)rptFilter["FEndFloorId"]));
                titles.AddTitle("FRoomScope", GetTitleScrope((DynamicObject)rptFilter["FBeginRoomId"], (DynamicObject)rptFilter["FEndRoomId"]));
                // The cashier range uses the user variant because these objects expose their code
                // under FNumber rather than Number.
                titles.AddTitle("FCashierScope", GetTitleScropeUser((DynamicObject)rptFilter["FBeginCashierId"], (DynamicObject)rptFilter["FEndCashierId"]));
                titles.AddTitle("FStationScope", GetTitleScrope((DynamicObject)rptFilter["FBeginStationId"], (DynamicObject)rptFilter["FEndStationId"]));
                // Unlike the other keys, this one is read straight from the indexer rather than
                // through GetDataByKey, so it needs a non-null value.
                titles.AddTitle("FBillStatus", GetTitleInvStatus(rptFilter["FBillStatus"].ToString()));
            }

            return titles;
        }

        /// <summary>
        /// Returns the value's string form, or empty when the object is null, the value is null or
        /// whitespace, or the lookup throws. Whitespace-only values become empty, but other values
        /// are returned untrimmed.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key) {
            string rst = string.Empty;
            try {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString())) {
                    rst = dy[key].ToString();
                }
            } catch {
                rst = string.Empty;
            }
            return rst;
        }


        /// <summary>
        /// 获取标题栏范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to) {
            string titleString = string.Empty;

            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0) {
                titleString = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                titleString += "--";
                titleString += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));

            } else if (GetDataByKey(from, "Number").Length > 0) {
                titleString = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                titleString += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0) {
                titleString = "--";
                titleString += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }else {
                titleString = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.FI);
            }

            return titleString;
        }

        /// <summary>
        /// Same layout as GetTitleScrope, but for plain strings with no name part. Both arguments
        /// must be non-null because .Length is read directly.
        /// </summary>
        protected string GetTitleScropeStr(string from, string to) {
            string titleString = string.Empty;

            if (from.Length > 0 && to.Length > 0) {
                titleString = string.Format("{0}", from);
                titleString += "--";
                titleString += string.Format("{0}", to);
            }
            else if (from.Length > 0) {
                titleString = string.Format("{0}", from);
                titleString += "--";
            }
            else if (to.Length > 0) {
                titleString = "--";
                titleString += string.Format("{0}", to);
            }
            else {
                titleString = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.FI);
            }
            return titleString;
        }

        /// <summary>
        /// Matches GetTitleScrope except that the code is read from the FNumber key.
        /// </summary>
        protected string GetTitleScropeUser(DynamicObject from, DynamicObject to) {
            string titleString = string.Empty;

            if (GetDataByKey(from, "FNumber").Length > 0 && GetDataByKey(to, "FNumber").Length > 0) {
                titleString = string.Format("{0}({1})", GetDataByKey(from, "FNumber"), GetDataByKey(from, "Name"));
                titleString += "--";
                titleString += string.Format("{0}({1})", GetDataByKey(to, "FNumber"), GetDataByKey(to, "Name"));

            } else if (GetDataByKey(from, "FNumber").Length > 0) {
                titleString = string.Format("{0}({1})", GetDataByKey(from, "FNumber"), GetDataByKey(from, "Name"));
                titleString += "--";
            }
            else if (GetDataByKey(to, "FNumber").Length > 0) {
                titleString = "--";
                titleString += string.Format("{0}({1})", GetDataByKey(to, "FNumber"), GetDataByKey(to, "Name"));
            }
            else {
                titleString = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.FI);
            }

            return titleString;
        }


        /// <summary>
        /// 连接逻辑语句
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2) {

            if (StringUtils.IsEmpty(filter1)) {

                return filter2;
            }

            if (StringUtils.IsEmpty(filter2)) {

                return filter1;
            }

            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }


        /// <summary>
        /// 日期函数
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime) {
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }


        /// <summary>
        /// 拼接取值过滤条件
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <param name="sFidldID"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        protected string GetNumberByKey(DynamicObject dyFilter, string sFidldID, string sKey) {
            DynamicObject dy = null;
            if (dyFilter[sFidldID] is DynamicObjectCollection) {
                StringBuilder ids = new StringBuilder();
                DynamicObjectCollection dks = (DynamicObjectCollection)dyFilter[sFidldID];
                foreach (DynamicObject selectedItem in dks) {

                    // Within a collection, each entry's referenced object is read with dy[sKey],
                    // so every selected entry is expected to have this object set.
                    dy = selectedItem[sFidldID] as DynamicObject;

                    if (ids.Length != 0) {
                        ids.Append(",");
                    }
                    ids.Append(string.Format("'{0}'", Convert.ToString(dy[sKey]).Replace("'", "''")));
                }
                return ids.ToString();
            }
            dy = (DynamicObject)dyFilter[sFidldID];
            if (dy != null) {
                return string.Format("'{0}'", dy[sKey].ToString().Replace("'", "''"));
            }
            return "";
        }


        /// <summary>
        /// 拼接字符串
        /// </summary>
        /// <param name="strWhere">基础查询语句</param>
        /// <param name="strAdvance">需要加上去的</param>
        protected string ContactString(string strWhere, string strAdvance) {
            string strAll = "";
            if (strWhere.Length > 0) {
                strAll = strWhere;
                if (strAdvance.Length > 0) {
                    strAll += strAdvance;
                }
            }
            else {
                strAll = strAdvance;
            }
            return strAll;
        }


        /// <summary>
        /// Maps "1" and "2" to the two invoice states and any other value to the all-entries text.
        /// The text is resolved for the current user's locale through LocaleValue, which is
        /// converted to string on assignment.
        /// </summary>
        protected string GetTitleInvStatus(string selItem) {
            string strChinese = string.Empty;
            switch (selItem) {

                case "1":
                    strChinese = new LocaleValue(ResManager.LoadKDString("已开发票", "016003000000111", SubSystemType.FI), base.Context.UserLocale.LCID);
                    break;
                case "2":
                    strChinese = new LocaleValue(ResManager.LoadKDString("未开发票", "016003000000112", SubSystemType.FI), base.Context.UserLocale.LCID);
                    break;
                default:
                    strChinese = new LocaleValue(ResManager.LoadKDString("全部", "016053000000042", SubSystemType.FI), base.Context.UserLocale.LCID);
                    break;
            }
            return strChinese;
        }


        /// <summary> 设置查询过滤 </summary>
        protected virtual void SetFilter(IRptParams filter) {

        }

        /// <summary> 清除临时表 </summary>
        protected void DropTmpTbl() {
            IDBService dbs = ServiceHelper.GetService<IDBService>();
            dbs.DeleteTemporaryTableName(this.Context, new[] { tmpRptTbl, tmpRptTblA, tmpRptTblB });
        }

        /// <summary>
        /// Lists the settlement types whose number appears at least once as BLNCTYPE in
        /// POS_BillBalance, with names in the user's locale. Each row's FColName is 'Col' joined
        /// with the number, so 01 becomes Col01. The result is stored in objCell as well as
        /// returned, and SetDecimalControl depends on it.
        /// </summary>
        public DynamicObjectCollection GetSettleType()
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT s.FID AS FID ,'Col' || S.FNUMBER AS FColName,S.FNumber as FNumber,sl.FNAME as FNAME FROM T_BD_SETTLETYPE s ");

            sql.AppendLine(string.Format("INNER JOIN T_BD_SETTLETYPE_L  sl ON sl.FID =s.FID and sl.FLocaleID = {0}",Context.UserLocale.LCID));
            // DISTINCT keeps each settlement type to one row, no matter how many balance rows use
            // it; without it, the join would repeat a type once per bill balance and produce
            // duplicate columns.
            sql.AppendLine("INNER JOIN (SELECT DISTINCT BLNCTYPE FROM POS_BillBalance) bb ON bb.BLNCTYPE = s.FNUMBER ");


            objCell = DBUtils.ExecuteDynamicObject(Context, sql.ToString());

            return objCell;
        }

    }

}
