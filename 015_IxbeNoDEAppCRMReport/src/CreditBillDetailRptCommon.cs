/*
 * Provides shared groundwork for a credit bill detail report on the Kingdee BOS report service,
 * meant to be derived from. It holds protected filter and paging state for subclasses, turns the
 * custom filter object into report header titles, and offers string helpers that join SQL filter
 * fragments and format KSQL timestamp literals. SetDecimalControl ties the three amount columns to
 * one precision column. SetFilter is an empty virtual hook for subclasses, and DropTmpTbl releases
 * the report temp table, so tmpRptTbl must hold the created table's name before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core;
using System.Data;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// Fields are protected so derived report classes can fill and read them between filtering,
    /// data building and cleanup.
    /// </summary>
    public class CreditBillDetailRptCommon : Kingdee.BOS.Contracts.Report.SysReportBaseService
    {
        #region 变量定义
        /// <summary>用于保存返回的表名字</summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;

        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;

        protected bool canViewAmount = true;
        protected string parentFilter = string.Empty;
        protected System.Data.DataTable pageDt;
        /// <summary>
        /// Created with the instance, so subclasses can add entries without a null check.
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        protected DateTime beginDate;
        protected bool isNoHappenNoShow;
        protected bool isNoQtyNoShow;
        protected bool isNoBalanceNoShow;
        protected DynamicObject StkOrgAcctPeriod;
        #endregion

        public DynamicObjectCollection objCell;
        
        /// <summary>设置金额精度（用于金额字段在公式中引用不同精度字段的场合）</summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> lstDeField = new List<DecimalControlField>();
            DecimalControlField obj = new DecimalControlField();
            

            // A fresh instance is needed for every entry, because the list stores references;
            // reusing one object would leave all three entries pointing at the last field pair.
            obj = new DecimalControlField();
            obj.ByDecimalControlFieldName = "FBillAmount";
            obj.DecimalControlFieldName = "FAmountDecimal";
            lstDeField.Add(obj);

            obj = new DecimalControlField();
            obj.ByDecimalControlFieldName = "FReceivedAmt";
            obj.DecimalControlFieldName = "FAmountDecimal";
            lstDeField.Add(obj);

            obj = new DecimalControlField();
            obj.ByDecimalControlFieldName = "FReceivableAmt";
            obj.DecimalControlFieldName = "FAmountDecimal";
            lstDeField.Add(obj);

            // Assigning the list replaces any precision bindings set earlier on the report
            // property.
            this.ReportProperty.DecimalControlFieldList = lstDeField;
        }

        /// <summary>报表表头设置</summary>
        public ReportTitles BuildRptTitle(IRptParams filter) 
        {
            // GetDataByKey turns a missing or blank value into an empty string, so an unset date
            // gives an empty title instead of a conversion error.
            DynamicObject filterDy = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();
            //起始日期
            title.AddTitle("FBeginDate", GetDataByKey(filterDy, "FBeginDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(filterDy, "FBeginDate")).ToShortDateString() : string.Empty);
            //截至日期
            title.AddTitle("FEndDate", GetDataByKey(filterDy, "FEndDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(filterDy, "FEndDate")).ToShortDateString() : string.Empty);

            //客户范围
            title.AddTitle("FGuestRange", GetTitleScrope((DynamicObject)filterDy["FBeginGuestNo"], (DynamicObject)filterDy["FEndGuestNo"]));
            //客户级别
            if (filterDy["FGuestLevel"] != null)
            {
                // The title shows the FDataValue text of the selected assistant data entry, not
                // its id.
                title.AddTitle("FGuestLevel", ((DynamicObject)filterDy["FGuestLevel"])["FDataValue"].ToString());
            }
            //协议类别
            if (filterDy["FAgreementType"] != null)
            {
                title.AddTitle("FAgreementType", ((DynamicObject)filterDy["FAgreementType"])["FDataValue"].ToString());
            }
            //业务类型
            title.AddTitle("FOPType", GetTitleInvStatus(filterDy["FOPType"].ToString()));
            return title;
        }

        #region 取值相关
        /// <summary>根据字段名取值</summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string vl = string.Empty;
            // Any exception from the indexer, for example a property the object does not have, is
            // swallowed and yields an empty string. Whitespace-only values are also returned as
            // empty.
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    vl = dy[key].ToString();
                }
            }
            catch
            {
                vl = string.Empty;
            }
            return vl;
        }

        /// <summary>返回一条过滤语句;如果有一个为空,返回另一个;连个都不为空,则mian语句中用括号把filter2括起来</summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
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
                // Example: ("a=1", "b=2 OR c=3") gives "a=1 \n AND (b=2 OR c=3)". Only filter2
                // gets parentheses, so a caller must wrap an OR in filter1 itself.
                return string.Format("{0} \n AND ({1})", filter1, filter2);
            }
        }

        /// <summary>24小时格式化日期</summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Example: a time of half past three in the afternoon is written as 15:30:00 inside
            // {ts '...'}. The HH pattern gives the 24-hour form, so no AM/PM marker is needed.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>连接查询语句</summary>
        protected string ContactString(string strWhere, string strAdvance)
        {
            string qry = "";
            // The two parts are joined with no separator, so strAdvance must carry its own leading
            // " AND ". Example: ("a=1", " AND b=2") gives "a=1 AND b=2", and ("", " AND b=2")
            // returns " AND b=2" unchanged.
            if (strWhere.Length > 0)
            {
                qry = strWhere;

                if (strAdvance.Length > 0)
                {
                    qry += strAdvance;
                }
            }
            else
            {
                qry = strAdvance;
            }
            return qry;
        }

        #endregion

        #region 报表头设置
        /// <summary>取得范围</summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string strTitle = string.Empty;
            // Four cases: both ends give "N1(name1)--N2(name2)", only the start gives
            // "N1(name1)--", only the end gives "--N2(name2)", and neither gives the localized
            // "all" text. A blank name still leaves empty parentheses, as in "N1()".
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                strTitle = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strTitle += "--";
                strTitle += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                strTitle = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strTitle += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                strTitle = "--";
                strTitle += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // The text is loaded from the resource store by its key, so it follows the user's
                // language.
                strTitle = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.FORMOBILE);
            }
            return strTitle;
        }
        /// <summary>取得范围</summary>
        protected string GetTitleScropeStr(string from, string to)
        {
            string strTitle = string.Empty;
            // Same four-case layout as GetTitleScrope, but for plain strings without names. Both
            // arguments must be non-null, because Length is read directly.
            if (from.Length > 0 && to.Length > 0)
            {
                strTitle = string.Format("{0}", from);
                strTitle += "--";
                strTitle += string.Format("{0}", to);
            }
            else if (from.Length > 0)
            {
                strTitle = string.Format("{0}", from);
                strTitle += "--";
            }
            else if (to.Length > 0)
            {
                strTitle = "--";
                strTitle += string.Format("{0}", to);
            }
            else
            {
                strTitle = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.FORMOBILE);
            }
            return strTitle;
        }
        protected string GetTitleScropeUser(DynamicObject from, DynamicObject to)
        {
            string strTitle = string.Empty;
            // Same layout as GetTitleScrope, keyed on the UserAccount property instead of Number
            // for user-type ranges.
            if (GetDataByKey(from, "UserAccount").Length > 0 && GetDataByKey(to, "UserAccount").Length > 0)
            {
                strTitle = string.Format("{0}({1})", GetDataByKey(from, "UserAccount"), GetDataByKey(from, "Name"));
                strTitle += "--";
                strTitle += string.Format("{0}({1})", GetDataByKey(to, "UserAccount"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "UserAccount").Length > 0)
            {
                strTitle = string.Format("{0}({1})", GetDataByKey(from, "UserAccount"), GetDataByKey(from, "Name"));
                strTitle += "--";
            }
            else if (GetDataByKey(to, "UserAccount").Length > 0)
            {
                strTitle = "--";
                strTitle += string.Format("{0}({1})", GetDataByKey(to, "UserAccount"), GetDataByKey(to, "Name"));
            }
            else
            {
                strTitle = ResManager.LoadKDString("全部", "016024000000525", SubSystemType.FORMOBILE);
            }
            return strTitle;
        }
        /// <summary>取得业务类型</summary>
        protected string GetTitleInvStatus(string selItem)
        {
            string strTitle = string.Empty;
            switch (selItem)
            {
                case "A":
                    // The loaded resource text is wrapped in a LocaleValue for the user's LCID and
                    // then cast back to a plain string for the title.
                    strTitle = (string)new LocaleValue(ResManager.LoadKDString("挂账", "016024000000526", SubSystemType.FORMOBILE), this.Context.UserLocale.LCID);
                    break;
                case "B":
                    strTitle = (string)new LocaleValue(ResManager.LoadKDString("挂账冲销", "016024000000527", SubSystemType.FORMOBILE), this.Context.UserLocale.LCID);
                    break;
                case "C":
                    strTitle = (string)new LocaleValue(ResManager.LoadKDString("回款", "016024000000528", SubSystemType.FORMOBILE), this.Context.UserLocale.LCID);
                    break;
                case "D":
                    strTitle = (string)new LocaleValue(ResManager.LoadKDString("回款冲销", "016024000000529", SubSystemType.FORMOBILE), this.Context.UserLocale.LCID);
                    break;
                default:
                    strTitle = (string)new LocaleValue(ResManager.LoadKDString("全部", "016024000000525", SubSystemType.FORMOBILE), this.Context.UserLocale.LCID);
                    break;
            }

            return strTitle;
        }
        #endregion

        /// <summary>设置过滤条件</summary>
        protected virtual void SetFilter(IRptParams filter) { }

        protected void DropTmpTbl()
        {
            // Only tmpRptTbl is released, through the platform DB service. Call this once the
            // report no longer reads from that table.
            IDBService service = ServiceHelper.GetService<IDBService>();
            service.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
        }
    }
}
