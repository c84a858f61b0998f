/*
 * Builds a recharge-detail report from approved, uncancelled recharge bills: integral recharge
 * bills when BaseFunc.IsInteAccByFilter returns true for the filter, store recharge bills
 * otherwise. GetSummaryColumnInfo, GetReportHeaders and GetBillData each ask that question
 * separately, so the summed column, the headers and the selected columns match only while it
 * answers the same way for one filter. BuilderReportSqlAndTempTable calls GetBillData. That method
 * picks one SELECT, adds the WHERE built from the custom filter, and writes the rows into the
 * table named by the platform. GetReportTitles formats the same filter fields for display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
// 动态表单所需的命名空间
using Kingdee.BOS.Resource;
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.DE.App.Mobile.Report.Common;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.Mobile.Report
{
    /// <summary>
    /// Report service that fills the platform's temporary table and supplies its headers, titles
    /// and totals.
    /// </summary>
    [Description("账户充值明细表服务端插件")]
    public class RechargeRpt : SysReportBaseService
    {
        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize so this value is the one left in ReportProperty.
            this.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
        }

        /// <summary>
        /// 返回需要展示的汇总行.
        /// </summary>
        /// <param name="filter">过滤条件.</param>
        /// <returns>汇总列集合.</returns>
        public override List<Kingdee.BOS.Core.Report.SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Exactly one column is summed: FIntegral or FAmount, the same numeric column
            // GetReportHeaders adds for this filter.
            List<Kingdee.BOS.Core.Report.SummaryField> summaryCols = new List<Kingdee.BOS.Core.Report.SummaryField>();
            var sumFields = new string[] { "FAmount" };
            if (BaseFunc.IsInteAccByFilter(filter))
            {
                sumFields = new string[] { "FIntegral" };
            }

            // One variable is reused, but each loop pass adds a new SummaryField, so the list
            // holds one entry per name in sumFields.
            SummaryField summaryCol = null;
            foreach (var colField in sumFields)
            {
                summaryCol = new SummaryField(colField, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryCols.Add(summaryCol);
            }

            return summaryCols;
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles result = new ReportTitles();
            // The custom filter object carries the fields read throughout this class: FOrgMul,
            // FDeptMul, FBeginDate, FEndDate and FOrderAccoType.
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;

            // Org and department titles list every selected entry as "[Number]Name", separated by
            // semicolons.
            var org = GetOrgNameList(dyFilter);
            var dept = GetDeptNameList(dyFilter);

            var accCapt = BaseFunc.GetAccountTypeName(this.Context, dyFilter);
            // An unset date is shown as an empty part of the range.
            var dtStart = GetDataByKey(dyFilter, "FBeginDate") != string.Empty ? Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).Date.ToShortDateString() : string.Empty;
            // The titles show only the dates. The extra day that the WHERE builders add to the end
            // date is not shown here.
            var dtEnd = GetDataByKey(dyFilter, "FEndDate") != string.Empty ? Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).Date.ToShortDateString() : string.Empty;

            result.AddTitle("FOrgNames", org);
            result.AddTitle("FDeptNames", dept);
            result.AddTitle("FOrderAccoTypeName", accCapt);
            // With neither date set, the title is just " ~ ".
            result.AddTitle("FDateRange", string.Format("{0} ~ {1}", dtStart, dtEnd));


            return result;
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // GetBillData creates and fills tableName before the base implementation runs, so the
            // table already holds rows at that point.
            GetBillData(filter, tableName);

            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader result = new ReportHeader();
            // Each header key must equal a column alias produced by GetIntegralChargeBillSql or
            // GetReChargeBillSql, because the rows come from that table.
            result.AddChild("FItemOrg", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            result.AddChild("FItemDept", new LocaleValue(ResManager.LoadKDString("部门", "016032000000624", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            result.AddChild("FOrderAccoType", new LocaleValue(ResManager.LoadKDString("账户类型", "016032000000700", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            result.AddChild("FBillNo", new LocaleValue(ResManager.LoadKDString("充值单号", "016032000000700", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            result.AddChild("FDatetime", new LocaleValue(ResManager.LoadKDString("充值时间", "016032000000656", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            // Integral reports show FIntegral and no currency, because the integral SELECT has no
            // currency column. Store reports show FAmount and FCurrency.
            if (BaseFunc.IsInteAccByFilter(filter))
            {
                result.AddChild("FIntegral", new LocaleValue(ResManager.LoadKDString("充值积分", "016032000000657", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }
            else
            {
                result.AddChild("FAmount", new LocaleValue(ResManager.LoadKDString("充值金额", "016032000000657", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                result.AddChild("FCurrency", new LocaleValue(ResManager.LoadKDString("币别", "016032000000700", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, false);
            }

            result.AddChild("FOperator", new LocaleValue(ResManager.LoadKDString("操作人", "016032000000700", SubSystemType.MOB), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            return result;
        }

        /// <summary>
        /// 取账户充值数据
        /// </summary>
        private void GetBillData(IRptParams filter, string tableName)
        {
            // Only one SELECT goes into the builder, so the derived table below never mixes the
            // two sources.
            StringBuilder sb = new StringBuilder();
            // 当前语言参数
            string lcid = this.Context.UserLocale.LCID.ToString();

            if (BaseFunc.IsInteAccByFilter(filter))
            {
                // 积分账户充值数据
                sb.AppendLine(this.GetIntegralChargeBillSql(filter, lcid));
            }
            else
            {
                // 门店充值单数据
                sb.AppendLine(this.GetReChargeBillSql(filter, lcid));
            }

            // SELECT ... INTO creates tableName from the chosen query. FIdentityId numbers the
            // rows from 1, newest FDatetime first. For three bills, the most recent gets 1 and the
            // oldest gets 3.
            string strSql = string.Format(@"/*dialect*/select ROW_NUMBER() OVER(ORDER BY a.FDatetime desc) as FIdentityId, a.* into {0} from ({1}) as a", tableName, sb.ToString());
            DBUtils.Execute(this.Context, strSql);


        }

        private string GetIntegralChargeBillSql(IRptParams filter, string lcid)
        {
            StringBuilder sb = new StringBuilder();

            // Integral rows get a fixed account-type text. FDatetime shows the approval date,
            // while GetIntegralWhere filters on FCHARGEDATE.
            sb.AppendLine("SELECT ");
            sb.AppendLine("ol.FNAME as FItemOrg, --门店");
            sb.AppendLine("dl.FNAME as FItemDept, --部门");
            sb.AppendLine("'积分充值单' as FOrderAccoType, --门店订货账户类型");
            sb.AppendLine("IRB.FAPPROVEDATE as FDatetime,--充值日期");
            sb.AppendLine("IRBD.FINTEGRAL as FIntegral, --积分");
            sb.AppendLine("u.FNAME as FOperator, --操作人");
            sb.AppendLine("IRB.FBillNo as FBillNo --充值单号");
            // Rows come from the detail table, one per detail line, with org and department taken
            // from that line. The header join is LEFT, but the WHERE tests IRB columns, so a
            // detail row without a matching header is dropped.
            sb.AppendLine("FROM T_MOB_InteRechgBillD IRBD ");
            sb.AppendLine("LEFT JOIN T_MOB_InteRechgBill IRB on IRB.FID=IRBD.FID");
            // The org name join is INNER: a row whose org has no name in this locale is left out.
            // The department join is LEFT, so a missing department only leaves FItemDept null.
            sb.AppendLine(string.Format("inner join T_ORG_ORGANIZATIONS_L ol on IRBD.FOrgId = ol.FORGID and ol.FLOCALEID = {0}", lcid));
            sb.AppendLine(string.Format("left join T_BD_DEPARTMENT_L dl on IRBD.FDept = dl.FDEPTID and dl.FLOCALEID = {0}", lcid));
            // Only rows whose approver id matches a user row remain.
            sb.AppendLine("inner join T_SEC_USER u on IRB.FAPPROVERID = u.FUSERID ");

            sb.AppendLine(this.GetIntegralWhere(filter));

            return sb.ToString();
        }

        private string GetReChargeBillSql(IRptParams filter, string lcid)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select");
            sb.AppendLine("ol.FNAME as FItemOrg, --门店");
            sb.AppendLine("dl.FNAME as FItemDept, --部门");
            sb.AppendLine("ct.FCAPTION as FOrderAccoType, --门店订货账户类型");
            // SQL Server style 20 gives "yyyy-mm-dd hh:mi:ss". varchar(19) holds exactly those 19
            // characters, so the seconds are kept and fractions are cut off.
            sb.AppendLine("CONVERT(varchar(19), r.FDate, 20) as FDatetime, --充值时间");
            sb.AppendLine("r.FRechargeAmount as FAmount, --充值金额");
            sb.AppendLine("cl.FNAME as FCurrency, --币别");
            sb.AppendLine("u.FNAME as FOperator, --操作人");
            sb.AppendLine("r.FBillNo as FBillNo --充值单号");
            sb.AppendLine("from T_MOB_RechargeBill r WITH (NOLOCK)");
            sb.AppendLine(string.Format("inner join T_ORG_ORGANIZATIONS_L ol on r.FRechargeOrgId = ol.FORGID and ol.FLOCALEID = {0}", lcid));
            sb.AppendLine(string.Format("left join T_BD_DEPARTMENT_L dl on r.FRechargeDeptId = dl.FDEPTID and dl.FLOCALEID = {0}", lcid));
            // The currency join is INNER, so a bill needs a currency name in the user's locale to
            // appear.
            sb.AppendLine(string.Format("inner join T_BD_CURRENCY_L cl on r.FCurrencyId = cl.FCURRENCYID and cl.FLOCALEID = {0}", lcid));
            sb.AppendLine("inner join T_SEC_USER u on r.FOperatorId = u.FUSERID");
            // The enum captions are joined in the user's language, so one enum value matches at
            // most one caption row.
            sb.AppendLine("left join (SELECT A.FENUMID,A.FVALUE,B.FCAPTION FROM T_META_FORMENUMITEM A ");
            sb.AppendLine(string.Format(" INNER JOIN T_META_FORMENUMITEM_L B ON A.FENUMID=B.FENUMID AND B.FLOCALEID = {0} ", lcid));
            // The enum items are limited to one enum by its FID, and each bill's FChargeAccType is
            // matched to FVALUE. The join is LEFT, so a value with no caption still yields the
            // row, with a null FOrderAccoType.
            sb.AppendLine(" WHERE A.FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6') ct on r.FChargeAccType=ct.FVALUE ");



            sb.AppendLine(this.GetWhere(filter));

            return sb.ToString();
        }


        /// <summary>
        /// 通用条件
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            var sb = new StringBuilder();

            // The base clause keeps only bills with FDocumentStatus 'C' and FCancelStatus 'A'.
            // Every later condition is appended with "and".
            sb.AppendLine(" where r.FDocumentStatus = 'C' and r.FCancelStatus = 'A' ");

            if (GetDataByKey(dyFilter, "FBeginDate") != string.Empty)
            {
                // 登记日期
                var dtStart = Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).Date;
                // The start date is cut to midnight and written as a quoted date literal, so a
                // bill at any time on that day passes ">=".
                sb.Append(string.Format(" and r.FDate >= '{0}'", dtStart.ToShortDateString()));
            }

            if (GetDataByKey(dyFilter, "FEndDate") != string.Empty)
            {
                // 登记日期
                var dtEnd = Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).Date;
                // The end date is also cut to midnight, then moved one day on. The strict "<" test
                // therefore admits every bill on the chosen end day. An end value of 18:30 on day
                // D becomes "< midnight of D+1", which still admits a bill at 23:59 on D.
                dtEnd = dtEnd.AddDays(1);
                sb.Append(string.Format(" and r.FDate < '{0}'", dtEnd.ToShortDateString()));
            }

            // Each entry of FOrgMul holds the org object under the same key, and its "Id" is used.
            // Ids 100 and 200 give " and r.FRechargeOrgId in (100,200)". An empty selection adds
            // no condition, so all orgs pass.
            var orgCol = dyFilter["FOrgMul"] as DynamicObjectCollection;

            if (orgCol.Count > 0)
            {
                var orgIds = orgCol.Select(item => { var org = item["FOrgMul"] as DynamicObject; return org["Id"]; });
                sb.Append(string.Format(" and r.FRechargeOrgId in ({0})", string.Join(",", orgIds)));
            }

            // 部门
            var deptCol = dyFilter["FDeptMul"] as DynamicObjectCollection;
            // Departments follow the org rule. No selection means no department condition.
            if (deptCol.Count > 0)
            {
                var deptIds = deptCol.Select(item => { var dept = item["FDeptMul"] as DynamicObject; return dept["Id"]; });
                sb.Append(string.Format(" and r.FRechargeDeptId in ({0})", string.Join(",", deptIds)));
            }

            // The account-type condition applies only here. A null or empty value adds nothing,
            // and any other value is converted to an int before it goes into the SQL.
            if (dyFilter["FOrderAccoType"] != null && dyFilter["FOrderAccoType"].ToString() != "")
            {
                var acctype = Convert.ToInt32(dyFilter["FOrderAccoType"]);
                sb.Append(string.Format(" and r.FChargeAccType = {0}", acctype));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 积分账户充值条件
        /// </summary>
        private string GetIntegralWhere(IRptParams filter)
        {
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            var sb = new StringBuilder();

            // Integral bills take the same status rule, date window and org/department lists, but
            // filter on the integral header and detail columns. There is no account-type
            // condition.
            sb.AppendLine(" where IRB.FDocumentStatus = 'C' and IRB.FCancelStatus = 'A' ");

            if (GetDataByKey(dyFilter, "FBeginDate") != string.Empty)
            {
                var dtStart = Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).Date;
                sb.Append(string.Format(" and IRB.FCHARGEDATE >= '{0}'", dtStart.ToShortDateString()));
            }

            if (GetDataByKey(dyFilter, "FEndDate") != string.Empty)
            {
                var dtEnd = Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).Date;
                dtEnd = dtEnd.AddDays(1);
                // Same end-date rule as GetWhere: midnight of the next day with a strict "<".
                sb.Append(string.Format(" and IRB.FCHARGEDATE < '{0}'", dtEnd.ToShortDateString()));
            }

            var orgCol = dyFilter["FOrgMul"] as DynamicObjectCollection;

            if (orgCol.Count > 0)
            {
                var orgIds = orgCol.Select(item => { var org = item["FOrgMul"] as DynamicObject; return org["Id"]; });
                // The org and department filters use the detail row's FOrgId and FDept, the same
                // columns the SELECT joins for names.
                sb.Append(string.Format(" and IRBD.FOrgId in ({0})", string.Join(",", orgIds)));
            }

            // 部门
            var deptCol = dyFilter["FDeptMul"] as DynamicObjectCollection;
            if (deptCol.Count > 0)
            {
                var deptIds = deptCol.Select(item => { var dept = item["FDeptMul"] as DynamicObject; return dept["Id"]; });
                sb.Append(string.Format(" and IRBD.FDept in ({0})", string.Join(",", deptIds)));
            }
            return sb.ToString();
        }

        #region 基础方法
        /// <summary>
        /// 按指定键取值
        /// </summary>
        /// <param name="dy">过滤条件.</param>
        /// <param name="key">查询主键.</param>
        /// <returns>Value</returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns string.Empty when the object is null, the key's value is null, or the value
            // is only whitespace. Callers can therefore treat string.Empty as "not set" before
            // calling Convert.ToDateTime.
            return ((dy != null) && (dy[key] != null) && !string.IsNullOrWhiteSpace(dy[key].ToString())) ? dy[key].ToString() : string.Empty;
        }

        /// <summary>
        /// 获取组织名称集合
        /// </summary>
        /// <param name="dyFilter">过滤条件.</param>
        /// <returns>组织名称集合.</returns>
        private string GetOrgNameList(DynamicObject dyFilter)
        {
            string result = string.Empty;
            DynamicObjectCollection orgs = dyFilter["FOrgMul"] as DynamicObjectCollection;
            foreach (DynamicObject item in orgs)
            {
                DynamicObject org = item["FOrgMul"] as DynamicObject;
                // Each entry adds a leading ";", so two orgs build ";[01]A;[02]B".
                result += string.Format(";[{0}]{1}", org["Number"], org["Name"]);
            }
            if (result.Length > 0)
            {
                // Substring(1) removes the leading separator, leaving "[01]A;[02]B". With no
                // selection the result is "".
                return result.Substring(1);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 获取部门名称集合
        /// </summary>
        /// <param name="dyFilter">过滤条件.</param>
        /// <returns>部门名称集合.</returns>
        private string GetDeptNameList(DynamicObject dyFilter)
        {
            string result = string.Empty;
            DynamicObjectCollection depts = dyFilter["FDeptMul"] as DynamicObjectCollection;
            foreach (DynamicObject item in depts)
            {
                DynamicObject dept = item["FDeptMul"] as DynamicObject;
                // Same format as the org list: each department adds ";[Number]Name".
                result += string.Format(";[{0}]{1}", dept["Number"], dept["Name"]);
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
        /// <summary>
        /// 获取列表名称集合
        /// </summary>
        /// <param name="dyFilter">过滤条件.</param>
        /// <param name="strField">字段名.</param>
        /// <returns></returns>
        private string GetEntityNameList(DynamicObject dyFilter, string strField)
        {
            // Puts a ";" before every item except the first, so no trimming is needed. Only each
            // entry's Number is written, not its Name.
            StringBuilder sbCol = new StringBuilder();
            DynamicObjectCollection cols = dyFilter[strField] as DynamicObjectCollection;
            foreach (DynamicObject item in cols)
            {
                if (sbCol.Length > 0)
                {
                    sbCol.Append(";");
                }
                // As in the other list helpers, each collection entry holds its object under the
                // same field name as the collection.
                DynamicObject col = item[strField] as DynamicObject;
                sbCol.Append(string.Format("{0}", col["Number"]));
            }
            return sbCol.ToString();
        }

        #endregion


    }
}
