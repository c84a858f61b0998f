/*
 * Builds a detail report of cash withdrawals from the custom filter of a report request. When the
 * report is built, GetBillData assembles a SQL query joining T_MOB_WithdrawCash to localized
 * organization, department and currency names, the operator and account-type captions. GetWhere
 * adds the filter conditions, and the result is written into the temp table before the base class
 * reads it. GetReportTitles turns the same filter selections into header text, and FAmount is
 * summed as the report total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Mobile.Report.Common;

namespace IxbeNo.DE.App.Mobile.Report
{
    /// <summary>
    /// Server-side report plugin that returns row-level withdrawal records rather than grouped
    /// totals.
    /// </summary>
    [Description("账户余额提现明细表服务端插件")]
    public class WithdrawCashRpt : SysReportBaseService 
    {
        /// <summary>
        /// The base initialization runs first, so the two report properties set after it are not
        /// overwritten by defaults.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // 该服务插件返回的数据，为明细数据，而非汇总数据
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            // 启用界面列设置
            this.ReportProperty.IsUIDesignerColumns = true;            
        }

        /// <summary>
        /// FAmount must match the alias given to w.FWithdrawAmount in GetBillData, or the SUM total
        /// has no column to add up.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            string[] strArray = { "FAmount"};
            SummaryField summaryField = null;
            foreach (string s in strArray)
            {
                summaryField = new SummaryField(s, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                lstSummaryField.Add(summaryField);
            }
            return lstSummaryField;
        }

        /// <summary>
        /// 动态列和动态表格规则中注册报表标题参数
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles are built from the same CustomFilter object that GetWhere reads, so the
            // header describes the rows actually shown.
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;

            string sOrgNames = this.GetOrgNameList(filterObj);
            string sDeptNames = GetDeptNameList(filterObj);
            string sAccTyp = IxbeNo.DE.App.Mobile.Report.Common.BaseFunc.GetAccountTypeName(this.Context, filterObj);
            // With no begin or end date in the filter, GetDataByKey returns an empty string and
            // that side of the range is left blank in the title, as GetWhere treats both dates
            // as optional.
            string sBeginDate = this.GetDataByKey(filterObj, "FBeginDate") == string.Empty ? string.Empty : System.Convert.ToDateTime(this.GetDataByKey(filterObj, "FBeginDate")).Date.ToShortDateString();
            // The end date is shown as selected, while GetWhere moves its bound one day later.
            // With both dates empty the range title is " ~ ".
            string sEndDate = this.GetDataByKey(filterObj, "FEndDate") == string.Empty ? string.Empty : System.Convert.ToDateTime(this.GetDataByKey(filterObj, "FEndDate")).Date.ToShortDateString();
            ReportTitles reportTitles = new ReportTitles();
            reportTitles.AddTitle("FOrgNames", sOrgNames);
            reportTitles.AddTitle("FDeptNames", sDeptNames);
            reportTitles.AddTitle("FOrderAccoTypeName", sAccTyp);
            reportTitles.AddTitle("FDateRange", string.Format("{0} ~ {1}", sBeginDate, sEndDate));
            return reportTitles;
        }

        /// <summary>
        /// 获取实体某字段(如FOrgMul)记录集的编码合计文本：a;b;c
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <param name="strField">实体字段标识</param>
        /// <returns></returns>
        private string GetEntityNameList(DynamicObject dyFilter, string strField)
        {
            // Appends the Number of each row's referenced object, adding ";" before every item
            // except the first, so three rows give "a;b;c" and no rows give "".
            StringBuilder numbers = new StringBuilder();
            DynamicObjectCollection objSub = dyFilter[strField] as DynamicObjectCollection;
            foreach (DynamicObject obj in objSub)
            {
                if (numbers.Length > 0) { numbers.Append(";"); }
                DynamicObject item = obj[strField] as DynamicObject;
                numbers.Append(string.Format("{0}",item["Number"]));
            }
            return numbers.ToString();
        }

        /// <summary>
        /// 生成报表临时表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The temp table must be filled before the base call, since the base implementation
            // works on tableName.
            GetBillData(filter, tableName);
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        private void GetBillData(IRptParams filter, string tableName)
        {
            StringBuilder sSql = new StringBuilder();
            // The user's locale ID filters every _L name table to one language, so each join
            // yields at most one name row and withdrawals are not duplicated.
            string sLCID = this.Context.UserLocale.LCID.ToString();
            sSql.AppendLine("select");
            sSql.AppendLine("ol.FNAME as FItemOrg, --门店");
            sSql.AppendLine("dl.FNAME as FItemDept, --部门");
            sSql.AppendLine("ct.FCAPTION as FOrderAccoType, --门店订货账户类型");
            // Style 20 gives fixed-width "yyyy-mm-dd hh:mi:ss" text, so the descending sort on
            // FDatetime still runs in time order.
            sSql.AppendLine("CONVERT(varchar(19), w.FDate, 20) as FDatetime, --提现时间");
            sSql.AppendLine("w.FWithdrawAmount as FAmount, --提现金额");
            sSql.AppendLine("cl.FNAME as FCurrency, --币别");
            sSql.AppendLine("u.FNAME as FOperator, --操作人");
            sSql.AppendLine("w.FBillNo as FBillNo --提现单号");
            sSql.AppendLine("from T_MOB_WithdrawCash w");
            // Inner joins drop withdrawals with no organization name in this locale, no currency
            // name or no matching user. The department join is a left join, so rows without a
            // department are kept.
            sSql.AppendLine(string.Format("inner join T_ORG_ORGANIZATIONS_L ol on w.FWithdrawCashOrgId = ol.FORGID and ol.FLOCALEID = {0}", sLCID));
            sSql.AppendLine(string.Format("left join T_BD_DEPARTMENT_L dl on w.FWITHDRAWCASHDEPTID = dl.FDEPTID and dl.FLOCALEID = {0}", sLCID));
            sSql.AppendLine(string.Format("inner join T_BD_CURRENCY_L cl on w.FCurrencyId = cl.FCURRENCYID and cl.FLOCALEID = {0}", sLCID));
            sSql.AppendLine("inner join T_SEC_USER u on w.FOperatorId = u.FUSERID");
            sSql.AppendLine("left join (SELECT A.FENUMID,A.FVALUE,B.FCAPTION FROM T_META_FORMENUMITEM A ");
            sSql.AppendLine(string.Format(" INNER JOIN T_META_FORMENUMITEM_L B ON A.FENUMID=B.FENUMID AND B.FLOCALEID = {0} ", sLCID));
            // Left join so a withdrawal whose account type has no enum caption still appears, with
            // an empty type. The caption table is filtered by the user's locale, so each item
            // yields at most one caption row.
            sSql.AppendLine(" WHERE A.FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6') ct on w.FDRAWCASHACCTYPE=ct.FVALUE ");//门店订货账户类型
            sSql.AppendLine(GetWhere(filter));
            // SELECT INTO creates tableName from the query. ROW_NUMBER assigns FIdentityId from 1
            // upward, newest withdrawal first.
            string sql = string.Format("/*dialect*/select ROW_NUMBER() OVER(ORDER BY a.FDatetime desc) as FIdentityId, a.* into {0} from ({1}) as a", tableName, sSql.ToString());
            DBUtils.Execute(this.Context, sql);
        }

        private String GetWhere(IRptParams filter)
        {
            DynamicObject pamobj = filter.FilterParameter.CustomFilter;
            StringBuilder sb = new StringBuilder();
            // "1 = 1" lets every optional condition below start with " and ". Only rows with
            // document status 'C' and cancel status 'A' are ever listed.
            sb.AppendLine("where 1 = 1 and w.FDocumentStatus = 'C' and w.FCancelStatus = 'A'");
            //日期查询条件
            if (this.GetDataByKey(pamobj, "FBeginDate") != string.Empty)
            {
                DateTime dBeginDate = System.Convert.ToDateTime(this.GetDataByKey(pamobj, "FBeginDate")).Date;
                sb.Append(string.Format(" and w.FDate >= '{0}'", dBeginDate.ToShortDateString()));
            }
            if (this.GetDataByKey(pamobj, "FEndDate") != string.Empty)
            {
                DateTime dEndDate = System.Convert.ToDateTime(this.GetDataByKey(pamobj, "FEndDate")).Date;
                // The end bound is exclusive and one day later, so a withdrawal at any time on the
                // chosen end day is included.
                dEndDate = dEndDate.AddDays(1);
                sb.Append(string.Format(" and w.FDate < '{0}'", dEndDate.ToShortDateString()));
            }
            //门店
            DynamicObjectCollection objOrgSub = pamobj["FOrgMul"] as DynamicObjectCollection;
            // An empty store selection adds no condition, so all stores are listed.
            if (objOrgSub.Count > 0)
            {
                // Each selected row's referenced object Id is joined with commas into the IN list,
                // for example ids 5 and 9 give "in (5,9)".
                IEnumerable<object> orgIdList = objOrgSub.Select(item => { DynamicObject obj = item["FOrgMul"] as DynamicObject; return obj["Id"]; });
                sb.Append(string.Format(" and w.FWithdrawCashOrgId in ({0})", string.Join(",", orgIdList)));
            }
            //部门
            DynamicObjectCollection objDeptSub = pamobj["FDeptMul"] as DynamicObjectCollection;
            // As with stores, selecting no department leaves departments unfiltered.
            if (objDeptSub.Count > 0)
            {
                IEnumerable<object> deptIdList = objDeptSub.Select(item => { DynamicObject obj = item["FDeptMul"] as DynamicObject; return obj["Id"]; });
                sb.Append(string.Format(" and w.FWithdrawCashDeptId in ({0})", string.Join(",", deptIdList)));
            }
            //门店订货账户类型
            if (pamobj["FOrderAccoType"] != null && pamobj["FOrderAccoType"].ToString() != "")
            {
                // The selected value is compared as an integer with w.FDrawCashAccType, the same
                // column the caption join matches against the enum FVALUE.
                int iOrderAccoTypeValue = Convert.ToInt32(pamobj["FOrderAccoType"]);
                sb.Append(string.Format(" and w.FDrawCashAccType = {0}", iOrderAccoTypeValue));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取过滤对象指定字段的数据，为空返回string.Empty
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null filter, a missing value or a whitespace-only value all return string.Empty,
            // which callers treat as "not set".
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取门店多选框中的所有值，以[编码]名称格式用分号分隔
        /// </summary>
        /// <returns></returns>
        private string GetOrgNameList(DynamicObject dyFilter)
        {
            // Each selected store adds ";[Number]Name", and the leading separator is removed
            // afterwards. For example, stores 01 "A" and 02 "B" give "[01]A;[02]B".
            string result = string.Empty;
            DynamicObjectCollection objSub = dyFilter["FOrgMul"] as DynamicObjectCollection;
            foreach (DynamicObject obj in objSub)
            {
                DynamicObject item = obj["FOrgMul"] as DynamicObject;
                result += string.Format(";[{0}]{1}", item["Number"], item["Name"]);
            }
            if (result.Length > 0)
            {
                // Substring(1) drops only the first ";", which every non-empty result starts with.
                return result.Substring(1);
            }
            return "";
        }

        /// <summary>
        /// 获取部门多选框中的所有值，以[编码]名称格式用分号分隔
        /// </summary>
        /// <returns></returns>
        private string GetDeptNameList(DynamicObject dyFilter)
        {
            // Works like GetOrgNameList, using the FDeptMul selection. No selected departments
            // give "".
            string result = string.Empty;
            DynamicObjectCollection objSub = dyFilter["FDeptMul"] as DynamicObjectCollection;
            foreach (DynamicObject obj in objSub)
            {
                DynamicObject item = obj["FDeptMul"] as DynamicObject;
                result += string.Format(";[{0}]{1}", item["Number"], item["Name"]);
            }
            if (result.Length > 0)
            {
                return result.Substring(1);
            }
            else
            {
                return "";
            }
        }
    }
}
