/*
 * Keeps per-role POS permission flags in step between working tables and the main permission
 * tables, and audits how base data has been assigned across organizations. IntiData seeds five
 * "Mid" tables with a '0' row for each active item and role pair they lack. GetEntryData and
 * GetTreeData read those tables and their names for display. The Save methods write edited flags
 * to the Mid tables and then copy changed rows into the main tables; they share the two builder
 * fields below, so calls on one instance must not overlap. Check fills t_TALNOVEL_CheckResult with
 * assignment gaps between a creating and a using organization, ShowResult reads them back, and
 * ResetRowversion deletes stored row versions for chosen tables and orgs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.VerificationHelper;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// Implements IPermissionControlService by building SQL text and running it through DBUtils,
    /// either as a batch of SqlObject statements or as a single query or script. Numeric inputs
    /// (role, org, parent and locale IDs) are formatted straight into the text. String inputs that
    /// are spliced into SQL pass through SafeIdList or SafeName first, and task table lists have
    /// their single quotes doubled.
    /// </summary>
    public class PermissionControlService : IPermissionControlService
    {
        /// <summary>
        /// Shared builder reused by IntiData, GetEntryData, GetTreeData and the Save methods; each
        /// statement is built in it, copied out with ToString and then cleared for the next one, so
        /// its contents matter only between one Clear and the next. Check declares a local builder
        /// with the same name, which hides this field inside that method.
        /// </summary>
        StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// Statement list handed to DBUtils.ExecuteBatch. IntiData and the Save methods clear it at
        /// entry and add statements in the order the database must run them, so moving an Add call
        /// changes execution order.
        /// </summary>
        List<SqlObject> lstSql = new List<SqlObject>();

        /// <summary>
        /// 只保留数字、逗号和空格的ID列表
        /// </summary>
        private static string SafeIdList(string ids)
        {
            // Null and empty input are returned as given rather than turned into an empty string.
            if (string.IsNullOrEmpty(ids))
            {
                return ids;
            }
            // Only characters are filtered, not structure, so ",,7" stays ",,7" and "1 2" stays "1
            // 2".
            return new string(ids.Where(ch => char.IsDigit(ch) || ch == ',' || ch == ' ').ToArray());
        }

        /// <summary>
        /// 只保留字母、数字和下划线的表名
        /// </summary>
        private static string SafeName(string name)
        {
            // Null and empty names come back unchanged.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // Only letters, digits and underscores survive, because the name is spliced in as a
            // table name. For example "t_TALNOVEL_FoodGroup" stays the same and "a b.c" becomes "abc".
            return new string(name.Where(ch => char.IsLetterOrDigit(ch) || ch == '_').ToArray());
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public bool IntiData(Context ctx, long lRoleID)
        {
            // Resets the statement list so statements queued by an earlier call on this instance
            // are not run again.
            lstSql.Clear();
            //食品权限
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_FoodPermissionInfoMid') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_FoodPermissionInfoMid");
            // Every SqlObject in this method carries an empty parameter list, since all values are
            // already written into the text.
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_POSPermissionInfoMid') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_POSPermissionInfoMid");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_ReasonPermissionInfoMid') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_ReasonPermissionInfoMid");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_MobilePOSPerInfoMid') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_MobilePOSPerInfoMid");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            //食品权限
            sbSql.Clear();
            // One candidate row per active food row whose use org is also active, paired with the
            // role through the FRoleID filter, with all five flags '0'. Because T_SEC_ROLE only
            // joins through that filter, a role ID that does not exist yields no rows and nothing
            // is seeded. Example: three active food rows, two used by org 100 and one by org 200,
            // give three rows for role 7.
            sbSql.AppendLine("select FRoleID,ForgID,FoodID as FFoodID,'0' as FCanOrder,'0' as FCanCancel,'0' as FCanFree,'0' as FCanDisc,'0' as FCanDiscAll ");
            sbSql.AppendLine("into #t_TALNOVEL_FoodPermissionInfoMid ");
            sbSql.AppendLine("from POS_FoodDef f,T_ORG_ORGANIZATIONS o,T_SEC_ROLE r where f.FUSEORGID = o.FORGID and f.FDocumentstatus='C' and f.FForbidStatus='A' and o.FDocumentstatus='C' and o.FForbidStatus='A'");
            // lRoleID is a long, so the formatted text holds only digits and possibly a minus
            // sign.
            sbSql.AppendLine(string.Format("and r.FRoleID = {0}", lRoleID));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            sbSql.Clear();
            // Copies into the permanent Mid table only the candidates whose role, org and food are
            // not already present; the left join filtered on b.FOrgID is null is the anti-join
            // that keeps existing flags from being overwritten. A second run therefore inserts
            // only rows for foods or orgs that became active since the first.
            sbSql.AppendLine("insert into t_TALNOVEL_FoodPermissionInfoMid(FROLEID, FORGID, FFOODID, FCANORDER, FCANCANCEL, FCANFREE, FCANDISC, FCANDISCALL)");
            sbSql.AppendLine("select a.FROLEID, a.FORGID, a.FFOODID, a.FCANORDER, a.FCANCANCEL, a.FCANFREE, a.FCANDISC, a.FCANDISCALL");
            sbSql.AppendLine("from #t_TALNOVEL_FoodPermissionInfoMid a ");
            sbSql.AppendLine("left join t_TALNOVEL_FoodPermissionInfoMid b on b.FORGID = a.FORGID and b.FROLEID = a.FROLEID and b.FFOODID = a.FFOODID ");
            sbSql.AppendLine("where b.FOrgID is null ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            //功能权限
            sbSql.Clear();
            // Function permissions have no organization: every SYS_Purpose row is paired with the
            // role, one row per purpose.
            sbSql.AppendLine("select FRoleID,FID as FPermissionID,'0' as FHasPermission ");
            sbSql.AppendLine("into #t_TALNOVEL_POSPermissionInfoMid ");
            sbSql.AppendLine("from SYS_Purpose ,T_SEC_ROLE r");
            sbSql.AppendLine(string.Format("where r.FRoleID = {0}", lRoleID));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            sbSql.Clear();
            // Same anti-join as for foods, keyed on role and permission ID only.
            sbSql.AppendLine("insert into t_TALNOVEL_POSPermissionInfoMid(FROLEID, FPERMISSIONID, FHASPERMISSION) ");
            sbSql.AppendLine("select a.FROLEID, a.FPERMISSIONID, a.FHASPERMISSION ");
            sbSql.AppendLine("from #t_TALNOVEL_POSPermissionInfoMid a ");
            sbSql.AppendLine("left join t_TALNOVEL_POSPermissionInfoMid b on b.FROLEID = a.FROLEID and b.FPERMISSIONID = a.FPERMISSIONID ");
            sbSql.AppendLine("where b.FROLEID is null ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            //取消原因权限
            sbSql.Clear();
            // Cancel reasons follow the food shape: each active reason paired with its active use
            // org and the role.
            sbSql.AppendLine("select FRoleID,FOrgID,c.FID as FReasonID,'0' as FHasPermission  ");
            sbSql.AppendLine("into #t_TALNOVEL_ReasonPermissionInfoMid ");
            sbSql.AppendLine("from POS_Cause c,T_ORG_ORGANIZATIONS o,T_SEC_ROLE r ");
            sbSql.AppendLine("where c.FDocumentstatus='C' and c.FForbidStatus='A' and o.FDocumentstatus='C' and o.FForbidStatus='A' and c.FUseOrgID=o.FOrgID");
            sbSql.AppendLine(string.Format("and r.FRoleID = {0}", lRoleID));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            sbSql.Clear();
            // The anti-join keys on role, org and reason, so the same reason ID under two orgs
            // gives two Mid rows.
            sbSql.AppendLine("insert into t_TALNOVEL_ReasonPermissionInfoMid(FROLEID, FORGID, FREASONID, FHASPERMISSION) ");
            sbSql.AppendLine("select a.FROLEID, a.FORGID, a.FREASONID, a.FHASPERMISSION ");
            sbSql.AppendLine("from #t_TALNOVEL_ReasonPermissionInfoMid a ");
            sbSql.AppendLine("left join t_TALNOVEL_ReasonPermissionInfoMid b on b.FROLEID = a.FROLEID and b.FORGID = a.FORGID and b.FREASONID = a.FREASONID ");
            sbSql.AppendLine("where b.FROLEID is null ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));


            //支付方式权限
            sbSql.Clear();
            // Pay types come from settlement types, each with its active use org. This temp table
            // is named with an "Md" suffix, and unlike the other four it is dropped only in the
            // clean-up section at the end.
            sbSql.AppendLine("select FRoleID,FOrgID,c.FID as FPayTypeID,'0' as FHasPermission  ");
            sbSql.AppendLine("into #t_TALNOVEL_PayTypePermissionInfoMd ");
            sbSql.AppendLine("from T_BD_SETTLETYPE c,T_ORG_ORGANIZATIONS o,T_SEC_ROLE r ");
            sbSql.AppendLine("where c.FDocumentstatus='C' and c.FForbidStatus='A' and o.FDocumentstatus='C' and o.FForbidStatus='A' and c.FUseOrgID=o.FOrgID");
            sbSql.AppendLine(string.Format("and r.FRoleID = {0}", lRoleID));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            sbSql.Clear();
            // The anti-join matches on role and pay type only, so a pay type the role already has
            // under one org is not inserted again under another org.
            sbSql.AppendLine("insert into t_TALNOVEL_PayTypePermissionInfoMid(FROLEID, FORGID, FPayTypeID, FHASPERMISSION) ");
            sbSql.AppendLine("select a.FROLEID, a.FORGID, a.FPayTypeID, a.FHASPERMISSION ");
            sbSql.AppendLine("from #t_TALNOVEL_PayTypePermissionInfoMd a ");
            sbSql.AppendLine("left join t_TALNOVEL_PayTypePermissionInfoMid b on b.FROLEID = a.FROLEID and b.FPayTypeID = a.FPayTypeID ");
            sbSql.AppendLine("where b.FROLEID is null ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            //手机POS权限
            sbSql.Clear();
            // Mobile POS permissions mirror function permissions: every SYS_PURPOSE_MOBILE row
            // paired with the role, with no org.
            sbSql.AppendLine("select FRoleID,FID as FPermissionID,'0' as FHasPermission ");
            sbSql.AppendLine("into #t_TALNOVEL_MobilePOSPerInfoMid ");
            sbSql.AppendLine("from SYS_PURPOSE_MOBILE ,T_SEC_ROLE r");
            sbSql.AppendLine(string.Format("where r.FRoleID = {0}", lRoleID));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            sbSql.Clear();
            // Anti-join on role and permission ID, as for function permissions.
            sbSql.AppendLine("insert into t_TALNOVEL_MobilePOSPerInfoMid(FROLEID, FPERMISSIONID, FHASPERMISSION) ");
            sbSql.AppendLine("select a.FROLEID, a.FPERMISSIONID, a.FHASPERMISSION ");
            sbSql.AppendLine("from #t_TALNOVEL_MobilePOSPerInfoMid a ");
            sbSql.AppendLine("left join t_TALNOVEL_MobilePOSPerInfoMid b on b.FROLEID = a.FROLEID and b.FPERMISSIONID = a.FPERMISSIONID ");
            sbSql.AppendLine("where b.FROLEID is null ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            //食品
            sbSql.Clear();
            // Clean-up: the temp tables are dropped at the end of the same batch, so none of them
            // outlives this call.
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_FoodPermissionInfoMid') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_FoodPermissionInfoMid");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            //功能
            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_POSPermissionInfoMid') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_POSPermissionInfoMid");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            //取消原因
            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_ReasonPermissionInfoMid') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_ReasonPermissionInfoMid");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            //支付方式权限
            sbSql.Clear();
            // The only drop statement for the pay-type temp table.
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_PayTypePermissionInfoMd') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_PayTypePermissionInfoMd");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            //手机POS
            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#t_TALNOVEL_MobilePOSPerInfoMid') ");
            sbSql.AppendLine("DROP TABLE #t_TALNOVEL_MobilePOSPerInfoMid");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            //执行
            DBUtils.ExecuteBatch(ctx, lstSql);
            // There is no false path: the method returns true whenever ExecuteBatch returns.
            return true;
        }

        /// <summary>
        /// 查询分录数据
        /// </summary>
        public DynamicObjectCollection GetEntryData(Context ctx, string entity, long roleID, long parentID, string orgIDs)
        {
            // Returns the grid rows for one entity key: entity picks the query, roleID and orgIDs
            // narrow it, and parentID selects a tree node, with 0 meaning no node filter for the
            // food, function and task queries. Names come from the _L tables for the user's
            // locale, and where those are inner joins an item with no name in that locale is left
            // out. A key that matches no case leaves sql as the empty string.
            sbSql.Clear();
            string sql = string.Empty;
            // orgIDs is filtered because it is placed inside IN (...); roleID and parentID are
            // longs and enter the text as plain numbers.
            orgIDs = SafeIdList(orgIDs);
            // Keys are compared exactly, as a C# switch on string does, so "FEntityFood" and
            // "fentityfood" are different keys.
            switch (entity)
            {
                case "FEntityFood":
                    // Reads the food flags seeded by IntiData and edited by SaveFoodPermission,
                    // adding org, food and group names. The food join requires the food to be used
                    // by the row's org and to have forbid status 'A', so a food row that no longer
                    // meets that leaves the grid while its Mid row stays.
                    sbSql.AppendLine("select o.FOrgID as FOrgID,ol.FName as FOrgName,f.FoodID as FFoodID,f.FNumber as FFoodNumber,fl.FName as FFoodName,gl.FName as FGroupName,FCanOrder,FCanCancel,FCanFree,FCanDisc,FCanDiscAll");
                    sbSql.AppendLine("from t_TALNOVEL_FoodPermissionInfoMid p");
                    sbSql.AppendLine("inner join POS_FoodDef f on f.FoodID = p.FFoodID and p.FORGID = f.FUSEORGID AND f.FFORBIDSTATUS='A' ");
                    // FLocaleID is compared with the user's LCID, an integer, so food names appear
                    // in the user's language.
                    sbSql.AppendLine(string.Format("inner join POS_FoodDef_L fl on fl.FoodID = f.FoodID and fl.FLocaleID={0}", ctx.UserLocale.LCID));
                    sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS o on o.FORGID = f.FUseOrgID");
                    sbSql.AppendLine(string.Format("inner join T_ORG_ORGANIZATIONS_L ol on ol.FOrgID=o.FOrgID and ol.FLocaleID={0}", ctx.UserLocale.LCID));
                    // Food groups are left-joined, so a food without a group still appears, with a
                    // null FGroupName.
                    sbSql.AppendLine("left join t_TALNOVEL_FoodGroup g on g.FID=f.FFoodGroup");
                    sbSql.AppendLine(string.Format("left join t_TALNOVEL_FoodGroup_L gl on gl.FID = g.FID and gl.FLocaleID={0}", ctx.UserLocale.LCID));
                    sbSql.AppendLine("inner join T_SEC_ROLE r on r.FRoleID=p.FRoleID");
                    // parentID 0 lists every food of the chosen orgs; any other value keeps only
                    // foods whose FFoodGroup equals it. Example: parentID 12, roleID 7 and orgIDs
                    // "100,200" give where f.FFoodGroup=12 and p.FRoleID=7 and p.FOrgID in
                    // (100,200).
                    if (parentID == 0)
                    {
                        sbSql.AppendLine(string.Format("where p.FRoleID={0} and p.FOrgID in ({1})", roleID, orgIDs));
                    }
                    else
                    {
                        sbSql.AppendLine(string.Format("where f.FFoodGroup={0} and p.FRoleID={1} and p.FOrgID in ({2})", parentID, roleID, orgIDs));
                    }
                    sql = sbSql.ToString();
                    break;
                case "FEntityPOS":
                    // Function permissions ignore orgIDs, because their Mid rows carry no org.
                    sbSql.AppendLine("select f.FID as FPermissionID,fl.FName as FPermissionName,fl.Note as FNote,p.FHasPermission");
                    sbSql.AppendLine("from t_TALNOVEL_POSPermissionInfoMid p");
                    sbSql.AppendLine("inner join SYS_Purpose f on f.FID = p.FPermissionID");
                    sbSql.AppendLine(string.Format("inner join SYS_Purpose_L fl on fl.FID = f.FID and fl.FLocaleID= {0}", ctx.UserLocale.LCID));
                    sbSql.AppendLine("inner join T_SEC_ROLE r on r.FRoleID=p.FRoleID");
                    // The group filter is always written and then removed by text replacement when
                    // parentID is 0, leaving just where 1=1 and p.FRoleID=roleID.
                    sbSql.AppendLine(string.Format("where 1=1 and f.FPurpGroup={0} and p.FRoleID={1}", parentID, roleID));
                    sql = sbSql.ToString();
                    if (parentID == 0)
                    {
                        // Replace looks for the exact text the format produces for 0; for parentID
                        // 5 the text reads "and f.FPurpGroup=5" and stays in place.
                        sql = sql.Replace("and f.FPurpGroup=0", "");
                    }
                    break;
                case "FEntityCancelReason":
                    sbSql.Clear();
                    // Reason rows return the cause flags IsOut and IsFree beside the permission
                    // flag, aliased FIsOut and FIsFree, and the org column is aliased
                    // FReasonOrgID.
                    sbSql.AppendLine("select p.FReasonID as FReasonID,c.FNumber as  FReasonNumber,cl.FName as FReasonName,o.FOrgID as FReasonOrgID,ol.FName as FReasonOrgName, ");
                    sbSql.AppendLine("c.IsOut as FIsOut,");    //[外卖取消原因]
                    sbSql.AppendLine("c.IsFree as FIsFree,");  //[免单取消原因]
                    sbSql.AppendLine("p.FHasPermission");
                    sbSql.AppendLine("from t_TALNOVEL_ReasonPermissionInfoMid p");
                    // The cause must be used by the Mid row's org, so a reason row is shown only
                    // under the org it belongs to.
                    sbSql.AppendLine("inner join POS_Cause c on c.FID=p.FReasonID and c.FUSEORGID = p.FOrgID");
                    // The status filter sits in this join's ON clause; on an inner join this keeps
                    // only causes with status 'C' and forbid status 'A', just as a WHERE condition
                    // would.
                    sbSql.AppendLine(string.Format("inner join POS_Cause_L cl on cl.FID=c.FID and cl.FLocaleID={0} and c.FDocumentStatus='C' AND c.FForbidStatus='A'", ctx.UserLocale.LCID));
                    sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS o on o.FORGID = c.FUseOrgID");
                    sbSql.AppendLine(string.Format("inner join T_ORG_ORGANIZATIONS_L ol on ol.FOrgID=o.FOrgID and ol.FLocaleID={0}", ctx.UserLocale.LCID));
                    sbSql.AppendLine("inner join T_SEC_ROLE r on r.FRoleID=p.FRoleID");
                    // parentID plays no part for reasons; only the role and the org list filter.
                    sbSql.AppendLine(string.Format("where p.FRoleID={0} and p.FOrgID in ({1})", roleID, orgIDs));
                    sql = sbSql.ToString();
                    break;
                case "FEntityPayType":
                    sbSql.Clear();
                    // Pay-type rows are filtered by role alone; neither orgIDs nor parentID is
                    // used, and no org name is returned.
                    sbSql.AppendLine("select p.FPayTypeID as FPayTypeID,c.FNumber as  FPayTypeNumber,cl.FName as FPayTypeName, ");
                    sbSql.AppendLine("p.FHasPermission");
                    sbSql.AppendLine("from t_TALNOVEL_PayTypePermissionInfoMid p");
                    // Settlement types join on FID only, so one settlement type appears once per
                    // Mid row for this role, whatever the row's org.
                    sbSql.AppendLine("inner join T_BD_SETTLETYPE c on c.FID=p.FPayTypeID");
                    sbSql.AppendLine(string.Format("inner join T_BD_SETTLETYPE_L cl on cl.FID=c.FID and cl.FLocaleID={0} and c.FDocumentStatus='C' AND c.FForbidStatus='A'", ctx.UserLocale.LCID));
                    sbSql.AppendLine("inner join T_SEC_ROLE r on r.FRoleID=p.FRoleID");
                    sbSql.AppendLine(string.Format("where p.FRoleID={0}", roleID));
                    sql = sbSql.ToString();
                    break;
                case "FEntityResetRowversion":
                    // This case reads data-sync tasks from T_DTS_Task instead of permissions;
                    // FTableList is the comma-separated table list that ResetRowversion reads from
                    // each selected row. roleID and orgIDs are not used.
                    sbSql.AppendLine("select a.FID,a.FNumber,b.FName,a.FParentID,a.FTableList ");
                    sbSql.AppendLine("from T_DTS_Task a ");
                    sbSql.AppendLine(string.Format("inner join T_DTS_Task_L b on b.FID = a.FID and b.FLocaleID={0}", ctx.UserLocale.LCID));
                    // Same remove-when-zero step as the function case: parentID 0 lists tasks at
                    // every level, any other value lists that task's direct children.
                    sbSql.AppendLine(string.Format("where 1=1 and a.FParentID={0}", parentID));
                    sql = sbSql.ToString();
                    if (parentID == 0)
                    {
                        sql = sql.Replace("and a.FParentID=0", "");
                    }
                    break;
                case "FEntityMPos":
                    // 手机pos
                    sbSql.AppendLine(string.Format(@"select f.FID as FPermissionID,fl.FName as FPermissionName,fl.Note as FNote,p.FHasPermission
from t_TALNOVEL_MobilePOSPerInfoMid p
inner join SYS_PURPOSE_MOBILE f on f.FID = p.FPermissionID
inner join SYS_PURPOSE_MOBILE_L fl on fl.FID = f.FID and fl.FLocaleID= {0}
inner join T_SEC_ROLE r on r.FRoleID=p.FRoleID
where p.FRoleID={1} ", ctx.UserLocale.LCID, roleID));
                    if (parentID > 0)
                    {
                        sbSql.AppendLine(string.Format(" and f.FPURPGROUP={0}", parentID));
                    }
                    sql = sbSql.ToString();
                    break;
                default:
                    break;
            }
            // Every case ends in this one query; the returned rows carry the aliases each select
            // gives, such as FFoodID or FHasPermission.
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        /// 查询树节点数据
        /// </summary>
        public DynamicObjectCollection GetTreeData(Context ctx, string tableName, long parentID)
        {
            // Lists the child nodes of parentID in a tree table: the table and its _L name table
            // are joined on FID for the user's locale, so tableName must name a table that has
            // such a companion with FNumber, FName and FParentID columns. Example:
            // "t_TALNOVEL_FoodGroup" with parentID 0 reads the rows whose FParentID is 0 and takes
            // names from t_TALNOVEL_FoodGroup_L.
            tableName = SafeName(tableName);
            sbSql.Clear();
            sbSql.AppendLine("select g.FID,g.FNumber,gl.FName,g.FParentID ");
            sbSql.AppendLine(string.Format("from {0} g ", tableName));
            // The inner join drops nodes that have no name in the user's locale.
            sbSql.AppendLine(string.Format("inner join {0}_L gl on gl.FID=g.FID and gl.FLocaleID={1}", tableName, ctx.UserLocale.LCID));
            sbSql.AppendLine(string.Format("where g.FParentID = {0}", parentID));
            // Uses the shared builder, so it must not run while another method on this instance is
            // building statements.
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }

        /// <summary>
        /// 保存食品权限
        /// </summary>
        public bool SaveFoodPermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldFoodStatusList)
        {
            // Saves edited food flags for one role in three stages run as one batch: changed rows
            // are written to t_TALNOVEL_FoodPermissionInfoMid, the affected food and org IDs go
            // into two helper tables, and Mid rows whose FRowversionOld differs from FRowversion
            // are copied into t_TALNOVEL_FoodPermissionInfo by an update and an insert before
            // FRowversionOld is set from FRowversion. oldFoodStatusList holds the flags as last
            // loaded or saved: five lists of "0"/"1" for order, cancel, free, disc and disc-all,
            // each indexed like obj.
            sbSql.Clear();
            lstSql.Clear();
            long lngOrgId = 0;
            long lngFoodId = 0;
            string strFCanOrder = string.Empty;
            string strFCanFree = string.Empty;
            string strFCanCancel = string.Empty;
            string strFCanDisc = string.Empty;
            string strFCanDiscAll = string.Empty;
            StringBuilder sbSql4Create = new StringBuilder();
            StringBuilder sbSql4OrgIDCreate = new StringBuilder();
            // lstOrgIDs is only used to skip orgs already queued; ListOrgId carries the same orgs
            // as Int32 for the int-table parameter.
            ArrayList lstOrgIDs = new ArrayList();
            List<Int32> ListFoodId = new List<Int32>();
            List<Int32> ListOrgId = new List<int>();
            // An empty grid returns false before anything is built or run; this is the only false
            // result.
            Int32 count = obj.Count;
            if (count == 0)
            {
                return false;
            }
            //食品ID
            #region 临时表
            string tmpTableFoodIDs = "tmpTableFoodIDs";
            sbSql4Create.Clear();
            sbSql4Create.AppendLine(string.Format("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", tmpTableFoodIDs));
            sbSql4Create.AppendLine(string.Format("DROP TABLE {0}", tmpTableFoodIDs));
            sbSql4Create.AppendLine(string.Format("CREATE TABLE {0}(FFOODID INT)", tmpTableFoodIDs));
            // The table is filled from the @FOODID parameter, which is bound below as an int-table
            // value built from ListFoodId.
            sbSql4Create.AppendLine(string.Format("INSERT INTO {0}(FFOODID) SELECT * FROM TABLE(fn_StrSplit(@FOODID, ',',1))", tmpTableFoodIDs));
            #endregion
            //组织ID
            #region 临时表
            string tmpTableOrgIDs = "tmpTableOrgIDs";
            sbSql4OrgIDCreate.Clear();
            sbSql4OrgIDCreate.AppendLine(string.Format("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", tmpTableOrgIDs));
            sbSql4OrgIDCreate.AppendLine(string.Format("DROP TABLE {0}", tmpTableOrgIDs));
            sbSql4OrgIDCreate.AppendLine(string.Format("CREATE TABLE {0}(FORGID INT)", tmpTableOrgIDs));
            // Same build for orgs, filled from the @ORGID int-table parameter.
            sbSql4OrgIDCreate.AppendLine(string.Format("INSERT INTO {0}(FORGID) SELECT * FROM TABLE(fn_StrSplit(@ORGID, ',',1))", tmpTableOrgIDs));
            #endregion

            // Rows are matched to stored flags by index, so each of oldFoodStatusList[0] to [4]
            // must hold at least obj.Count entries, or indexing throws
            // ArgumentOutOfRangeException.
            for (int i = 0; i < count; i++)
            {
                // Convert.ToInt64 turns a null field into 0 and throws on text that is not a
                // number.
                lngOrgId = Convert.ToInt64(obj[i]["FItemOrgID"]);
                lngFoodId = Convert.ToInt64(obj[i]["FFoodID"]);

                // Only a value equal to boxed false becomes "0"; true and any other non-null
                // value, even the string "False", become "1", and a null field throws
                // NullReferenceException. Example: FCanOrder true gives "1".
                strFCanOrder = obj[i]["FCanOrder"].Equals(false) ? "0" : "1";
                strFCanCancel = obj[i]["FCanCancel"].Equals(false) ? "0" : "1";
                strFCanFree = obj[i]["FCanFree"].Equals(false) ? "0" : "1";
                strFCanDisc = obj[i]["FCanDisc"].Equals(false) ? "0" : "1";
                strFCanDiscAll = obj[i]["FCanDiscAll"].Equals(false) ? "0" : "1";
                //对比字段，数据有变更才保存
                if (strFCanOrder != oldFoodStatusList[0][i]
                    | strFCanCancel != oldFoodStatusList[1][i]
                    | strFCanFree != oldFoodStatusList[2][i]
                    | strFCanDisc != oldFoodStatusList[3][i]
                    | strFCanDiscAll != oldFoodStatusList[4][i])
                {
                    // Any one of the five flags differing marks the row as changed; the | operator
                    // evaluates all five comparisons but yields the same result as ||.
                    // Convert.ToInt32 throws OverflowException for an ID above Int32.MaxValue,
                    // matching the INT helper columns. Example: old order "0", new "1", the rest
                    // equal, so food 501 is queued.
                    ListFoodId.Add(Convert.ToInt32(lngFoodId));
                    // ArrayList.Contains compares boxed longs by value, so each org is queued once
                    // even when several of its foods change; ListFoodId has no such check, so a
                    // food changed under two orgs is queued twice.
                    if (!lstOrgIDs.Contains(lngOrgId))
                    {
                        lstOrgIDs.Add(lngOrgId);
                        ListOrgId.Add(Convert.ToInt32(lngOrgId));
                    }
                    #region 更新中间表
                    sbSql.Clear();
                    // The Mid row for this org, role and food takes the new flags; these updates
                    // come first in the batch, before the copy to the main table reads them.
                    sbSql.AppendLine(string.Format("update t_TALNOVEL_FoodPermissionInfoMid set FCanOrder={0},FCanCancel={1},FCanFree={2},FCanDisc={3},FCanDiscAll={4}", strFCanOrder, strFCanCancel, strFCanFree, strFCanDisc, strFCanDiscAll));
                    sbSql.AppendLine(string.Format("where FOrgID={0} and FRoleID={1} and FFoodID={2}", lngOrgId, roleID, lngFoodId));
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

                    // Writing the new values back keeps the caller's lists equal to what was
                    // saved, so saving the same grid again finds no differences and queues no Mid
                    // updates.
                    oldFoodStatusList[0][i] = strFCanOrder;
                    oldFoodStatusList[1][i] = strFCanCancel;
                    oldFoodStatusList[2][i] = strFCanFree;
                    oldFoodStatusList[3][i] = strFCanDisc;
                    oldFoodStatusList[4][i] = strFCanDiscAll;
                    #endregion
                }

            }
            // With no change each list still gets one 0, so neither int-table parameter is ever an
            // empty array.
            if (ListFoodId.Count == 0)
            {
                ListFoodId.Add(0);
            }
            if (ListOrgId.Count == 0)
            {
                ListOrgId.Add(0);
            }
            // The helper tables are built after the Mid updates and before the main-table
            // statements that join them.
            lstSql.Add(new SqlObject(sbSql4Create.ToString(), new List<SqlParam>() { new SqlParam("@FOODID", KDDbType.udt_inttable, ListFoodId.ToArray()) }));
            lstSql.Add(new SqlObject(sbSql4OrgIDCreate.ToString(), new List<SqlParam>() { new SqlParam("@ORGID", KDDbType.udt_inttable, ListOrgId.ToArray()) }));
            #region 更新表
            sbSql.Clear();
            // Sets the five flags of the main table from the correlated Mid row with the same
            // role, org and food, taking only Mid rows whose FRowversionOld differs from
            // FRowversion and whose org and food appear in the helper tables. Example: food 501
            // edited in org 100 for role 7 puts 501 and 100 in the helper tables, and the Mid row
            // 7/100/501 supplies the flags for the main row with that key.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_FoodPermissionInfo as ft set (FCanOrder,FCanCancel,FCanFree,FCanDisc,FCanDiscAll)=("));
            sbSql.AppendLine("select f.FCanOrder,f.FCanCancel,f.FCanFree,f.FCanDisc,f.FCanDiscAll");
            sbSql.AppendLine(string.Format("from t_TALNOVEL_FoodPermissionInfoMid f,{0} b,{1} c ", tmpTableFoodIDs, tmpTableOrgIDs));
            sbSql.AppendLine(string.Format("where f.FRoleID=ft.FRoleID and f.FOrgID=ft.FOrgID and f.FFoodID=ft.FFoodID and f.FRowversionOld<>f.FRowversion and f.FOrgID=c.FORGID and f.FRoleID={0} and f.FFoodID = b.FFOODID )", roleID)); //FRowversionOld<>FRowversion
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 导入新权限
            sbSql.Clear();
            // Inserts Mid rows the main table lacks for this role, with the same helper-table and
            // row-version filters; the left join tested on ft.FRoleID is null keeps rows that
            // already exist out. It runs after the update, so a row inserted here is not touched
            // by that update.
            sbSql.AppendLine("insert into t_TALNOVEL_FoodPermissionInfo(FROLEID, FORGID, FFOODID, FCANORDER, FCANCANCEL, FCANFREE, FCANDISC, FCANDISCALL) ");
            sbSql.AppendLine("select f.FROLEID, f.FORGID, f.FFOODID, f.FCANORDER, f.FCANCANCEL, f.FCANFREE, f.FCANDISC, f.FCANDISCALL from t_TALNOVEL_FoodPermissionInfoMid f");
            sbSql.AppendLine(string.Format("inner join {0} b on b.FFOODID = f.FFOODID ", tmpTableFoodIDs));
            sbSql.AppendLine(string.Format("inner join {0} c on c.FORGID = f.FORGID ", tmpTableOrgIDs));
            sbSql.AppendLine("left join t_TALNOVEL_FoodPermissionInfo ft on f.FROLEID=ft.FROLEID and f.FORGID=ft.FORGID and f.FFOODID=ft.FFOODID");
            sbSql.AppendLine(string.Format("where f.FROLEID={0} and ft.FRoleID is null and f.FRowversionOld<>f.FRowversion", roleID));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 更新中间表权限日期
            sbSql.Clear();
            // Last, FRowversionOld is set from the FRowversion that the subquery returns for this
            // role, the helper-table orgs and foods and rows whose two versions still differ, so
            // the copy conditions above stop matching a row until its versions differ again.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_FoodPermissionInfoMid as f set (FRowversionOld)=(select f.FRowversion from {0} b,{1} c where f.FOrgID = c.FORGID and f.FRoleID={2} and f.FRowversionOld<>f.FRowversion and f.FFoodID = b.FFOODID )", tmpTableFoodIDs, tmpTableOrgIDs, roleID));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion
            #region 删除临时表
            sbSql4Create.Clear();
            sbSql4Create.AppendLine(string.Format("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", tmpTableFoodIDs));
            sbSql4Create.AppendLine(string.Format("DROP TABLE {0}", tmpTableFoodIDs));
            sbSql4OrgIDCreate.Clear();
            sbSql4OrgIDCreate.AppendLine(string.Format("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", tmpTableOrgIDs));
            sbSql4OrgIDCreate.AppendLine(string.Format("DROP TABLE {0}", tmpTableOrgIDs));
            #endregion
            //执行
            if (lstSql.Count > 0)
            {
                // One batch carries, in order, the Mid updates, the two helper-table builds, the
                // main update, the insert and the row-version step.
                DBUtils.ExecuteBatch(ctx, lstSql);
            }
            // Returns true whenever the batch ran; false comes only from an empty grid.
            return true;
        }


        /// <summary>
        /// 保存功能权限
        /// </summary>
        public bool SavePOSPermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldPOSStatusList)
        {
            // Saves function-permission flags for one role along the same path as the food save,
            // without organizations or helper tables: changed permission IDs are collected into a
            // comma list used in IN clauses. oldPOSStatusList[0] holds one "0"/"1" per row of obj
            // and is overwritten for rows that changed.
            sbSql.Clear();
            lstSql.Clear();
            long lngPermissionID = 0;
            string strPermissionIDs = "";
            string strFHasPermission = string.Empty;
            Int32 count = obj.Count;
            // An empty grid returns false without touching the database.
            if (count == 0)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                // Reads FPermissionID and FHasPermission; only a boxed false gives "0", and a null
                // flag throws.
                lngPermissionID = Convert.ToInt64(obj[i]["FPermissionID"]);
                strFHasPermission = obj[i]["FHasPermission"].Equals(false) ? "0" : "1";
                //对比字段，数据有变更才保存
                if (strFHasPermission != oldPOSStatusList[0][i])
                {
                    // Each changed ID is appended with a leading comma; rows 12 and 15 changed
                    // give ",12,15".
                    strPermissionIDs = strPermissionIDs + "," + lngPermissionID.ToString();
                    #region 更新中间表
                    sbSql.Clear();
                    // The Mid update for this permission is queued before the copy statements
                    // added after the loop.
                    sbSql.AppendLine(string.Format("update t_TALNOVEL_POSPermissionInfoMid set FHasPermission={0}", strFHasPermission));
                    sbSql.AppendLine(string.Format("where FRoleID={0} and FPermissionID={1}", roleID, lngPermissionID));
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

                    // Keeps the caller's stored status equal to the saved value, so an unchanged
                    // resave queues nothing.
                    oldPOSStatusList[0][i] = strFHasPermission;
                    #endregion
                }

            }
            #region 有更改的权限[strPermissionIDs]
            // The leading comma is cut off, so ",12,15" becomes "12,15"; with no change the list
            // becomes "0", which keeps every IN clause below non-empty.
            if (strPermissionIDs.Length > 0)
            {
                strPermissionIDs = strPermissionIDs.Substring(1, strPermissionIDs.Length - 1);
            }
            else
            {
                strPermissionIDs = "0";
            }
            #endregion

            #region 更新表
            sbSql.Clear();
            // Copies FHASPERMISSION into the main table from the Mid row with the same role and
            // permission, for changed IDs whose FRowversionOld differs from FRowversion.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_POSPermissionInfo as ft set (FHASPERMISSION)=("));
            sbSql.AppendLine("select f.FHASPERMISSION");
            sbSql.AppendLine("from t_TALNOVEL_POSPermissionInfoMid f ");
            sbSql.AppendLine(string.Format("where f.FROLEID=ft.FROLEID and f.FPERMISSIONID=ft.FPERMISSIONID and f.FRowversionOld<>f.FRowversion and f.FROLEID={0} and f.FPERMISSIONID IN ({1}) )", roleID, strPermissionIDs)); //FRowversionOld<>FRowversion
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 导入新权限
            sbSql.Clear();
            // Inserts changed permissions the main table lacks for the role; the left join tested
            // on ft.FROLEID is null skips rows already present.
            sbSql.AppendLine("insert into t_TALNOVEL_POSPermissionInfo(FROLEID, FPERMISSIONID, FHASPERMISSION) ");
            sbSql.AppendLine("select f.FROLEID, f.FPERMISSIONID, f.FHASPERMISSION from t_TALNOVEL_POSPermissionInfoMid f");
            sbSql.AppendLine("left join t_TALNOVEL_POSPermissionInfo ft on f.FROLEID=ft.FROLEID and f.FPERMISSIONID=ft.FPERMISSIONID");
            sbSql.AppendLine(string.Format("where f.FROLEID={0} and f.FPERMISSIONID IN({1}) and ft.FROLEID is null and f.FRowversionOld<>f.FRowversion", roleID, strPermissionIDs));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 更新中间表权限日期
            sbSql.Clear();
            // Sets FRowversionOld to FRowversion for the same role and IDs, so the two copy
            // conditions above stop matching these rows.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_POSPermissionInfoMid set FRowversionOld=FRowversion where FROLEID={0} and FPERMISSIONID IN ({1}) and FRowversionOld<>FRowversion", roleID, strPermissionIDs));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion
            //执行
            if (lstSql.Count > 0)
            {
                // Runs the Mid updates first and then the update, insert and row-version step, in
                // that order.
                DBUtils.ExecuteBatch(ctx, lstSql);
            }
            return true;
        }

        /// <summary>
        /// 保存取消原因权限
        /// </summary>
        public bool SaveCancelReasonPermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldReasonStatusList)
        {
            // Saves cancel-reason flags for one role with both techniques: changed reason IDs go
            // into an IN list, and their orgs go into the tmpTableOrgIDs helper table, which is
            // built from literal SELECTs rather than from a parameter. oldReasonStatusList[0]
            // holds one "0"/"1" per row of obj and is overwritten for changed rows.
            sbSql.Clear();
            lstSql.Clear();
            long lngOrgId = 0;
            long lngReasonId = 0;
            string strFHasPermission = string.Empty;
            string strReasonIDs = "";
            StringBuilder sbSql4Create = new StringBuilder();
            ArrayList lstOrgIDs = new ArrayList();
            Int32 count = obj.Count;
            if (count == 0)
            {
                // An empty grid returns false without running anything.
                return false;
            }
            //组织ID
            #region 临时表
            string tmpTableOrgIDs = "tmpTableOrgIDs";
            sbSql4Create.Clear();
            sbSql4Create.AppendLine(string.Format("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", tmpTableOrgIDs));
            sbSql4Create.AppendLine(string.Format("DROP TABLE {0}", tmpTableOrgIDs));
            sbSql4Create.AppendLine(string.Format("CREATE TABLE {0}(FORGID INT)", tmpTableOrgIDs));
            sbSql4Create.AppendLine(string.Format("INSERT INTO {0}(FORGID)", tmpTableOrgIDs));
            // The helper table always gets a row 0 first, so the INSERT has a SELECT even when
            // nothing changed, and later orgs can follow as union all branches.
            sbSql4Create.AppendLine("SELECT 0 ");
            #endregion
            for (int i = 0; i < count; i++)
            {
                // Reads FReasonOrgID, FReasonID and FHasPermission, the aliases GetEntryData gives
                // to reason rows; Convert.ToInt64 turns null into 0.
                lngOrgId = Convert.ToInt64(obj[i]["FReasonOrgID"]);
                lngReasonId = Convert.ToInt64(obj[i]["FReasonID"]);
                strFHasPermission = obj[i]["FHasPermission"].Equals(false) ? "0" : "1";
                //对比字段，数据有变更才保存
                if (strFHasPermission != oldReasonStatusList[0][i])
                {
                    // Changed reason IDs accumulate as ",3,9"; a reason changed under two orgs
                    // appears twice, which an IN list accepts.
                    strReasonIDs = strReasonIDs + "," + lngReasonId.ToString();
                    if (!lstOrgIDs.Contains(lngOrgId))
                    {
                        lstOrgIDs.Add(lngOrgId);
                        // Each new org adds one union all branch. Example: changes in orgs 100 and
                        // 200 give SELECT 0 union all select 100 union all select 200, three rows
                        // in the helper table.
                        sbSql4Create.AppendLine(string.Format(" union all select {0}", lngOrgId.ToString()));
                    }
                    #region 更新中间表
                    sbSql.Clear();
                    sbSql.AppendLine(string.Format("update t_TALNOVEL_ReasonPermissionInfoMid set FHasPermission={0}", strFHasPermission));
                    // The Mid row is keyed by org, role and reason, so a reason shared by two orgs
                    // is updated separately for each.
                    sbSql.AppendLine(string.Format("where FOrgID={0} and FRoleID={1} and FReasonID={2}", lngOrgId, roleID, lngReasonId));
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

                    // Stores the saved value back so the caller's list matches the database.
                    oldReasonStatusList[0][i] = strFHasPermission;
                    #endregion
                }

            }
            #region 有更改的取消原因[strReasonIDs]
            // Leading comma removed, or "0" when nothing changed, so the IN lists below are never
            // empty.
            if (strReasonIDs.Length > 0)
            {
                strReasonIDs = strReasonIDs.Substring(1, strReasonIDs.Length - 1);
            }
            else
            {
                strReasonIDs = "0";
            }
            #endregion
            // The helper-table script is queued after all Mid updates and before the three
            // statements that read it.
            lstSql.Add(new SqlObject(sbSql4Create.ToString(), new List<SqlParam>()));
            #region 更新表
            sbSql.Clear();
            // Copies FHASPERMISSION from Mid rows matching role, org and reason, limited to
            // changed reasons, helper-table orgs and rows whose FRowversionOld differs from
            // FRowversion.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_ReasonPermissionInfo as ft set (FHASPERMISSION)=("));
            sbSql.AppendLine("select f.FHASPERMISSION");
            sbSql.AppendLine(string.Format("from t_TALNOVEL_ReasonPermissionInfoMid f,{0} c ", tmpTableOrgIDs));
            sbSql.AppendLine(string.Format("where f.FROLEID=ft.FROLEID and f.FORGID=ft.FORGID and f.FREASONID=ft.FREASONID and f.FRowversionOld<>f.FRowversion and f.FORGID=c.FORGID and f.FROLEID={0} and f.FREASONID IN ({1}) )", roleID, strReasonIDs)); //FRowversionOld<>FRowversion
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 导入新权限
            sbSql.Clear();
            // Inserts missing main rows for the same set, joining the helper table for orgs; rows
            // already present are skipped by the null test on ft.FRoleID.
            sbSql.AppendLine("insert into t_TALNOVEL_ReasonPermissionInfo(FROLEID, FORGID, FREASONID, FHASPERMISSION) ");
            sbSql.AppendLine("select f.FROLEID, f.FORGID, f.FREASONID, f.FHASPERMISSION from t_TALNOVEL_ReasonPermissionInfoMid f");
            sbSql.AppendLine(string.Format("inner join {0} c on c.FORGID = f.FORGID ", tmpTableOrgIDs));
            sbSql.AppendLine("left join t_TALNOVEL_ReasonPermissionInfo ft on f.FROLEID=ft.FROLEID and f.FORGID=ft.FORGID and f.FREASONID=ft.FREASONID");
            sbSql.AppendLine(string.Format("where f.FROLEID={0} and f.FREASONID IN({1}) and ft.FRoleID is null and f.FRowversionOld<>f.FRowversion", roleID, strReasonIDs));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 更新中间表权限日期
            sbSql.Clear();
            // FRowversionOld takes the FRowversion returned by a subquery limited to helper-table
            // orgs, this role, the changed reasons and rows whose versions still differ.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_ReasonPermissionInfoMid as f set (FRowversionOld)=(select f.FRowversion from {2} c where c.FORGID =f.FORGID and FROLEID={0} and FREASONID IN ({1}) and FRowversionOld<>FRowversion)", roleID, strReasonIDs, tmpTableOrgIDs));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion
            //执行
            if (lstSql.Count > 0)
            {
                // One batch: Mid updates, helper-table script, update, insert and row-version
                // step.
                DBUtils.ExecuteBatch(ctx, lstSql);
            }
            return true;
        }

        /// <summary>
        /// 保存支付方式权限
        /// </summary>
        public bool SavePayTypePermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldPayTypeStatusList)
        {
            // Saves pay-type flags for one role with the same statement order as the cancel-reason
            // save: Mid updates, the tmpTableOrgIDs script, the main-table update, the insert and
            // the row-version step. oldPayTypeStatusList[0] holds one "0"/"1" per row of obj and
            // is overwritten for changed rows.
            sbSql.Clear();
            lstSql.Clear();
            long lngOrgId = 0;
            long lngPayTypeId = 0;
            string strFHasPermission = string.Empty;
            string strPayTypeIDs = "";
            StringBuilder sbSql4Create = new StringBuilder();
            ArrayList lstOrgIDs = new ArrayList();
            Int32 count = obj.Count;
            if (count == 0)
            {
                // An empty grid returns false without running anything.
                return false;
            }
            //组织ID
            #region 临时表
            string tmpTableOrgIDs = "tmpTableOrgIDs";
            sbSql4Create.Clear();
            sbSql4Create.AppendLine(string.Format("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", tmpTableOrgIDs));
            sbSql4Create.AppendLine(string.Format("DROP TABLE {0}", tmpTableOrgIDs));
            sbSql4Create.AppendLine(string.Format("CREATE TABLE {0}(FORGID INT)", tmpTableOrgIDs));
            sbSql4Create.AppendLine(string.Format("INSERT INTO {0}(FORGID)", tmpTableOrgIDs));
            sbSql4Create.AppendLine("SELECT 0 ");
            #endregion
            for (int i = 0; i < count; i++)
            {
                // Only FPayTypeID and FHasPermission are read from each row.
                lngPayTypeId = Convert.ToInt64(obj[i]["FPayTypeID"]);
                strFHasPermission = obj[i]["FHasPermission"].Equals(false) ? "0" : "1";
                //对比字段，数据有变更才保存
                if (strFHasPermission != oldPayTypeStatusList[0][i])
                {
                    // Changed pay-type IDs accumulate with a leading comma, as in the other saves.
                    strPayTypeIDs = strPayTypeIDs + "," + lngPayTypeId.ToString();
                    if (!lstOrgIDs.Contains(lngOrgId))
                    {
                        lstOrgIDs.Add(lngOrgId);
                        sbSql4Create.AppendLine(string.Format(" union all select {0}", lngOrgId.ToString()));
                    }
                    #region 更新中间表
                    sbSql.Clear();
                    sbSql.AppendLine(string.Format("update t_TALNOVEL_PayTypePermissionInfoMid set FHasPermission={0}", strFHasPermission));
                    // The Mid update matches role and pay type only, so every org's Mid row for
                    // that pay type receives the same flag.
                    sbSql.AppendLine(string.Format("where FRoleID={0} and FPayTypeID={1}", roleID, lngPayTypeId));
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

                    // Stores the saved value back into the caller's list.
                    oldPayTypeStatusList[0][i] = strFHasPermission;
                    #endregion
                }

            }
            #region 有更改的支付方式[strPayTypeIDs]
            // Leading comma removed, or "0" when nothing changed, so the IN lists below are never
            // empty.
            if (strPayTypeIDs.Length > 0)
            {
                strPayTypeIDs = strPayTypeIDs.Substring(1, strPayTypeIDs.Length - 1);
            }
            else
            {
                strPayTypeIDs = "0";
            }
            #endregion
            lstSql.Add(new SqlObject(sbSql4Create.ToString(), new List<SqlParam>()));
            #region 更新表
            sbSql.Clear();
            // The main-table update is correlated on role, org and pay type and limited to changed
            // IDs whose row versions differ; it does not read tmpTableOrgIDs.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_PayTypePermissionInfo as ft set (FHASPERMISSION)=("));
            sbSql.AppendLine("select f.FHASPERMISSION");
            sbSql.AppendLine("from t_TALNOVEL_PayTypePermissionInfoMid f ");
            sbSql.AppendLine(string.Format("where f.FROLEID=ft.FROLEID and f.FORGID=ft.FORGID and f.FPayTypeID=ft.FPayTypeID and f.FRowversionOld<>f.FRowversion and f.FROLEID={0} and f.FPayTypeID IN ({1}) )", roleID, strPayTypeIDs)); //FRowversionOld<>FRowversion
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 导入新权限
            sbSql.Clear();
            // Inserts missing main rows for changed pay types of this role, skipping rows already
            // present through the null test on ft.FRoleID.
            sbSql.AppendLine("insert into t_TALNOVEL_PayTypePermissionInfo(FROLEID, FORGID, FPayTypeID, FHASPERMISSION) ");
            sbSql.AppendLine("select f.FROLEID, f.FORGID, f.FPayTypeID, f.FHASPERMISSION from t_TALNOVEL_PayTypePermissionInfoMid f ");
            sbSql.AppendLine("left join t_TALNOVEL_PayTypePermissionInfo ft on f.FROLEID=ft.FROLEID and f.FORGID=ft.FORGID and f.FPayTypeID=ft.FPayTypeID ");
            sbSql.AppendLine(string.Format("where f.FROLEID={0} and f.FPayTypeID IN({1}) and ft.FRoleID is null and f.FRowversionOld<>f.FRowversion", roleID, strPayTypeIDs));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 更新中间表权限日期
            sbSql.Clear();
            // Sets FRowversionOld to FRowversion for the changed pay types, as in the
            // function-permission save.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_PayTypePermissionInfoMid set FRowversionOld=FRowversion where FROLEID={0} and FPayTypeID IN ({1}) and FRowversionOld<>FRowversion", roleID, strPayTypeIDs));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion
            //执行
            if (lstSql.Count > 0)
            {
                DBUtils.ExecuteBatch(ctx, lstSql);
            }
            return true;
        }

        /// <summary>
        /// 保存手机pos权限
        /// </summary>
        public bool SaveMobilePOSPermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldPOSStatusList)
        {
            // Saves mobile POS flags for one role along the function-permission path, writing
            // t_TALNOVEL_MobilePOSPerInfoMid and then T_TALNOVEL_MOBILEPOSPERINFO.
            // oldPOSStatusList[0] must hold one entry per row of obj and is overwritten for
            // changed rows.
            sbSql.Clear();
            lstSql.Clear();
            long lngPermissionID = 0;
            string strPermissionIDs = "";
            string strFHasPermission = string.Empty;
            Int32 count = obj.Count;
            if (count == 0)
            {
                // An empty grid returns false without running anything.
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                // The rows passed in must carry FMPermissionID and FHasMPermission, names that
                // differ from the FPermissionID and FHasPermission aliases the FEntityMPos query
                // returns.
                lngPermissionID = Convert.ToInt64(obj[i]["FMPermissionID"]);
                strFHasPermission = obj[i]["FHasMPermission"].Equals(false) ? "0" : "1";
                //对比字段，数据有变更才保存
                if (strFHasPermission != oldPOSStatusList[0][i])
                {
                    // Comma list of changed IDs, such as ",4,8" before trimming.
                    strPermissionIDs = strPermissionIDs + "," + lngPermissionID.ToString();
                    #region 更新中间表
                    sbSql.Clear();
                    sbSql.AppendLine(string.Format("update t_TALNOVEL_MobilePOSPerInfoMid set FHasPermission={0}", strFHasPermission));
                    sbSql.AppendLine(string.Format("where FRoleID={0} and FPermissionID={1}", roleID, lngPermissionID));
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

                    oldPOSStatusList[0][i] = strFHasPermission;
                    #endregion
                }

            }
            #region 有更改的权限[strPermissionIDs]
            // Trimmed to "4,8", or "0" when nothing changed.
            if (strPermissionIDs.Length > 0)
            {
                strPermissionIDs = strPermissionIDs.Substring(1, strPermissionIDs.Length - 1);
            }
            else
            {
                strPermissionIDs = "0";
            }
            #endregion

            #region 更新表
            sbSql.Clear();
            // Main-table update from the Mid row with the same role and permission, for changed
            // IDs whose row versions differ.
            sbSql.AppendLine(string.Format("update T_TALNOVEL_MOBILEPOSPERINFO as ft set (FHASPERMISSION)=("));
            sbSql.AppendLine("select f.FHASPERMISSION");
            sbSql.AppendLine("from t_TALNOVEL_MobilePOSPerInfoMid f ");
            sbSql.AppendLine(string.Format("where f.FROLEID=ft.FROLEID and f.FPERMISSIONID=ft.FPERMISSIONID and f.FRowversionOld<>f.FRowversion and f.FROLEID={0} and f.FPERMISSIONID IN ({1}) )", roleID, strPermissionIDs)); //FRowversionOld<>FRowversion
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 导入新权限
            sbSql.Clear();
            // Inserts changed permissions the main table lacks for the role; existing rows are
            // skipped by the null test on ft.FROLEID.
            sbSql.AppendLine("insert into T_TALNOVEL_MOBILEPOSPERINFO(FROLEID, FPERMISSIONID, FHASPERMISSION) ");
            sbSql.AppendLine("select f.FROLEID, f.FPERMISSIONID, f.FHASPERMISSION from t_TALNOVEL_MobilePOSPerInfoMid f");
            sbSql.AppendLine("left join T_TALNOVEL_MOBILEPOSPERINFO ft on f.FROLEID=ft.FROLEID and f.FPERMISSIONID=ft.FPERMISSIONID");
            sbSql.AppendLine(string.Format("where f.FROLEID={0} and f.FPERMISSIONID IN({1}) and ft.FROLEID is null and f.FRowversionOld<>f.FRowversion", roleID, strPermissionIDs));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion

            #region 更新中间表权限日期
            sbSql.Clear();
            // Sets FRowversionOld to FRowversion for the changed IDs, so later saves do not copy
            // them again until they differ.
            sbSql.AppendLine(string.Format("update t_TALNOVEL_MobilePOSPerInfoMid set FRowversionOld=FRowversion where FROLEID={0} and FPERMISSIONID IN ({1}) and FRowversionOld<>FRowversion", roleID, strPermissionIDs));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion
            //执行
            if (lstSql.Count > 0)
            {
                DBUtils.ExecuteBatch(ctx, lstSql);
            }
            return true;
        }

        /// <summary>
        /// 重置版本号
        /// </summary>
        public bool ResetRowversion(Context ctx, string selOrgId, DynamicObjectCollection objCellection)
        {
            // Deletes stored row versions in T_DE_TableRowVersion for the tables of every selected
            // task and for the chosen orgs. FTableList from each row with FNeedReset set is
            // concatenated, turned into a quoted IN list and paired with the filtered org list;
            // when no row is selected nothing runs. The result is always true.
            StringBuilder sb = new StringBuilder();
            string sql = string.Empty;
            string sqlListTable = string.Empty;
            // The cast (bool)o["FNeedReset"] throws if a row's value is null or not a bool.
            var rdo = from o in objCellection
                      where (bool)o["FNeedReset"]
                      select o;
            foreach (var o in rdo)
            {
                // Single quotes are doubled so each name stays inside its SQL string literal; the
                // lists are joined with nothing in between.
                sb.Append(o["FTableList"].ToString().Replace("'", "''"));
            }
            sql = sb.ToString();
            if (sql.Length > 0)
            {
                // Example: selected lists "T_A,T_B," and "T_C," join to "T_A,T_B,T_C,". Replace
                // gives "T_A','T_B','T_C','", dropping the last two characters gives
                // "T_A','T_B','T_C'", and the leading quote makes "'T_A','T_B','T_C'". The
                // trimming relies on the joined text ending in a comma.
                sql = sql.Replace(",", "','");
                sql = sql.Substring(0, sql.Length - 2);
                sql = "'" + sql;
                // selOrgId passes through SafeIdList, so only digits, commas and spaces reach the
                // FUSEORGID IN list.
                sqlListTable = string.Format("DELETE T_DE_TableRowVersion WHERE FTableName IN ({0}) AND FUSEORGID IN ({1})", sql, SafeIdList(selOrgId));
                // Runs as a single statement rather than as a batch.
                DBUtils.Execute(ctx, sqlListTable);
            }
            return true;
        }

        /// <summary>
        /// 比较餐饮与K3的基础资料
        /// </summary>
        public bool Check(Context ctx, long lUseOrgId, string selBaseDataId)
        {
            // Builds one script that empties the result table and then, for each base-data key
            // found in selBaseDataId, appends inserts recording gaps between records owned by
            // their creating org and their copies in lUseOrgId. Keys are matched by case-sensitive
            // Contains on the whole string, so several can be selected at once. FMsgType marks the
            // kind of finding: 1 record not yet assigned to the use org, 2 entry rows fewer than
            // in the creating org, 3 entries with an empty code, 4 duplicate foods in a combo.
            StringBuilder sbSql = new StringBuilder();
            // Earlier results are wiped, so t_TALNOVEL_CheckResult holds only the latest check.
            sbSql.AppendLine(" truncate table t_TALNOVEL_CheckResult");
            // Type 1 pattern, repeated for most keys below: a lists originals, rows whose create
            // org equals use org with status 'C' and forbid status 'A'; b lists master IDs present
            // in lUseOrgId; an original with no b match is reported. Example: department master 55
            // created by org 1 with no copy in org 100 gives one row with FCreateOrgID 1,
            // FUseOrgID 100 and FMsgType 1.
            if (selBaseDataId.Contains("BD_Department"))
            {
                //部门
                sbSql.AppendLine(" --部门");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'部门',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_BD_DEPARTMENT where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_BD_DEPARTMENT where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                // Names are left-joined, here on FDEPTID, so a record with no name in the user's
                // locale is still reported, with a null FName.
                sbSql.AppendLine(string.Format(" left join T_BD_DEPARTMENT_L l on l.FDEPTID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Option configuration uses the type 1 pattern on SYS_OPTION, with names keyed by FID.
            if (selBaseDataId.Contains("DE_TALNOVEL_XXPZ"))
            {
                //选项配置
                sbSql.AppendLine(" --选项配置 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'选项配置',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID, FNUMBER from SYS_OPTION where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from SYS_OPTION where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join SYS_OPTION_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Workstations use the type 1 pattern on POS_StationMacIP.
            if (selBaseDataId.Contains("DE_POS_StationMacIP"))
            {
                //工作站
                sbSql.AppendLine(" --工作站 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0},N'工作站',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_StationMacIP where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_StationMacIP where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_STATIONMACIP_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Food kinds get a type 1 check and a type 2 check on their summary-printer entries.
            if (selBaseDataId.Contains("DE_TALNOVEL_PosFoodKind"))
            {
                //食品类别
                sbSql.AppendLine("\t--食品类别 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品类别',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_FoodKind where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_FoodKind where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FoodKind_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
                sbSql.AppendLine(" \t--食品类别_印机 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                // Type 2 pattern: a pairs each active original with the number of a printer in its
                // entries, b does the same for copies in lUseOrgId, and a pair missing from b is
                // reported. The exists clause keeps this to masters that have an active copy in
                // lUseOrgId, so an unassigned record is reported once as type 1, not also as type
                // 2. Example: original kind K lists printers P1 and P2, its copy in org 100 only
                // P1, so P2 is reported.
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品类别',a.FNUMBER, l.FNAME, N'单据体[总单印机]' || a.FPrintNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FID,f.FNUMBER as FPrintNumber ");
                sbSql.AppendLine(" from POS_KINDSUMPRNT e  ");
                sbSql.AppendLine(" inner join POS_FoodKind h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_PSERVER f on f.FID = e.FID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FPrintNumber ");
                sbSql.AppendLine(" from POS_KINDSUMPRNT e ");
                sbSql.AppendLine(" inner join POS_FoodKind h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_PSERVER f on f.FID = e.FID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FPrintNumber = a.FPrintNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FoodKind_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join POS_PSERVER_L fl on fl.FID = a.FID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                // The anti-join tests FPrintNumber, the column b adds, so only printer numbers
                // missing from the copy count.
                sbSql.AppendLine(" where b.FPrintNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom POS_FoodKind h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
            }
            // The price-scheme key contains "DE_TALNOVEL_Food" as a prefix, so it is removed
            // before testing; otherwise selecting only the price scheme would run the food checks
            // too. Example: "DE_TALNOVEL_FoodPriceScheme" becomes "" and this block is skipped,
            // while "DE_TALNOVEL_Food,DE_TALNOVEL_FoodPriceScheme" still contains the food key.
            if (selBaseDataId.Replace("DE_TALNOVEL_FoodPriceScheme", "").Contains("DE_TALNOVEL_Food"))
            {
                //食品
                sbSql.AppendLine(" --食品 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                // Type 1 for foods, whose name table is keyed by FOODID rather than FID.
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_FoodDef where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_FoodDef where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FoodDef_L l on l.FOODID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
                sbSql.AppendLine(" --食品_印机比创建组织少的 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                // Type 2 for food printer entries, matched by master ID and printer number.
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品',a.FNUMBER, l.FNAME, N'单据体[印机]' || a.FPrintNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FID,f.FNUMBER as FPrintNumber ");
                sbSql.AppendLine(" from POS_FoodSumPrnt e  ");
                sbSql.AppendLine(" inner join POS_FOODDEF h on h.FOODID = e.FOODID\t ");
                sbSql.AppendLine(" inner join POS_PSERVER f on f.FID = e.FOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FPrintNumber ");
                sbSql.AppendLine(" from POS_FoodSumPrnt e ");
                sbSql.AppendLine(" inner join POS_FOODDEF h on h.FOODID = e.FOODID ");
                sbSql.AppendLine(" inner join POS_PSERVER f on f.FID = e.FOODID and f.FUSEORGID = h.FUSEORGID\t ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FPrintNumber = a.FPrintNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L l on l.FOODID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join POS_PSERVER_L fl on fl.FID = a.FID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FPrintNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom POS_FOODDEF h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
                sbSql.AppendLine(" --食品_印机存在印机编码为空的分录 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                // Type 3 pattern: active records in lUseOrgId with at least one entry whose
                // reference is 0 are reported; for food printers the test is PRINTNO = 0.
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品',a.FNUMBER, l.FNAME,N'单据体[印机]存在印机编码为空的分录' as FNote , 3 as FMsgType ", lUseOrgId));
                sbSql.AppendLine(" from  POS_FOODDEF a  ");
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L l on l.FOODID = a.FOODID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" where a.FDOCUMENTSTATUS ='C' and a.FFORBIDSTATUS='A' and a.FUSEORGID ={0} ", lUseOrgId));
                sbSql.AppendLine(" and exists (select FOODID from POS_FoodSumPrnt where PRINTNO =0 and FOODID = a.FOODID  ) ");
                sbSql.AppendLine(" --食品_套餐明细比创建组织少的 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                // Type 2 for combo entries: child foods of an original combo are compared by food
                // number with those of its copy in lUseOrgId.
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品',a.FNUMBER, l.FNAME, N'单据体[套餐明细]' || a.FFoGNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FOODID,f.FNUMBER as FFoGNumber ");
                sbSql.AppendLine(" from POS_FoodCombine e  ");
                sbSql.AppendLine(" inner join POS_FOODDEF h on h.FOODID = e.FOODID\t ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FOGNO and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FFoGNumber ");
                sbSql.AppendLine(" from POS_FoodCombine e ");
                sbSql.AppendLine(" inner join POS_FOODDEF h on h.FOODID = e.FOODID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FOGNO and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FFoGNumber = a.FFoGNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L l on l.FOODID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L fl on fl.FOODID = a.FOODID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FFoGNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom POS_FOODDEF h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
                sbSql.AppendLine(" --食品_套餐明细存在重复食品 ");
                sbSql.AppendLine("insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType)");
                // Type 4: combo entries of foods in lUseOrgId are grouped by parent and child
                // food, and a child listed more than once is reported. The use org comes from the
                // food row, which the join pins to lUseOrgId, and no status filter applies here.
                // Example: food M lists child C three times, giving one row for M and C.
                sbSql.AppendLine("SELECT HA.FCREATEORGID,HA.FUSEORGID, N'食品' as FBaseDataType,HA.FNUMBER, HAL.FNAME, N'套餐明细内存在重复食品' || HAC.FNUMBER ||'['|| HACL.FNAME ||']' AS FNOTE, 4");
                sbSql.AppendLine("FROM POS_FoodCombine A  ");
                sbSql.AppendLine(string.Format("INNER JOIN POS_FoodDEF HA on HA.FoodID=A.FoodID AND HA.FUSEORGID = {0} ", lUseOrgId));
                sbSql.AppendLine(string.Format("INNER JOIN POS_FOODDEF_L HAL ON HAL.FOODID = HA.FOODID AND HAL.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine("INNER JOIN POS_FoodDEF HAC on A.FOGNO=HAC.FoodID ");
                sbSql.AppendLine(string.Format("INNER JOIN POS_FOODDEF_L HACL ON HACL.FOODID = HAC.FOODID AND HACL.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine("GROUP BY HA.FCREATEORGID,HA.FUSEORGID, HA.FNUMBER, HAL.FNAME,HAC.FNUMBER,HACL.FNAME");
                sbSql.AppendLine("HAVING COUNT(0)>1");
                sbSql.AppendLine(" --食品_套餐明细存在食品编码为空的分录 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品',a.FNUMBER, l.FNAME,N'单据体[套餐明细]存在食品编码为空的分录' as FNote , 3 as FMsgType ", lUseOrgId));
                sbSql.AppendLine(" from  POS_FOODDEF a  ");
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L l on l.FOODID = a.FOODID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" where a.FDOCUMENTSTATUS ='C' and a.FFORBIDSTATUS='A' and a.FUSEORGID ={0} ", lUseOrgId));
                // Type 3 for combo entries, where FOGNO = 0 marks an entry with no food.
                sbSql.AppendLine(" and exists (select FOODID from POS_FoodCombine where FOGNO = 0 and FOODID = a.FOODID  ) ");
                sbSql.AppendLine(" --食品_成本卡比创建组织少的 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                // Type 2 for cost-card entries, compared by material number; materials must be
                // used by the same org as the food.
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品',a.FNUMBER, l.FNAME, N'单据体[成本卡]' || a.FMaterialNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FMATERIALID,f.FNUMBER as FMaterialNumber ");
                sbSql.AppendLine(" from t_TALNOVEL_MaterialBOM e  ");
                sbSql.AppendLine(" inner join POS_FOODDEF h on h.FOODID = e.FOODID\t ");
                sbSql.AppendLine(" inner join T_BD_MATERIAL f on f.FMATERIALID = e.FMATERIALID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FMaterialNumber ");
                sbSql.AppendLine(" from t_TALNOVEL_MaterialBOM e ");
                sbSql.AppendLine(" inner join POS_FOODDEF h on h.FOODID = e.FOODID ");
                sbSql.AppendLine(" inner join T_BD_MATERIAL f on f.FMATERIALID = e.FMATERIALID and f.FUSEORGID = h.FUSEORGID\t ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FMaterialNumber = a.FMaterialNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L l on l.FOODID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join T_BD_MATERIAL_L fl on fl.FMATERIALID = a.FMATERIALID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMaterialNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom POS_FOODDEF h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
                sbSql.AppendLine(" --食品_成本卡存在物料编码为空的分录 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品',a.FNUMBER, l.FNAME,N'单据体[成本卡]存在物料编码为空的分录' as FNote , 3 as FMsgType ", lUseOrgId));
                sbSql.AppendLine(" from  POS_FOODDEF a  ");
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L l on l.FOODID = a.FOODID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" where a.FDOCUMENTSTATUS ='C' and a.FFORBIDSTATUS='A' and a.FUSEORGID ={0} ", lUseOrgId));
                // Type 3 for cost-card entries with material ID 0.
                sbSql.AppendLine(" and exists (select FOODID from t_TALNOVEL_MaterialBOM where FMATERIALID = 0 and FOODID = a.FOODID  ) ");
            }
            // Banquet sets get type 1, type 2 on their food entries and type 3 on entries with
            // food ID 0.
            if (selBaseDataId.Contains("DE_TALNOVEL_Feast"))
            {
                //酒席套餐
                sbSql.AppendLine(" --酒席套餐 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'酒席套餐',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from FeastTCInfo where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from FeastTCInfo where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join FeastTCInfo_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
                sbSql.AppendLine(" --酒席套餐_组内食品比创建组织少的 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'酒席套餐',a.FNUMBER, l.FNAME, N'单据体[套餐明细]食品' || a.FFoodNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FOODID,f.FNUMBER as FFoodNumber ");
                sbSql.AppendLine(" from FeastTCFood e  ");
                sbSql.AppendLine(" inner join FeastTCInfo h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FFOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FFoodNumber ");
                sbSql.AppendLine(" from FeastTCFood e ");
                sbSql.AppendLine(" inner join FeastTCInfo h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FFOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FFoodNumber = a.FFoodNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join FeastTCInfo_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L fl on fl.FOODID = a.FOODID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FFoodNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom FeastTCInfo h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
                sbSql.AppendLine(" --酒席套餐_套餐明细存在食品编码为空的分录 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'酒席套餐',a.FNUMBER, l.FNAME,N'单据体[套餐明细]存在食品编码为空的分录' as FNote , 3 as FMsgType ", lUseOrgId));
                sbSql.AppendLine(" from  FeastTCInfo a  ");
                sbSql.AppendLine(string.Format(" left join FeastTCInfo_L l on l.FID = a.FID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" where a.FDOCUMENTSTATUS ='C' and a.FFORBIDSTATUS='A' and a.FUSEORGID ={0} ", lUseOrgId));
                sbSql.AppendLine(" and exists (select FID from FeastTCFood where FFOODID =0 and FID = a.FID  ) ");
            }
            // Taste requirements get type 1, type 2 on cost-card materials and type 3 on entries
            // with material ID 0.
            if (selBaseDataId.Contains("DE_TALNOVEL_POSFeelInfo"))
            {
                //口味要求
                sbSql.AppendLine(" --口味要求 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'口味要求',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_FEELS where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_FEELS where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FEELS_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
                sbSql.AppendLine(" --口味要求_成本卡物料比创建组织少的 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'口味要求',a.FNUMBER, l.FNAME, N'单据体[成本卡]物料' || a.FMaterialNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FMATERIALID,f.FNUMBER as FMaterialNumber ");
                sbSql.AppendLine(" from T_TALNOVEL_FeelEntry e  ");
                sbSql.AppendLine(" inner join POS_FEELS h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join T_BD_MATERIAL f on f.FMATERIALID = e.FMATERIALID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FMaterialNumber ");
                sbSql.AppendLine(" from T_TALNOVEL_FeelEntry e ");
                sbSql.AppendLine(" inner join POS_FEELS h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join T_BD_MATERIAL f on f.FMATERIALID = e.FMATERIALID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FMaterialNumber = a.FMaterialNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FEELS_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join T_BD_MATERIAL_L fl on fl.FMATERIALID = a.FMATERIALID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMaterialNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom POS_FEELS h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
                sbSql.AppendLine(" --口味要求_成本卡存在物料编码为空的分录 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'口味要求',a.FNUMBER, l.FNAME,N'单据体[成本卡]存在物料编码为空的分录' as FNote, 3 as FMsgType  ", lUseOrgId));
                sbSql.AppendLine(" from  POS_FEELS a  ");
                sbSql.AppendLine(string.Format(" left join POS_FEELS_L l on l.FID = a.FID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" where a.FDOCUMENTSTATUS ='C' and a.FFORBIDSTATUS='A' and a.FUSEORGID ={0} ", lUseOrgId));
                sbSql.AppendLine(" and exists (select FID from T_TALNOVEL_FeelEntry where FMATERIALID =0 and FID = a.FID  ) ");
            }
            // POS food groups get type 1, type 2 on their member foods and type 3 on members with
            // food ID 0.
            if (selBaseDataId.Contains("DE_TALNOVEL_POSFoodGroup"))
            {
                //POS食品分组
                sbSql.AppendLine(" --POS食品分组 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'POS食品分组',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_FOODGROUP where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_FOODGROUP where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FOODGROUP_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
                sbSql.AppendLine(" --POS食品分组_组内食品比创建组织少的 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'POS食品分组',a.FNUMBER, l.FNAME, N'单据体[组内食品]' || a.FFoodNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FOODID,f.FNUMBER as FFoodNumber ");
                sbSql.AppendLine(" from POS_FOODGROUPFOOD e  ");
                sbSql.AppendLine(" inner join POS_FOODGROUP h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FFoodNumber ");
                sbSql.AppendLine(" from POS_FOODGROUPFOOD e ");
                sbSql.AppendLine(" inner join POS_FOODGROUP h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FFoodNumber = a.FFoodNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_FOODGROUP_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L fl on fl.FOODID = a.FOODID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FFoodNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom POS_FOODGROUP h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
                sbSql.AppendLine(" --POS食品分组_组内食品存在食品编码为空的分录 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'POS食品分组',a.FNUMBER, l.FNAME,N'单据体[组内食品]存在食品编码为空的分录' as FNote , 3 as FMsgType ", lUseOrgId));
                sbSql.AppendLine(" from  POS_FOODGROUP a  ");
                sbSql.AppendLine(string.Format(" left join POS_FOODGROUP_L l on l.FID = a.FID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" where a.FDOCUMENTSTATUS ='C' and a.FFORBIDSTATUS='A' and a.FUSEORGID ={0} ", lUseOrgId));
                sbSql.AppendLine(" and exists (select FID from POS_FOODGROUPFOOD where FOODID =0 and FID = a.FID  ) ");
            }
            // Floors, printers, periods, rooms, guests and the CRM schemes below get only the type
            // 1 check.
            if (selBaseDataId.Contains("DE_TALNOVEL_POSFloor"))
            {
                //楼层
                sbSql.AppendLine(" --楼层 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'楼层',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_Floor where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_Floor where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_Floor_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            if (selBaseDataId.Contains("DE_TALNOVEL_PosPServer"))
            {
                //印机
                sbSql.AppendLine(" --印机 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'印机',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_PServer where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_PServer where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_PServer_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            if (selBaseDataId.Contains("DE_TALNOVEL_SDSZ"))
            {
                //时段
                sbSql.AppendLine(" --时段 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'时段',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_ShopPeriod where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_ShopPeriod where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_ShopPeriod_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Room types get type 1 and then types 2 and 3 for two entry tables: foods given on
            // opening a table and limited hospitality foods.
            if (selBaseDataId.Contains("DE_POS_RoomType"))
            {
                //房台类型
                sbSql.AppendLine(" --房台类型 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'房台类型',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_RoomType where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_RoomType where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_RoomType_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
                sbSql.AppendLine(" --房台类型_开台送食品比创建组织少的 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'房台类型',a.FNUMBER, l.FNAME, N'单据体[开台送食品]' || a.FFoodNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FOODID,f.FNUMBER as FFoodNumber ");
                sbSql.AppendLine(" from POS_RoomFood e  ");
                sbSql.AppendLine(" inner join POS_RoomType h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FFoodNumber ");
                sbSql.AppendLine(" from POS_RoomFood e ");
                sbSql.AppendLine(" inner join POS_RoomType h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FFoodNumber = a.FFoodNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_RoomType_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L fl on fl.FOODID = a.FOODID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FFoodNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom POS_RoomType h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
                sbSql.AppendLine(" --房台类型_开台送食品存在食品编码为空的分录 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'房台类型',a.FNUMBER, l.FNAME,N'单据体[开台送食品]存在食品编码为空的分录' as FNote , 3 as FMsgType ", lUseOrgId));
                sbSql.AppendLine(" from  POS_RoomType a  ");
                sbSql.AppendLine(string.Format(" left join POS_RoomType_L l on l.FID = a.FID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" where a.FDOCUMENTSTATUS ='C' and a.FFORBIDSTATUS='A' and a.FUSEORGID ={0} ", lUseOrgId));
                sbSql.AppendLine(" and exists (select FID from POS_RoomFood where FOODID =0 and FID = a.FID  ) ");
                sbSql.AppendLine(" --房台类型_限量招待食品比创建组织少的 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'房台类型',a.FNUMBER, l.FNAME, N'单据体[限量招待食品]' || a.FFoodNumber|| '['||fl.FNAME||']' || N'比创建组织少，请确认是否正确' as FNote, 2 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select h.FMASTERID,h.FCREATEORGID,h.FNUMBER,f.FOODID,f.FNUMBER as FFoodNumber ");
                sbSql.AppendLine(" from POS_RoomTypeFree e  ");
                sbSql.AppendLine(" inner join POS_RoomType h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(" where h.FCREATEORGID = h.FUSEORGID and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(" select h.FMASTERID,f.FNUMBER as FFoodNumber ");
                sbSql.AppendLine(" from POS_RoomTypeFree e ");
                sbSql.AppendLine(" inner join POS_RoomType h on h.FID = e.FID ");
                sbSql.AppendLine(" inner join POS_FOODDEF f on f.FOODID = e.FOODID and f.FUSEORGID = h.FUSEORGID ");
                sbSql.AppendLine(string.Format(" where h.FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID and b.FFoodNumber = a.FFoodNumber  ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_RoomType_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" left join POS_FOODDEF_L fl on fl.FOODID = a.FOODID and fl.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FFoodNumber is null  ");
                sbSql.AppendLine(" and exists( select h.FMASTERID ");
                sbSql.AppendLine(" \t\t\t\tfrom POS_RoomType h ");
                sbSql.AppendLine(string.Format(" \t\t\t\twhere h.FUSEORGID = {0} and h.FDOCUMENTSTATUS ='C' and h.FFORBIDSTATUS='A' and h.FMASTERID = a.FMASTERID) ", lUseOrgId));
                sbSql.AppendLine(" --房台类型_限量招待食品存在食品编码为空的分录 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'房台类型',a.FNUMBER, l.FNAME,N'单据体[限量招待食品]存在食品编码为空的分录' as FNote , 3 as FMsgType ", lUseOrgId));
                sbSql.AppendLine(" from  POS_RoomType a  ");
                sbSql.AppendLine(string.Format(" left join POS_RoomType_L l on l.FID = a.FID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(string.Format(" where a.FDOCUMENTSTATUS ='C' and a.FFORBIDSTATUS='A' and a.FUSEORGID ={0} ", lUseOrgId));
                sbSql.AppendLine(" and exists (select FID from POS_RoomTypeFree where FOODID =0 and FID = a.FID) ");
            }
            // Rooms use POS_Rooms; this key differs from the room-type key "DE_POS_RoomType".
            if (selBaseDataId.Contains("DE_TALNOVEL_POSROOM"))
            {
                //房台信息
                sbSql.AppendLine(" --房台信息 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'房台信息',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from POS_Rooms where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from POS_Rooms where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join POS_Rooms_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Guests and members use T_CRM_GUEST and its _L table.
            if (selBaseDataId.Contains("CRM_GUEST"))
            {
                //客户/会员
                sbSql.AppendLine(" --客户/会员 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'客户/会员',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_CRM_GUEST where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_CRM_GUEST where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join T_CRM_GUEST_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Checked on its own, independently of the food block, which strips this key before
            // its own test.
            if (selBaseDataId.Contains("DE_TALNOVEL_FoodPriceScheme"))
            {
                //食品价格方案
                sbSql.AppendLine(" --食品价格方案 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品价格方案',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_TALNOVEL_FOODPRICESCHEME where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_TALNOVEL_FOODPRICESCHEME where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join T_TALNOVEL_FOODPRICESCHEME_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Consumption offer schemes, type 1 only.
            if (selBaseDataId.Contains("DE_CRM_ConsPrefScheme"))
            {
                //消费优惠方案
                sbSql.AppendLine(" --消费优惠方案 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'消费优惠方案',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_CRM_CONSPREFSCHEME where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_CRM_CONSPREFSCHEME where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join T_CRM_CONSPREFSCHEME_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            if (selBaseDataId.Contains("DE_CRM_MarketCampScheme"))
            {
                //分项优惠方案
                sbSql.AppendLine(" --分项优惠方案 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'分项优惠方案',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_CRM_MARKETCAMPSCHEME where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_CRM_MARKETCAMPSCHEME where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join T_CRM_MARKETCAMPSCHEME_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Coupon schemes read T_CRM_CouponScheme under the key "DE_CRM_GiftCouponScheme".
            if (selBaseDataId.Contains("DE_CRM_GiftCouponScheme"))
            {
                //赠送优惠券方案
                sbSql.AppendLine(" --优惠券赠送方案 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'优惠券赠送方案',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_CRM_CouponScheme where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_CRM_CouponScheme where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join T_CRM_CouponScheme_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            // Buy-and-give schemes read T_CRM_BuySendScheme under the key
            // "DE_CRM_BuyTakeSendScheme".
            if (selBaseDataId.Contains("DE_CRM_BuyTakeSendScheme"))
            {
                //食品买送方案
                sbSql.AppendLine(" --食品买送方案 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'食品买送方案',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_CRM_BuySendScheme where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_CRM_BuySendScheme where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join T_CRM_BuySendScheme_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            if (selBaseDataId.Contains("DE_CRM_GiftFoodScheme"))
            {
                //整单送食品方案
                sbSql.AppendLine(" --整单送食品方案 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'整单送食品方案',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_CRM_GiftFoodScheme where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_CRM_GiftFoodScheme where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join T_CRM_GiftFoodScheme_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            if (selBaseDataId.Contains("DE_CRM_Normal_DiscPrefScheme"))
            {
                //客户折扣优惠方案
                sbSql.AppendLine(" --客户折扣优惠方案 ");
                sbSql.AppendLine(" insert into t_TALNOVEL_CheckResult(FCreateOrgID,FUseOrgID,FBaseDataType,FNumber,FName,FNote,FMsgType) ");
                sbSql.AppendLine(string.Format(" select a.FCREATEORGID,{0}, N'客户折扣优惠方案',a.FNUMBER, l.FNAME,N'尚未从创建组织分配到使用组织' as FNote, 1 as FMsgType from ( ", lUseOrgId));
                sbSql.AppendLine(" select FMASTERID,FCREATEORGID,FNUMBER from T_CRM_Normal_DiscPrefScheme where FCREATEORGID = FUSEORGID and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' ) a ");
                sbSql.AppendLine(" left join ( ");
                sbSql.AppendLine(string.Format(" select FMASTERID from T_CRM_Normal_DiscPrefScheme where FUSEORGID = {0}) b on b.FMASTERID = a.FMASTERID ", lUseOrgId));
                sbSql.AppendLine(string.Format(" left join T_CRM_Normal_DiscPrefScheme_L l on l.FID = a.FMASTERID and l.FLOCALEID={0} ", ctx.UserLocale.LCID));
                sbSql.AppendLine(" where b.FMASTERID  is null ");
            }
            //执行
            DBUtils.Execute(ctx, sbSql.ToString());
            // The whole script runs in one Execute call and true is returned whenever it returns.
            // With no key matched the script holds only the truncate, which still empties the
            // result table.
            return true;
        }

        /// <summary>
        /// 显示结果
        /// </summary>
        public DynamicObjectCollection ShowResult(Context ctx)
        {
            // Returns every row left by the last Check, ordered by base-data type, use org and
            // number; nothing is filtered by org or type, so results from any org checked last are
            // all shown.
            string sqlWhere = string.Empty;
            sqlWhere = "select * from t_TALNOVEL_CheckResult order by FBaseDataType, FUseorgID,FNumber";
            return DBUtils.ExecuteDynamicObject(ctx, sqlWhere);
        }

    }
}
