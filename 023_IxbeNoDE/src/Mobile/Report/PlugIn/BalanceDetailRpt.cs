/*
 * Builds the account balance transaction report from T_MOB_BalanceDetail.
 * BuilderReportSqlAndTempTable calls GetBillData, which fills the platform-named temp table from
 * one query filtered by GetWhere. GetReportHeaders declares the columns in code, and swaps the
 * amount captions between points wording and money wording depending on
 * BaseFunc.IsInteAccByFilter. GetReportTitles renders the same filter (organizations, departments,
 * account type name and date range) as header text. GetDataByKey is the shared reader that turns
 * missing or blank filter values into an empty string; both the titles and GetWhere rely on it for
 * the dates.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Mobile.Report.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Mobile.Report.PlugIn
{
    [Description("账户余额流水表服务端插件")]
    public class BalanceDetailRpt : SysReportBaseService
    {
        public override void Initialize()
        {
            base.Initialize();
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
        }

        /// <summary>
        /// The title values come from the same custom filter that GetWhere turns into SQL, so the
        /// header text matches the filtered rows.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            string orgNameList = this.GetOrgNameList(customFilter);
            string deptNameList = this.GetDeptNameList(customFilter);

            // The account type title text comes from BaseFunc, which is given the context and the
            // whole custom filter.
            string accountTypeName = BaseFunc.GetAccountTypeName(this.Context, customFilter);
            // A set date is reduced to its date part and written with the current culture's short
            // date pattern. An unset date stays empty, so the range title then reads " ~ "
            // followed by the end date.
            string beginDate = this.GetDataByKey(customFilter, "FBeginDate") == string.Empty ? string.Empty : Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).Date.ToShortDateString();
            string endDate = this.GetDataByKey(customFilter, "FEndDate") == string.Empty ? string.Empty : Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).Date.ToShortDateString();
            reportTitles.AddTitle("FOrgNames", orgNameList);
            reportTitles.AddTitle("FDeptNames", deptNameList);
            reportTitles.AddTitle("FOrderAccoTypeName", accountTypeName);
            reportTitles.AddTitle("FDateRange", string.Format("{0} ~ {1}", beginDate, endDate));
            return reportTitles;
        }

        /// <summary>
        /// Each child key names a column of the temp table filled by GetBillData. The captions are
        /// loaded through ResManager and tagged with the user's locale.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader reportHeader = new ReportHeader();
            reportHeader.AddChild("FItemOrg", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            reportHeader.AddChild("FItemDept", new LocaleValue(ResManager.LoadKDString("部门", "016032000000624", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            reportHeader.AddChild("FAccountType", new LocaleValue(ResManager.LoadKDString("账户类型", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            reportHeader.AddChild("FCurrency", new LocaleValue(ResManager.LoadKDString("币别", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, false);
            // Only the captions change between the points case and the money case; the column keys
            // FPayAmount and FAvailableAmount stay the same, so the query needs no change.
            if (BaseFunc.IsInteAccByFilter(filter))
            {
                reportHeader.AddChild("FPayAmount", new LocaleValue(ResManager.LoadKDString("积分", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                reportHeader.AddChild("FAvailableAmount", new LocaleValue(ResManager.LoadKDString("当前积分", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }
            else
            {
                reportHeader.AddChild("FPayAmount", new LocaleValue(ResManager.LoadKDString("金额", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                reportHeader.AddChild("FAvailableAmount", new LocaleValue(ResManager.LoadKDString("当前金额", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }
            reportHeader.AddChild("FBillType", new LocaleValue(ResManager.LoadKDString("单据类型", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            reportHeader.AddChild("FBillNo", new LocaleValue(ResManager.LoadKDString("单据编号", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            reportHeader.AddChild("FFormOperationType", new LocaleValue(ResManager.LoadKDString("单据操作类型", "016032000000656", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            reportHeader.AddChild("FDatetime", new LocaleValue(ResManager.LoadKDString("操作时间", "016032000000624", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlDateTime, true);
            reportHeader.AddChild("FPaymentType", new LocaleValue(ResManager.LoadKDString("事务类型", "016032000000700", SubSystemType.INV), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            return reportHeader;
        }

        /// <summary>
        /// Joins the Number of each selected object with ";", putting the separator before every
        /// item but the first. An empty collection gives "".
        /// </summary>
        private string GetEntityNameList(DynamicObject dyFilter, string strField)
        {
            StringBuilder numberList = new StringBuilder();
            DynamicObjectCollection selectedRows = dyFilter[strField] as DynamicObjectCollection;
            foreach (DynamicObject current in selectedRows)
            {
                if (numberList.Length > 0)
                {
                    numberList.Append(";");
                }
                DynamicObject baseData = current[strField] as DynamicObject;
                numberList.Append(string.Format("{0}", baseData["Number"]));
            }
            return numberList.ToString();
        }

        /// <summary>
        /// 生成报表临时表数据
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // GetBillData creates tableName with SELECT ... INTO, so it runs before the base
            // method receives the same table name.
            this.GetBillData(filter, tableName);
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 取账户余额流水表数据
        /// </summary>
        private void GetBillData(IRptParams filter, string tableName)
        {
            StringBuilder sql = new StringBuilder();
            string strLCID = Context.UserLocale.LCID.ToString();
            // Every detail row appears, and all name lookups are left joins, so a missing name
            // comes back as null rather than dropping the row. CONVERT style 20 cut to 19
            // characters gives "yyyy-mm-dd hh:mi:ss". The payment type is matched by its value
            // code in T_MOB_PAYMENTTYPE before its localized name is read. An operation type id of
            // 0 shows '无' instead of a looked-up name.
            sql.AppendLine($@"select
b.FID as FId,
ol.FNAME as FItemOrg, --门店
dl.FNAME as FItemDept, --部门
CONVERT(varchar(19), b.FDATE, 20) FDatetime, --操作时间
pl.FNAME as FPaymentType, --操作类型
cl.FNAME as FCurrency, --币别
b.FPAYAMOUNT as FPayAmount, --金额
b.FBALANCE as FAvailableAmount, --当前金额
bl.FNAME as FBillType, --单据类型
b.FBILLNO as FBillNo, --单据编号
(case when b.FFormOperationTypeId = 0 then '无' else fotl.FNAME end) as FFormOperationType, --单据操作类型
b.FACCOUNTTYPE
from T_MOB_BalanceDetail b
left join T_ORG_ORGANIZATIONS_L ol on b.FOrgId = ol.FORGID and ol.FLOCALEID = {strLCID}
left join T_BD_DEPARTMENT_L dl on b.FDEPTID = dl.FDEPTID and dl.FLOCALEID = {strLCID}
left join T_BD_CURRENCY_L cl on b.FCurrencyId = cl.FCURRENCYID and cl.FLOCALEID = {strLCID}
left join T_BAS_BILLTYPE_L bl on b.FBillTypeId = bl.FBILLTYPEID and bl.FLOCALEID = {strLCID}
left join T_MOB_PAYMENTTYPE p on b.FPaymentType = p.FVALUE
left join T_MOB_PAYMENTTYPE_L pl on p.FID = pl.FID and pl.FLOCALEID = {strLCID}
left join T_MDL_FORMOPERATIONTYPE_L fotl on b.FFormOperationTypeId = fotl.FID and fotl.FLOCALEID = {strLCID}
{GetWhere(filter)}
");

            // Numbers rows from 1 in descending FId order as FIdentityId while creating tableName
            // from the wrapped query.
            string getSql = string.Format("/*dialect*/select ROW_NUMBER() OVER(ORDER BY a.FId desc) as FIdentityId, a.* into {0} from ({1}) as a", tableName, sql.ToString());
            DBUtils.Execute(this.Context, getSql);
        }

        /// <summary>
        /// 获取账户余额流水表查询条件
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            StringBuilder whereSql = new StringBuilder();
            // "1 = 1" lets every optional condition below start with " and".
            whereSql.AppendLine("where 1 = 1");
            DateTime dateTime;
            // The lower bound is inclusive from midnight of the begin day. The date string follows
            // the current culture's short date pattern and is parsed by the database.
            if (this.GetDataByKey(customFilter, "FBeginDate") != string.Empty)
            {
                DateTime beginDate = Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate"));
                dateTime = beginDate.Date;
                whereSql.Append(string.Format(" and b.FDate >= '{0}'", dateTime.ToShortDateString()));
            }
            if (this.GetDataByKey(customFilter, "FEndDate") != string.Empty)
            {
                // The end day moves to the next midnight and is compared with "<", so any time on
                // day D, even 23:59, passes while midnight of D+1 does not.
                dateTime = Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).Date;
                dateTime = dateTime.AddDays(1.0);
                whereSql.Append(string.Format(" and b.FDate < '{0}'", dateTime.ToShortDateString()));
            }
            // An empty organization selection adds no condition. Ids 100 and 101 give " and
            // b.FOrgId in (100,101)".
            DynamicObjectCollection orgRows = customFilter["FOrgMul"] as DynamicObjectCollection;
            if (orgRows.Count > 0)
            {
                IEnumerable<object> orgIds = from item in orgRows
                                            select item["FOrgMul"] as DynamicObject into item
                                            select item["Id"];
                whereSql.Append(string.Format(" and b.FOrgId in ({0})", string.Join(",", orgIds)));
            }
            // Departments follow the same rule: nothing chosen means no department condition.
            DynamicObjectCollection deptRows = customFilter["FDeptMul"] as DynamicObjectCollection;
            if (deptRows.Count > 0)
            {
                IEnumerable<object> deptIds = from item in deptRows
                                             select item["FDeptMul"] as DynamicObject into item
                                             select item["Id"];
                whereSql.Append(string.Format(" and b.FDeptId in ({0})", string.Join(",", deptIds)));
            }
            // The account type is applied only when it is set and not empty text. Convert.ToInt32
            // throws FormatException if the value is not numeric.
            if (customFilter["FOrderAccoType"] != null && customFilter["FOrderAccoType"].ToString() != "")
            {
                int accountType = Convert.ToInt32(customFilter["FOrderAccoType"]);
                whereSql.Append(string.Format(" and b.FACCOUNTTYPE = {0}", accountType));
            }
            return whereSql.ToString();
        }

        /// <summary>
        /// 从DynamicObject取指定Key值
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns "" for a null object, a null value or whitespace text; otherwise it returns
            // the value's ToString(), which callers parse back with Convert.ToDateTime for dates.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 门店
        /// </summary>
        private string GetOrgNameList(DynamicObject dyFilter)
        {
            // The leading ";" of the first entry is removed by Substring(1), so two stores give
            // "[01]A;[02]B" and no selection gives "".
            string str = string.Empty;
            DynamicObjectCollection dyCollection = dyFilter["FOrgMul"] as DynamicObjectCollection;
            foreach (DynamicObject dyRow in dyCollection)
            {
                DynamicObject dyOrg = dyRow["FOrgMul"] as DynamicObject;
                str += string.Format(";[{0}]{1}", dyOrg["Number"], dyOrg["Name"]);
            }
            if (str.Length > 0)
            {
                return str.Substring(1);
            }
            return "";
        }

        /// <summary>
        /// 部门
        /// </summary>
        private string GetDeptNameList(DynamicObject dyFilter)
        {
            // Departments are listed the same way as organizations: "[number]name" entries joined
            // by ";", or "" when none are chosen.
            string str = string.Empty;
            DynamicObjectCollection dyCollection = dyFilter["FDeptMul"] as DynamicObjectCollection;
            foreach (DynamicObject dyRow in dyCollection)
            {
                DynamicObject dyCsutomer = dyRow["FDeptMul"] as DynamicObject;
                str += string.Format(";[{0}]{1}", dyCsutomer["Number"], dyCsutomer["Name"]);
            }
            if (str.Length > 0)
            {
                return str.Substring(1);
            }
            return "";
        }
    }
}
