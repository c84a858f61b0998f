/*
 * Builds a stored-value commission report: for each organization and waiter it sums refilling
 * amounts from card journal rows, picks one commission role for that person and applies tiered
 * rates. Initialize loads commission settings for every organization first, then user-role rows
 * limited to the role ids in those settings, so GetAllParams must run before GetAllRole.
 * BuilderReportSqlAndTempTable creates a temporary table, bulk-inserts the computed rows, copies
 * them with a sequence column into the framework's table and then truncates the temporary table.
 * GetWhere builds the SQL conditions and also sets _role, which InsertTmpTbl reads only after its
 * GetReport call has run GetWhere.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;


namespace IxbeNo.DE.App.CRM.Report
{
    [Description("储值提成报表")]
    public class StoreCommissionRpt : SysReportBaseService
    {
        /// <summary>
        /// Name of the per-run temporary table, set by CreateTmpTbl. CreateTmpTable,
        /// SendDataToSysTbl and the truncate step read it, so it stays empty until
        /// BuilderReportSqlAndTempTable starts.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        /// <summary>
        /// Holds one entry per organization and role id, each carrying the amount bands for that
        /// pair. GetAllParams fills it during Initialize.
        /// </summary>
        private List<StroeCommissionSetting> StroeCommissionSettingLst;//储值业绩提成设置   
        /// <summary>
        /// Flat user memberships of organization, user and role. GetSql limits them to role ids
        /// found in the commission settings.
        /// </summary>
        private List<StoreManRole> storeManRole;//用户对应的角色
        /// <summary>
        /// Role id chosen in the filter, held as a string, or empty when no role is chosen.
        /// GetWhere sets it on every query and InsertTmpTbl compares it.
        /// </summary>
        private string _role;

        /// <summary>
        /// The lists are created anew before loading. Settings must load before roles because
        /// GetSql builds the role condition from StroeCommissionSettingLst. With no settings,
        /// GetSql returns an empty string and users of every role are loaded.
        /// </summary>
        public override void Initialize()
        {
            StroeCommissionSettingLst = new List<StroeCommissionSetting>();
            storeManRole = new List<StoreManRole>();
            //加载全部的参数
            this.GetAllParams();
            //人员角色
            this.GetAllRole();
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("储值提成报表", Context.UserLocale.LCID);
            base.Initialize();
            SetDecimalControl();


        }

        /// <summary>
        /// Returns the base titles when no creator organization is chosen. Otherwise it builds
        /// titles for the dates and the employee number range.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
           
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            //如果当前表未执行“过滤”，不显示报表抬头                   
            if (customFilter["FCreatorOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FCreatorOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles headerTitle = new ReportTitles();
            // Each date title is added only when its filter value is non-blank, so
            // Convert.ToDateTime never receives an empty string here.
            if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "FBeginDate")))
            {
                headerTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "FEndDate")))
            {
                headerTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
            }
          
            //查询范围(员工)
            headerTitle.AddTitle("FUserNumberScope", this.GetObjRange(customFilter, "FBeginNumber", "FEndNumber", "Number", "Name"));
            return headerTitle;
        }

        /// <summary>
        /// Header keys must match the column names written into the temporary table. FOrgId and
        /// FType are stored in that table but get no header, so they are not shown as columns.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            var reportColumnInfo = filter.FilterParameter.ColumnInfo;
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            #region
            header.AddChild("FOrgIdName", new LocaleValue(ResManager.LoadKDString("储值组织", "016024000000467", SubSystemType.BOS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FNumber", new LocaleValue(ResManager.LoadKDString("员工编码", "016024000000468", SubSystemType.BOS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FName", new LocaleValue(ResManager.LoadKDString("员工名称", "016024000000469", SubSystemType.BOS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FTypeName", new LocaleValue(ResManager.LoadKDString("员工角色", "016024000000470", SubSystemType.BOS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FPorfermance", new LocaleValue(ResManager.LoadKDString("储值业绩", "016024000000471", SubSystemType.BOS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FCommissionAmt", new LocaleValue(ResManager.LoadKDString("提成金额", "016024000000472", SubSystemType.BOS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            #endregion
            return header;
        }

        /// <summary>
        /// 加载全部的参数
        /// </summary>
        private void GetAllParams() {
            // Only FORGID is used below. The WHERE on a.FLOCALEID drops organizations that have no
            // name row for locale 2052, even though the join is written as a left join.
            string sql = $@"select t.FORGID,a.FNAME  from T_ORG_ORGANIZATIONS t left join T_ORG_ORGANIZATIONS_L a on t.FORGID=a.FORGID where a.FLOCALEID=2052";
          DataTable dt=  DBUtils.ExecuteDataSet(this.Context, sql).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                    long stockOrgId = Convert.ToInt64(dt.Rows[i]["FORGID"]);
                    // Settings are loaded once per organization, so every organization that has
                    // the commission parameter adds its own entries.
                    GetSingleParams(stockOrgId);
                }
                } 
        }
        /// <summary>
        /// 加载单个业务单元参数
        /// </summary>
        protected void GetSingleParams(long stockOrgId)
        {
            //存储业绩参数设置
          object commissionSetObj = Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(this.Context, stockOrgId, 0, "JALMEREN_CRM_SystemParameter", "JALMEREN_Entity", 0);
            if (commissionSetObj != null)
            {             
                    DynamicObjectCollection commissionSets = (DynamicObjectCollection)commissionSetObj;
                    if (commissionSets != null && commissionSets.Count > 0)
                    {
                        foreach (var item in commissionSets)
                        {
                            int userTypeId = Convert.ToInt32(GetDataByKey(item, "FUSERTYPE_Id"));//用户角色
                            int fpriority = Convert.ToInt32(GetDataByKey(item, "FPRIORITY"));//优先级
                            int FlowerAmt = Convert.ToInt32(GetDataByKey(item, "FFLOWERAMT"));//储值金额下限
                            int FupperAmt = Convert.ToInt32(GetDataByKey(item, "FUPPERAMT"));//储值金额上限
                            var Frate = Convert.ToDecimal(GetDataByKey(item, "FRATE"));//提成比例
                        StroeCommissionSetting storelst = new StroeCommissionSetting();
                        //判断是否有重复
                        if (StroeCommissionSettingLst.Exists(m => m.FOrgID == stockOrgId))
                            {
                                // The organization already has a setting for this role, so only a
                                // band is appended to it.
                                if (StroeCommissionSettingLst.FindAll(m => m.FOrgID == stockOrgId).Exists(m => m.FuserTypeId == userTypeId))
                                {
                               
                                    NumSet numSet = new NumSet();
                                    numSet.FFlowAmt = FlowerAmt;
                                    numSet.FUpperAmt = FupperAmt;
                                    numSet.FRate = Frate;
                                    StroeCommissionSettingLst.Find(m => m.FOrgID == stockOrgId && m.FuserTypeId == userTypeId).IntervalLst.Add(numSet);
                                }
                            else
                            {
                                    storelst.FOrgID = stockOrgId;
                                    storelst.FuserTypeId = Convert.ToInt32(GetDataByKey(item, "FUSERTYPE_Id"));
                                    storelst.FPriority = fpriority;
                                    NumSet numSet = new NumSet();
                                numSet.FFlowAmt = FlowerAmt;
                                numSet.FUpperAmt = FupperAmt;
                                numSet.FRate = Frate;
                                storelst.IntervalLst.Add(numSet);
                                StroeCommissionSettingLst.Add(storelst);
                            }                           
                        }
                            else
                            {
                                storelst.FOrgID = stockOrgId;
                                storelst.FuserTypeId = Convert.ToInt32(GetDataByKey(item, "FUSERTYPE_Id"));
                                storelst.FPriority = fpriority;
                            NumSet numSet = new NumSet();
                            numSet.FFlowAmt = FlowerAmt;
                            numSet.FUpperAmt = FupperAmt;
                            numSet.FRate = Frate;
                            storelst.IntervalLst.Add(numSet);
                            StroeCommissionSettingLst.Add(storelst);
                        }
                        }
                    }
                }
            return;
        }


        //获取人员的角色信息
        protected void GetAllRole() {
            // Roles are reached through the user-organization row, so each role row carries that
            // membership's organization. Rows without a role map come back with a null FROLEID and
            // are skipped below. GetSql appends the role restriction.
            string sql = $@"select b.FORGID,a.FUSERID,a.FNAME ,c.FROLEID,d.FNAME as FRoleName   from T_SEC_USER a left join  t_sec_userorg b on b.FUSERID=a.FUSERID left join t_sec_userrolemap c on c.FENTITYID=b.FENTITYID left join T_SEC_ROLE_L d on d.FROLEID=c.FROLEID {GetSql()}  order by b.FORGID , a.FUSERID";
            DataTable dt = DBUtils.ExecuteDataSet(this.Context, sql).Tables[0];
            if (dt.Rows.Count > 0)
            {
                bool result =false;
                int roleid = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                     // ToString of a null database value is empty and fails TryParse, so users
                     // without a role are left out. A user with several roles yields one
                     // StoreManRole per role.
                     result= int.TryParse(dt.Rows[i]["FROLEID"].ToString(),out roleid);
                    if (result) {
                        StoreManRole storemanrol = new StoreManRole();
                        storemanrol.FOrgId = Convert.ToInt32(dt.Rows[i]["FORGID"]);
                        storemanrol.FUserId = Convert.ToInt32(dt.Rows[i]["FUSERID"]);
                        storemanrol.FName = dt.Rows[i]["FNAME"].ToString();
                        storemanrol.FUserTypeId =Convert.ToInt32(dt.Rows[i]["FROLEID"]);
                        storemanrol.FRoleName= dt.Rows[i]["FRoleName"].ToString();
                        storeManRole.Add(storemanrol);
                    }


                }
            }


            return;

        }

        //查询条件
        private string GetSql() {
            string sql = "";
            // Only FUserTypeId is filled here; the list just collects distinct role ids.
            List<ManRole> mlst = new List<ManRole>();
            foreach (var item in StroeCommissionSettingLst) {
               
                if (!mlst.Exists(m=>m.FUserTypeId==item.FuserTypeId)) {
                    ManRole manrole = new ManRole();
                    manrole.FUserTypeId = item.FuserTypeId;                  
                    mlst.Add(manrole);
                }

            }
            // The counter makes the first id open the clause with "where" and each later one join
            // it with "or".
            int i = 0;
            foreach (var item in mlst) {
                if (i==0)
                {
                    sql += $" where  d.FROLEID={item.FUserTypeId} ";
                }
                else {
                    sql += $"or d.FROLEID={item.FUserTypeId} ";
                }
                i++;
            }
           

            return sql;
        }

        /// <summary>
        /// 获取报表原始数据
        /// </summary>
        /// <returns></returns>
        private DataTable GetReport(IRptParams filter)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@" select t.FORGID as FOrgId,b.FNAME as FOrgIdName ,t.FWaiter as FUserId,a.FNUMBER as FNumber,a.FNAME,SUM(t.FREALFILLINGAMOUNT) as FPorfermance   from T_CRM_CARDJOURNALACCOUNT t 
left join T_SEC_USER a on a.FUSERID=t.FWaiter 
left join T_ORG_ORGANIZATIONS_L b on b.FORGID=t.FORGID 
where t.FOPTYPE='A' and t.FISCANCELED=0 and b.FLOCALEID='2052' and t.FWaiter!=0 ");
            // Every clause GetWhere emits starts with AND, so it can be appended directly after
            // the fixed conditions.
            sb.Append($" {GetWhere(filter)} ");
            // The name columns are grouped as well so that they can be selected beside the sum.
            sb.Append(" group by t.FWaiter ,a.FNAME,t.FORGID,a.FNUMBER,b.FNAME order by t.FORGID ");
            DataTable dt = DBUtils.ExecuteDataSet(this.Context, sb.ToString()).Tables[0];


            return dt;
        }

        ///获取sql
        private string GetWhere(IRptParams filter)
        {
            StringBuilder strSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            var parentReportFilter = filter.GetParentReportFilter();
            // Organization ids are split on commas, trimmed and kept only if they parse as long.
            // Example: "101, x,102" becomes "101,102". If nothing is left, "AND 1<>1" returns no
            // rows instead of all organizations.
            string orgIds = string.Join(",", GetDataByKey(customFilter, "FCreatorOrgId").Split(',').Select(x => x.Trim()).Where(x => { long id; return long.TryParse(x, out id); }));
            if (orgIds.Length > 0)
            {
                strSql.AppendLine($@" AND t.FOrgId IN ({orgIds}) ");
            }
            else
            {
                strSql.AppendLine(" AND 1<>1 ");
            }
            // _role is reset on each call, so a role chosen in an earlier query does not carry
            // over when the field is cleared.
            if (GetDataByKey(customFilter, "FUserType").Length > 0)
            {
                _role = customFilter["FUserType_Id"].ToString();
            }
            else
            {
                _role = string.Empty;
            }
            // 过滤日期范围-起始值
            if (GetDataByKey(customFilter, "FBeginDate").Length > 0)
            {
                // The begin date is inclusive.
                strSql.AppendLine($@" AND t.FDATE >= '{SqlEscape(customFilter["FBeginDate"].ToString())}'");
            }

            // 过滤日期范围-结束值
            if (GetDataByKey(customFilter, "FEndDate").Length > 0)
            {
                // Comparing below the day after the end date keeps rows from any time during the
                // end day. An end day D matches everything before the start of D+1.
                strSql.AppendLine($@" AND t.FDATE < DATEADD(DAY,1,'{SqlEscape(customFilter["FEndDate"].ToString())}') ");
            }
            // 过滤员工编码-起始值
            if (GetDataByKey(customFilter, "FBeginNumber").Length > 0 && ((DynamicObject)customFilter["FBeginNumber"])["FNumber"] != null)
            {
                strSql.AppendLine($@" AND a.FNUMBER >= '{SqlEscape(((DynamicObject)customFilter["FBeginNumber"])["FNumber"].ToString())}' ");
            }
            // 过滤员工编码-结束值
            if (GetDataByKey(customFilter, "FEndNumber").Length > 0 && ((DynamicObject)customFilter["FEndNumber"])["FNumber"] != null)
            {
                strSql.AppendLine($@" AND a.FNUMBER <= '{SqlEscape(((DynamicObject)customFilter["FEndNumber"])["FNumber"].ToString())}' ");
            }
            filter.FilterParameter.QuickFilterString = "";
            return strSql.ToString();
        
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside its quoted SQL literal. A null value
        /// becomes an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }


        /// <summary>
        /// Gets a fresh temporary table name and creates the table in its own RequiresNew scope.
        /// The DDL therefore commits apart from any surrounding transaction.
        /// </summary>
        private void CreateTmpTbl()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);     
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine($" CREATE TABLE {tmpRptTbl} ( ");
            // FGUID fills itself through NEWID because the in-memory table from CreateTmpTable has
            // no FGUID column.
            strSql.AppendLine($"     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            // FOrgId and FType are text columns, although InsertTmpTbl writes numeric ids into
            // them.
            strSql.AppendLine($"     FOrgId NVARCHAR(100)  NULL, ");
            strSql.AppendLine($"     FOrgIdName NVARCHAR(100)  NULL, ");
            strSql.AppendLine($"     FNumber NVARCHAR(100)  NULL, ");
            strSql.AppendLine($"     FName NVARCHAR(100)  NULL, ");
            strSql.AppendLine($"     FType NVARCHAR(100)  NULL, ");
            strSql.AppendLine($"     FTypeName NVARCHAR(100)  NULL, ");
            strSql.AppendLine($"     FPorfermance  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine($"     FCommissionAmt  DECIMAL(23,10) NOT NULL DEFAULT(0) ");
            strSql.AppendLine($" ); ");
            using (KDTransactionScope kDTransactionScope = new KDTransactionScope(
                System.Transactions.TransactionScopeOption.RequiresNew))
            {
                dbService.Execute(this.Context, strSql.ToString());
                kDTransactionScope.Complete();
            }

        }


        /// <summary>
        /// Column list for the SELECT in SendDataToSysTbl; it must stay in step with the columns
        /// created in CreateTmpTbl.
        /// </summary>
        private string GetRptFieldSql()
        {
            return $@"
               FGUID,
               FOrgId, 
               FOrgIdName,
               FNumber,
               FName,
               FType,
               FTypeName,
               FPorfermance, 
               FCommissionAmt";
        }

        /// <summary>
        /// In-memory rows for the bulk insert. The table carries the tmpRptTbl name, and its
        /// columns match the SQL table except FGUID, which takes its default.
        /// </summary>
        private DataTable CreateTmpTable()
        {
            DataTable dt = new DataTable(tmpRptTbl);
            DataColumn dc = new DataColumn("FOrgId", typeof(string));           
            dt.Columns.Add(dc);
            dc = new DataColumn("FOrgIdName", typeof(string));           
            dt.Columns.Add(dc);
                    
            dc = new DataColumn("FNumber", typeof(string));          
            dt.Columns.Add(dc);

            dc = new DataColumn("FName", typeof(string));           
            dt.Columns.Add(dc);

            //储值角色
            dc = new DataColumn("FType", typeof(string));          
            dt.Columns.Add(dc);

            //角色名称
            dc = new DataColumn("FTypeName", typeof(string));            
            dt.Columns.Add(dc);

            dc = new DataColumn("FPorfermance", typeof(decimal));           
            dt.Columns.Add(dc);

            //提成金额
            dc = new DataColumn("FCommissionAmt", typeof(decimal));           
            dt.Columns.Add(dc);


            return dt;
        }

        /// <summary>
        /// For each aggregated row, the organization's settings are sorted by ascending FPriority.
        /// The first setting whose role the user holds in that organization decides the role and
        /// the commission. Rows with no matching setting are not written.
        /// </summary>
        private void InsertTmpTbl(IRptParams filter)
        {
            DataRow row;
            //创建一个临时的dt
            DataTable dtReport = this.CreateTmpTable();

            DataTable dt = GetReport(filter);

            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    row = dtReport.NewRow();

                    int FOrgId = Convert.ToInt32(dt.Rows[i]["FOrgId"]);
                    int FUserId = Convert.ToInt32(dt.Rows[i]["FUserId"]);
                    decimal FPorfermance = Convert.ToDecimal(dt.Rows[i]["FPorfermance"]);
                    decimal FCommissionAmt = 0;
                       //获取业务组织对应的参数
                       List<StroeCommissionSetting> storeCommissionLst = StroeCommissionSettingLst.FindAll(m => m.FOrgID == FOrgId);
                        //按照优先级排序
                        storeCommissionLst = storeCommissionLst.OrderBy(m => m.FPriority).ToList();
                    // Without a role filter, a matching user gives exactly one row; the break
                    // stops at the lowest FPriority role they hold.
                    if (string.IsNullOrEmpty(_role))
                    {
                        
                        foreach (var item in storeCommissionLst) //因为设置的时候,肯定不存在一个业绩组织中有重复的人员角色,所以无需考虑累计
                        {
                            //判断是否满足条件
                            if (storeManRole.FindAll(m => m.FOrgId == FOrgId&&m.FUserId== FUserId).Exists(t => t.FUserTypeId == item.FuserTypeId))
                            {
                                row["FOrgId"] = dt.Rows[i]["FOrgId"];
                                row["FOrgIdName"] = dt.Rows[i]["FOrgIdName"];
                                row["FNumber"] = dt.Rows[i]["FNumber"];
                                row["FName"] = dt.Rows[i]["FNAME"];
                                row["FType"] = item.FuserTypeId;
                                // The check above guarantees an entry for this organization and
                                // role, so Find returns one. The name is taken from whichever user
                                // holds that role in the organization.
                                row["FTypeName"] = storeManRole.Find(m => m.FOrgId == FOrgId && m.FUserTypeId== item.FuserTypeId).FRoleName;
                                row["FPorfermance"] = dt.Rows[i]["FPorfermance"];
                                
                                    //计算佣金
                                    var commset = storeCommissionLst.Find(m => m.FuserTypeId == item.FuserTypeId);
                                    // A band fully passed earns (upper − lower) × rate / 100, and
                                    // the band holding the performance earns (performance − lower)
                                    // × rate / 100. Example: bands 0–1000 at 2 and 1000–5000 at 3
                                    // with performance 3000 give 1000×2/100 = 20 plus 2000×3/100 =
                                    // 60, total 80.
                                    foreach (var x in commset.IntervalLst)
                                    {
                                        if (FPorfermance > x.FUpperAmt)
                                        {
                                            FCommissionAmt += (x.FUpperAmt - x.FFlowAmt) * x.FRate / 100;
                                        }
                                        if ((FPorfermance > x.FFlowAmt) && (FPorfermance <= x.FUpperAmt))
                                        {
                                            FCommissionAmt += (FPorfermance - x.FFlowAmt) * x.FRate / 100;
                                        }
                                    }
                                

                                row["FCommissionAmt"] = FCommissionAmt;
                                dtReport.Rows.Add(row);
                                break;

                            }
                        }
                    }
                    else {
                        //用户角色不为空，则只取该角色的数据 
                     
                        int FUserTypeId=-1;
                        // With a role filter, the role is still the first one by priority that the
                        // user holds. The row is kept only if that role equals the chosen one.
                        // Example: role 5 has priority 1 and role 7 priority 2; a user holding
                        // both is dropped when filtering on 7. With no match FUserTypeId stays -1.
                        foreach (var item in storeCommissionLst)
                        {
                            if (storeManRole.FindAll(m => m.FOrgId == FOrgId && m.FUserId == FUserId).Exists(t => t.FUserTypeId == item.FuserTypeId))
                            {
                                FUserTypeId = item.FuserTypeId;
                                break;
                            }


                        }
                        if (FUserTypeId.ToString() == _role)
                        { 
                            var commset = storeCommissionLst.Find(m => m.FuserTypeId == FUserTypeId);
                            row["FOrgId"] = dt.Rows[i]["FOrgId"];
                            row["FOrgIdName"] = dt.Rows[i]["FOrgIdName"];
                            row["FNumber"] = dt.Rows[i]["FNumber"];
                            row["FName"] = dt.Rows[i]["FNAME"];
                            row["FType"] = FUserTypeId;
                            row["FTypeName"] = storeManRole.Find(m => m.FOrgId == FOrgId && m.FUserTypeId == FUserTypeId).FRoleName;
                            row["FPorfermance"] = dt.Rows[i]["FPorfermance"];

                            // The same banded formula as the unfiltered branch is applied here.
                            foreach (var x in commset.IntervalLst)
                            {
                                if (FPorfermance > x.FUpperAmt)
                                {
                                    FCommissionAmt += (x.FUpperAmt - x.FFlowAmt) * x.FRate / 100;
                                }
                                if ((FPorfermance > x.FFlowAmt) && (FPorfermance <= x.FUpperAmt))
                                {
                                    FCommissionAmt += (FPorfermance - x.FFlowAmt) * x.FRate / 100;
                                }
                            }
                                             

                            row["FCommissionAmt"] = FCommissionAmt;
                            dtReport.Rows.Add(row);
                        }


                    }
                   

                }
            }

            dtReport.EndInit();
            // All computed rows reach the database in one call after the loop.
            DBUtils.BulkInserts(this.Context, dtReport);
            dtReport.BeginInit();
        }
        /// <summary>
        /// Copies the temporary table into the framework's table with SELECT INTO and adds the
        /// sequence column from KSQL_SEQ. That column follows the user's sort string, or FOrgId
        /// when no sort is set.
        /// </summary>
        private void SendDataToSysTbl(IRptParams filter, string tableName)
        {
            StringBuilder strSql = new StringBuilder();
        

            string seqSql;
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.SortString))
            {
                seqSql = string.Format(KSQL_SEQ, filter.FilterParameter.SortString);
            }
            else
            {
                seqSql = string.Format(KSQL_SEQ, "FOrgId ");
            }
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(GetRptFieldSql());
            strSql.AppendLine($@" , {seqSql} INTO {tableName} FROM {tmpRptTbl} ");
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.FilterString))
            {
                // The framework filter string goes in as is.
                strSql.AppendLine($" WHERE {filter.FilterParameter.FilterString} ");
            }

            Kingdee.BOS.App.Data.DBUtils.Execute(this.Context, strSql.ToString());
        }
        /// <summary>
        /// Each call creates a new temporary table. Truncating after the copy empties it once its
        /// rows are in tableName, and the table itself is left in place.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // 1、创建一个临时表
            CreateTmpTbl();
            //2 先构建原始数据插入临时表
            InsertTmpTbl(filter);
            //3按照依次插入临时表数据
            SendDataToSysTbl(filter, tableName);
            StringBuilder strSql = new StringBuilder();
        
            strSql.AppendLine($" TRUNCATE TABLE {tmpRptTbl} ");
            Kingdee.BOS.App.Data.DBUtils.Execute(this.Context, strSql.ToString());

        }


        /// <summary>
        /// 设置金额精度
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField;          
            decimalControlField = new DecimalControlField()
            {
                ByDecimalControlFieldName = "FPorfermance",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            decimalControlFieldList.Add(decimalControlField);       
            decimalControlField = new DecimalControlField()
            {
                ByDecimalControlFieldName = "FCommissionAmt",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            decimalControlFieldList.Add(decimalControlField);      
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }


        /// <summary>
        /// Formats a range as "Number(Name)--Number(Name)", leaving one side open when that bound
        /// is missing. With neither bound it returns the localized text for all. Example: from A01
        /// (Tea) only gives "A01(Tea)--".
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            var result = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = $@"{GetDataByKey(from, "Number")}({GetDataByKey(from, "Name")})";
                result += "--";
                result += $@"{GetDataByKey(to, "Number")}({GetDataByKey(to, "Name")})";
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = $@"{GetDataByKey(from, "Number")}({GetDataByKey(from, "Name")})";
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += $@"{GetDataByKey(to, "Number")}({GetDataByKey(to, "Name")})";
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BOS, new object[0]);
            }
            return result;
        }

        /// <summary>
        /// Returns the value's text, or an empty string for a null object, a null or blank value,
        /// or any exception such as a missing key. Callers test Length &gt; 0 on the result instead
        /// of checking for null.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            var result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = dy[key].ToString();
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }




    }
    /// <summary>
    /// One organization and role pair with its priority and amount bands. IntervalLst is created
    /// with the object, so bands can be added at once.
    /// </summary>
    public class StroeCommissionSetting {
        public long FOrgID { get; set; }
        public int FuserTypeId { get; set; }
        public int FPriority { get; set; }
        public List<NumSet> IntervalLst = new List<NumSet>();
    }

    /// <summary>
    /// One commission band: whole-number lower and upper amounts and a rate in percent, which
    /// InsertTmpTbl divides by 100.
    /// </summary>
    public class NumSet{
        public int FFlowAmt { get; set; }
        public int FUpperAmt { get; set; }
        public decimal FRate { get; set; }
    }
    /// <summary>
    /// One membership of a user in a role within an organization, loaded by GetAllRole. FName holds
    /// the user's name.
    /// </summary>
    public class StoreManRole
    {
        public int FOrgId { get; set; }
        public int FUserId { get; set; }
        public string FName { get; set; }
        public int FUserTypeId { get; set; }
        public string FRoleName { get; set; }
    }
    /// <summary>
    /// Used by GetSql only to collect distinct role ids; FRoleName is never set there.
    /// </summary>
    public class ManRole
    {
        public int FUserTypeId { get; set; }
        public string FRoleName { get; set; }
    }
}
