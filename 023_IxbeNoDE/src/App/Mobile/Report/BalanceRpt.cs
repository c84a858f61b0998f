/*
 * Builds the account balance report. The platform calls Initialize, then
 * BuilderReportSqlAndTempTable, which runs one SQL statement to fill the temp table it names.
 * GetReportTitles turns the same custom filter into header text. The WHERE clause (GetWhere) and
 * the titles both read the multi-select collections FOrgMul, FDeptMul and FOrderAccountMul. In
 * each of these, every row holds the chosen object under the same key as the collection itself.
 * The aliases in the query's select list become the temp table's column names.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Mobile.Report
{
    /// <summary>
    /// 账户余额查询表
    /// </summary>
    [Description("账户余额查询表服务端插件")]
    public class BalanceRpt : SysReportBaseService
    {
        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            base.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.IsUIDesignerColumns = true;
        }

        /// <summary>
        /// Organizations and departments appear as "[number]name" entries, while order accounts
        /// appear by number only.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            string orgNameList = GetOrgNameList(customFilter);
            string deptNameList = GetDeptNameList(customFilter);
            string orderAccountNameList = GetEntityNameList(customFilter, "FOrderAccountMul");
            reportTitles.AddTitle("FOrgNames", orgNameList);
            reportTitles.AddTitle("FDeptNames", deptNameList);
            reportTitles.AddTitle("FOrderAccountNames", orderAccountNameList);
            return reportTitles;
        }

        /// <summary>
        ///按字段取动态列表中各行的编码
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <param name="strField"></param>
        /// <returns></returns>
        private string GetEntityNameList(DynamicObject dyFilter, string strField)
        {
            // The separator goes before every item except the first, so numbers A01 and A02 give
            // "A01;A02" and an empty collection gives "". strField is read twice: once for the
            // collection and once for the object inside each row.
            StringBuilder sb = new StringBuilder();
            DynamicObjectCollection dyCollection = dyFilter[strField] as DynamicObjectCollection;
            foreach (DynamicObject dyRow in dyCollection)
            {
                if (sb.Length > 0)
                {
                    sb.Append(";");
                }
                DynamicObject dyOrg = dyRow[strField] as DynamicObject;
                sb.Append(string.Format("{0}", dyOrg["Number"]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 生成报表临时表数据
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // GetBillData creates tableName with SELECT ... INTO, so it must run before the base
            // method is handed the same table name, and the table must not exist yet.
            this.GetBillData(filter, tableName);
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 获取账户余额查询表数据
        /// </summary>
        private void GetBillData(IRptParams filter, string tableName)
        {
            StringBuilder sbSql = new StringBuilder();
            // The locale ID is put straight into the SQL to pick the rows in the user's language
            // from each _L name table.
            string strLCID = this.Context.UserLocale.LCID.ToString(); //当前用户语言ID

            // Organizations drive the query, so an organization with no balance row still appears,
            // with amounts of 0 from ISNULL. The total is available plus frozen, so 300 and 50
            // give 350. Order accounts join only on the creating organization, so each balance row
            // repeats once per account of that organization. FOrderAccount holds the account
            // number.
            sbSql.AppendLine($@"select
ol.FORGID as FId,
ol.FNAME as FItemOrg, --门店
dl.FNAME as FItemDept, --部门
OA.FNUMBER as FOrderAccount, --账户名称 
cl.FNAME as FCurrency, --币别
(ISNULL(b.FAVAILABLEAMOUNT, 0) + ISNULL(b.FFREEZEAMOUNT, 0)) as FTotalAmount, --当前总余额
ISNULL(b.FAVAILABLEAMOUNT, 0) as FAvailableAmount, --当前可用余额
ISNULL(b.FFREEZEAMOUNT, 0) as FFreezeAmount --当前冻结金额
from T_ORG_ORGANIZATIONS_L ol
left join T_MOB_Balance b on ol.FORGID = b.FORGID
left join T_BD_DEPARTMENT_L dl on b.FDEPTID = dl.FDEPTID and dl.FLOCALEID = {strLCID}
left join T_BD_CURRENCY_L cl on b.FCURRENCYID = cl.FCURRENCYID and cl.FLOCALEID = {strLCID}
left join (select SOA.FID,SOA.FNUMBER,SOA.FCREATEORGID,SOA.FOPENINGDEPARTMENT,SOAL.FNAME from T_SCMS_StoreOrderAccount SOA " +
    $@"left join T_SCMS_StoreOrderAccount_L SOAL on SOAL.FID=SOA.FID and SOAL.FLOCALEID = {strLCID}" +
")" + $@" OA on OA.FCREATEORGID=ol.FORGID --and OA.FOPENINGDEPARTMENT = b.FDEPTID
{GetWhere(filter)}
");

            // ROW_NUMBER numbers rows from 1 in descending FId order as FIdentityId, and SELECT
            // INTO creates tableName from the wrapped query.
            string strSql = string.Format("/*dialect*/select ROW_NUMBER() OVER(ORDER BY a.FId desc) as FIdentityId, a.* into {0} from ({1}) as a", tableName, sbSql.ToString());
            DBUtils.Execute(this.Context, strSql);
        }

        /// <summary>
        /// 获取查询条件
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            var filterArgs = filter.FilterParameter;
            DynamicObject dyFilter = filterArgs.CustomFilter;
            StringBuilder sbWhere = new StringBuilder();
            // "1 = 1" lets each later condition start with " and" whichever filters are set. The
            // organization-name locale is limited here rather than in a join.
            sbWhere.AppendLine("where 1 = 1 and ol.FLOCALEID = " + Context.UserLocale.LCID.ToString());

            // An empty selection adds no condition, so every organization is included. Ids 100 and
            // 101 give " and ol.FOrgId in (100,101)".
            DynamicObjectCollection orgs = dyFilter["FOrgMul"] as DynamicObjectCollection;
            if (orgs.Count > 0)
            {
                var ids = from item in orgs
                          select item["FOrgMul"] as DynamicObject
                          into item
                          select item["Id"];
                sbWhere.Append(string.Format(" and ol.FOrgId in ({0})", string.Join(",", ids)));
            }

            // This tests the left-joined balance row b, so choosing any department also drops
            // organizations that have no balance row.
            DynamicObjectCollection dept = dyFilter["FDeptMul"] as DynamicObjectCollection;
            if (dept.Count > 0)
            {
                var ids = from item in dept
                          select item["FDeptMul"] as DynamicObject
                          into item
                          select item["Id"];
                sbWhere.Append(string.Format(" and b.FDeptId in ({0})", string.Join(",", ids)));
            }

            // Filters on the joined order account, so choosing any account drops organizations
            // that have no matching account.
            DynamicObjectCollection orderAccount = dyFilter["FOrderAccountMul"] as DynamicObjectCollection;
            if (orderAccount.Count > 0)
            {
                var ids = from item in orderAccount
                          select item["FOrderAccountMul"] as DynamicObject
                          into item
                          select item["Id"];
                sbWhere.Append(string.Format(" and OA.FID in ({0})", string.Join(",", ids)));
            }

            return sbWhere.ToString();
        }

        /// <summary>
        /// 门店
        /// </summary>
        private string GetOrgNameList(DynamicObject dyFilter)
        {
            // Each entry gets a leading ";" that Substring(1) strips at the end, so two stores
            // give "[01]A;[02]B" and no selection gives "".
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
            // Builds the department list the same way as the organization list: "[number]name"
            // entries joined by ";", or "" when nothing is chosen.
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
