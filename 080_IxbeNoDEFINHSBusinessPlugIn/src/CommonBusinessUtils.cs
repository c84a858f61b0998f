/*
 * Builds SQL filter text and runs lookups for the inventory costing ("HS") subsystem, keyed by
 * accounting system, accounting organization and accounting policy. Most filter methods start with
 * a check that document status is 'C' and forbid status is 'A', then add an EXISTS or IN clause;
 * the stock-org, stock and owner filters choose between accounting-range entries and a private
 * rule based on the range id and divide basis. InitTreeNodeList builds a three-level system,
 * organization and policy tree and fills three flat node lists at the same time.
 * GetClickNodeFilter later searches those same lists by node id to build a FilterParameter, so the
 * tree must be built first and its lists passed back unchanged. The remaining helpers read
 * material settings, system start and current periods, policy calendars, multi-select base data
 * and permissions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.JSON;
using Kingdee.BOS.ExcelToolHelper;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Report;
using IxbeNo.FIN.Core.Object;
using IxbeNo.FIN.ServiceHelper;
using IxbeNo.DE.FIN.ServiceHelper;
using IxbeNo.DE.FIN.HS.ServiceHelper;


namespace IxbeNo.DE.FIN.HS.Business.PlugIn
{
    /// <summary>
    /// 存货核算通用业务处理类
    /// </summary>
    public static class CommonBusinessUtils
    {
        #region 常量
        /// <summary>
        /// 库存属性Id
        /// </summary>
        private const string FInvPtyId = "FInvPtyId";
        /// <summary>
        /// 是否启用库存属性
        /// </summary>
        private const string FIsEnable = "FIsEnable";
        /// <summary>
        /// 辅助属性Id
        /// </summary>
        private const string FAuxPropertyId = "FAuxPropertyId";
        /// <summary>
        /// 是否启用辅助属性
        /// </summary>
        private const string FIsEnable1 = "FIsEnable1";
        #endregion

        #region 过滤方案
        /// <summary>
        /// 获取入库组织过滤条件
        /// </summary>
        /// <param name="acctSystemID">核算体系ID</param>
        /// <param name="acctOrgID">核算组织ID</param>
        /// <param name="acctRangeID">会计政策范围ID</param>
        /// <param name="divideBasic">划分依据</param>
        /// <returns></returns>
        public static string GetInStockOrgFilter(long acctSystemID, long acctOrgID, long acctRangeID, int divideBasic)
        {
            StringBuilder sb = new StringBuilder();
            // An id of 0 means no accounting range is chosen, so the filter falls back to the
            // organizations attached to the accounting system and organization.
            if (acctRangeID != 0)
            {
                // Only the OrgDimen and OwnerOrg divide bases limit stock organizations through
                // the range entries' FSTOCKORGID. Every other basis uses the private rule even
                // when a range is given.
                if (divideBasic == (int)DivideBasisEnum.OrgDimen || divideBasic == (int)DivideBasisEnum.OwnerOrg)
                {
                    // AppendLine ends the status check with a line break, so the " and exists"
                    // text that follows stays separated from it.
                    sb.AppendLine(" FDOCUMENTSTATUS = 'C' AND  FFORBIDSTATUS = 'A' ");
                    // The unqualified FOrgID is a correlated reference to the outer organization
                    // row. For example, acctRangeID 100 gives "... where FSTOCKORGID=FOrgID and
                    // FACCTGRANGEID=100".
                    sb.AppendFormat(" and exists ( select 1 from {0} where FSTOCKORGID=FOrgID and FACCTGRANGEID={1} )", "T_HS_ACCTGRANGEENTRY", acctRangeID);
                }
                else
                {
                    sb.Append(GetInStockOrgPrivateFilter(acctSystemID, acctOrgID));
                }
            }
            else
            {
                sb.Append(GetInStockOrgPrivateFilter(acctSystemID, acctOrgID));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取核算组织基础资料过滤方案
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="view"></param>
        /// <param name="acctSystemID">核算体系ID</param>
        /// <param name="permissionItemIdList">权限Id列表</param>
        /// <returns></returns>
        public static string GetAcctOrgFilter(Context ctx, IDynamicFormView view, long acctSystemID, List<string> permissionItemIdList = null)
        {
            StringBuilder sb = new StringBuilder();
            // The built-in permission item id is used only when the caller passes no list. A
            // non-empty list replaces it completely.
            string permissionItemId = "";
            if (permissionItemIdList == null || permissionItemIdList.Count == 0)
            {
                permissionItemId = "6e44119a58cb4a8e86f6c385e14a17ad";
            }
            List<long> orgIdList = new List<long>();
            // A missing view returns an empty string, which leaves the field unrestricted, and no
            // permission lookup is made.
            if (view == null)
            {
                return "";
            }
            // When a list is given, the organizations permitted for every item are concatenated.
            // An org permitted by several items appears several times, which does not change the
            // IN result.
            if (permissionItemIdList == null || permissionItemIdList.Count == 0)
            {
                orgIdList = GetPermissionOrgIdList(ctx, view, permissionItemId);
            }
            else
            {
                foreach (string id in permissionItemIdList)
                {
                    var tmpIdList = GetPermissionOrgIdList(ctx, view, id);
                    orgIdList.AddRange(tmpIdList);
                }
            }
            // The default " and 1=2 " makes the whole filter match nothing when the user has no
            // permitted organization, so an empty permission set never widens the result.
            string orgFilterWithId = " and 1=2 ";
            if (orgIdList != null && orgIdList.Count > 0)
            {
                // For example, ids 1001 and 1002 give " and FOrgID in (1001,1002) ".
                string orgIdstrs = string.Join(",", orgIdList);
                orgFilterWithId = string.Format(" and FOrgID in ({0}) ", orgIdstrs);
            }
            // The trailing AND joins the status check to the EXISTS clause that follows.
            sb.AppendLine("FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND");
            // The EXISTS subquery keeps an organization only if it is the main org (FMAINORGID) of
            // an entry with account type '1' in an audited, unforbidden accounting system with the
            // given id.
            sb.AppendFormat(" exists (select 1 from {0} org1 inner join {1} org2 on org1.FACCTSYSTEMID=org2.FACCTSYSTEMID", "T_ORG_ACCOUNTSYSTEM", "T_ORG_ACCTSYSENTRY");
            sb.AppendFormat(" where ORG1.FDOCUMENTSTATUS = 'C' AND ORG1.FFORBIDSTATUS = 'A' and FOrgID=ORG2.FMAINORGID and ORG2.FACOUNTTYPE='1' and ORG1.FACCTSYSTEMID ={0})", acctSystemID);
            // The permission restriction is added last, after the EXISTS parenthesis closes, so it
            // applies to the outer organization row.
            sb.AppendFormat(orgFilterWithId);

            return sb.ToString();
        }

        /// <summary>
        /// 获取存货核算体系_会计政策范围基础资料过滤方案
        /// </summary>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <param name="acctPolicyId"></param>
        /// <returns></returns>
        public static string GetAcctRangeFilter(long acctSystemID, long acctOrgID, long acctPolicyId)
        {
            // All three ids must match exactly. For example, (1, 2, 3) yields "...
            // FACCTGSYSTEMID=1  and FACCTGORGID=2 and FACCTPOLICYID=3".
            return string.Format(" FDOCUMENTSTATUS = 'C' AND  FFORBIDSTATUS = 'A' and FACCTGSYSTEMID={0}  and FACCTGORGID={1} and FACCTPOLICYID={2}",
                acctSystemID, acctOrgID, acctPolicyId);
        }

        /// <summary>
        /// 获取会计政策，基于会计政策范围的核算组织过滤
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <param name="bEndInit">true表示结束了初始化</param>
        /// <returns></returns>
        public static string GetAcctPolicyFilterByAcctRange(Context ctx, long acctSystemID, string acctOrgID, bool bEndInit = true)
        {
            StringBuilder sb = new StringBuilder();
            // This stays empty unless initialised policies are found. In that case the filter
            // relies only on the accounting-range EXISTS clause.
            string policyIdStrs = "";
            // With bEndInit set, the policies are also narrowed to those GetEndInitedPolicy
            // returns for the HS category. If it returns nothing, no extra narrowing happens
            // rather than matching nothing.
            if (bEndInit)
            {
                DynamicObjectCollection policyData = IxbeNo.FIN.ServiceHelper.CommonServiceHelper.GetEndInitedPolicy(ctx, acctSystemID, acctOrgID, "HS");
                if (policyData != null && policyData.Count > 0)
                {
                    // Each row's FAcctPolicyID is converted to long and then joined. For example,
                    // policies 3 and 4 give " and FACCTPOLICYID in (3,4) ".
                    var policyIdList = policyData.Select(o => Convert.ToInt64(o["FAcctPolicyID"])).ToList();
                    string policyIds = string.Join(",", policyIdList);
                    policyIdStrs = string.Format(" and FACCTPOLICYID in ({0}) ", policyIds);
                }
            }
            sb.AppendLine(" FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND ");
            sb.AppendFormat(" exists (select 1 from {0} range ", "T_HS_ACCTGRANGE");
            // acctOrgID is a string placed inside "in (...)", so it may hold one id or a
            // comma-separated list. For example, system 1 and "10,11" give "range.FACCTGSYSTEMID=1
            // and range.FACCTGORGID in (10,11)".
            sb.AppendFormat(" where FACCTPOLICYID=range.FACCTPOLICYID and range.FDOCUMENTSTATUS = 'C' AND range.FFORBIDSTATUS = 'A' and range.FACCTGSYSTEMID={0}  and range.FACCTGORGID in ({1}))", acctSystemID, acctOrgID);
            // The policy-id restriction goes after the EXISTS parenthesis, so it applies to the
            // outer policy row.
            sb.AppendFormat(" {0} ", policyIdStrs);
            return sb.ToString();
        }
        public static string GetAcctPolicyFilterByAcctRange(Context ctx, long acctSystemID, long acctOrgID, bool bEndInit = true)
        {
            // Converts the single numeric organization id to text and reuses the string overload,
            // so both share one filter layout.
            return GetAcctPolicyFilterByAcctRange(ctx, acctSystemID, acctOrgID.ToString(), bEndInit);
        }
        /// <summary>
        /// 获取会计政策，基于启用日志的过滤
        /// </summary>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <returns></returns>
        public static string GetAcctPolicyFilterByStart(long acctSystemID, long acctOrgID)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND ");
            sb.AppendFormat(" exists (select 1 from {0} profile ", "T_BAS_SYSTEMPROFILE");
            // A policy qualifies only when a system profile row exists for this accounting system
            // and organization with category 'HS'. A policy known only from accounting ranges does
            // not match here.
            sb.AppendFormat(" where FACCTPOLICYID=profile.FACCTPOLICYID and profile.FACCTSYSTEMID={0} and profile.FORGID={1} and profile.FCATEGORY='HS' )", acctSystemID, acctOrgID);
            return sb.ToString();
        }

        /// <summary>
        /// 获取仓库过滤方案
        /// </summary>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <param name="acctRangeID"></param>
        /// <param name="divideBasic"></param>
        /// <returns></returns>
        public static string GetStockFilter(long acctSystemID, long acctOrgID, long acctRangeID, int divideBasic)
        {
            StringBuilder sb = new StringBuilder();
            if (acctRangeID != 0)
            {
                // Only the Storage and OrgStorage divide bases restrict warehouses to the range
                // entries. Other bases use the warehouses of organizations attached to the
                // accounting org.
                if (divideBasic == (int)DivideBasisEnum.Storage || divideBasic == (int)DivideBasisEnum.OrgStorage)
                {
                    sb.AppendLine(" FDOCUMENTSTATUS = 'C' AND  FFORBIDSTATUS = 'A' ");
                    // This uses IN on FSTOCKID instead of a correlated EXISTS. For example, range
                    // 100 allows only the FSTOCKID values listed under FACCTGRANGEID=100.
                    sb.AppendFormat(" and FSTOCKID in ( select a.FSTOCKID from {0} a where a.FACCTGRANGEID={1} )", "T_HS_ACCTGRANGEENTRY", acctRangeID);
                }
                else
                {
                    sb.Append(GetStockPrivateFilter(acctSystemID, acctOrgID));
                }
            }
            else
            {
                sb.Append(GetStockPrivateFilter(acctSystemID, acctOrgID));
            }
            return sb.ToString();
        }
        /// <summary>
        /// 获取货主组织过滤方案
        /// </summary>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <param name="acctRangeID"></param>
        /// <param name="divideBasic"></param>
        /// <returns></returns>
        public static string GetOwnerFilter(long acctSystemID, long acctOrgID, long acctRangeID, int divideBasic)
        {
            StringBuilder sb = new StringBuilder();
            if (acctRangeID != 0)
            {
                // Owner, OwnerOrg and OrgStorage restrict owners through the range entries'
                // FOWNERID. So OwnerOrg also drives the stock-organization filter, and OrgStorage
                // also drives the warehouse filter.
                if (divideBasic == (int)DivideBasisEnum.Owner || divideBasic == (int)DivideBasisEnum.OwnerOrg || divideBasic == (int)DivideBasisEnum.OrgStorage)
                {
                    sb.AppendLine(" FDOCUMENTSTATUS = 'C' AND  FFORBIDSTATUS = 'A' ");
                    // The correlated FORGID is the outer owner organization, which must appear as
                    // FOWNERID in some entry of the chosen range.
                    sb.AppendFormat(" and exists ( select 1 from {0} b where FORGID =b.FOWNERID and b.FACCTGRANGEID={1} )", "T_HS_ACCTGRANGEENTRY", acctRangeID);
                }
                else
                {
                    sb.Append(GetOwnerPrivateFilter(acctSystemID, acctOrgID));
                }
            }
            else
            {
                sb.Append(GetOwnerPrivateFilter(acctSystemID, acctOrgID));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取核算体系基于组织下使用组织的物料过滤
        /// </summary>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <returns></returns>
        public static string GetMaterialFilter(long acctSystemID, long acctOrgID)
        {
            StringBuilder sb = new StringBuilder();
            // The material's status must pass first. The EXISTS then requires its use organization
            // to be a sub-organization in the detail of the entry whose main org is acctOrgID.
            sb.Append(" FDOCUMENTSTATUS = 'C' AND  FFORBIDSTATUS = 'A' ");
            sb.Append(" and exists ( select 1 from  ");
            // The derived table lists the FSUBORGID values of the accounting system entry for this
            // system and main org. Unlike the stock private rule, the main org matches only if it
            // is listed as a sub-org there.
            sb.AppendFormat(" (select b.FSUBORGID from {0} a inner join {1} b on a.FENTRYID=b.FENTRYID and a.FACCTSYSTEMID={2} and a.FMAINORGID ={3} ) b ", "T_ORG_ACCTSYSENTRY", "T_ORG_ACCTSYSDETAIL", acctSystemID, acctOrgID);
            sb.AppendFormat(" where b.FSUBORGID = FUSEORGID )");
            return sb.ToString();
        }
        /// <summary>
        /// 获取划分依据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemID"></param>
        /// <param name="finOrgID"></param>
        /// <param name="acctPolicyId"></param>
        /// <returns></returns>
        public static int GetDividBasic(Context ctx, long acctSystemID, long finOrgID, long acctPolicyId)
        {
            // The method returns 0 when no accounting range matches the three ids, so callers
            // cannot tell a missing range from a stored value of 0.
            int divideBasic = 0;
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "HS_ACCTGRANGE",
                SelectItems = SelectorItemInfo.CreateItems("FDIVIDEDBASIS"),
            };
            // The ids are bound as Int64 SQL parameters instead of being formatted into the text.
            para.FilterClauseWihtKey = string.Format(" FACCTGSYSTEMID=@acctSystemID AND FACCTGORGID=@finOrgID AND FACCTPOLICYID=@acctPolicyId");
            List<SqlParam> listPars = new List<SqlParam>();
            listPars.Add(new SqlParam("@acctSystemID", System.Data.DbType.Int64, acctSystemID));
            listPars.Add(new SqlParam("@finOrgID", System.Data.DbType.Int64, finOrgID));
            listPars.Add(new SqlParam("@acctPolicyId", System.Data.DbType.Int64, acctPolicyId));
            DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(ctx, para, listPars);
            if (objs != null && objs.Count > 0)
            {
                // If several ranges match, only the first returned row's FDIVIDEDBASIS is used.
                divideBasic = Convert.ToInt32(objs[0]["FDIVIDEDBASIS"]);
            }
            return divideBasic;
        }

        /// <summary>
        /// 检查会计政策，不存在或未结束初始化则提醒
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <param name="view"></param>
        /// <param name="bShowMsg"></param>
        /// <returns></returns>
        public static bool CheckHaveAcctPolicy(Context ctx, long acctSystemID, string acctOrgID, IDynamicFormView view, bool bShowMsg = true)
        {
            bool haveValue = false;
            // A zero system id or empty organization text returns false at once, with no lookup
            // and no message, even when bShowMsg is true.
            if (acctSystemID == 0 || string.IsNullOrEmpty(acctOrgID))
            {
                return haveValue;
            }
            // Any returned row counts as having a policy. The policies themselves are not
            // examined.
            DynamicObjectCollection policyData = IxbeNo.FIN.ServiceHelper.CommonServiceHelper.GetEndInitedPolicy(ctx, acctSystemID, acctOrgID, "HS");
            if (policyData != null && policyData.Count > 0)
            {
                haveValue = true;
            }
            if (!haveValue)
            {
                // The notice goes to the view only when bShowMsg is set. A null view with bShowMsg
                // true would raise a NullReferenceException here.
                if (bShowMsg)
                {
                    view.ShowMessage(ResManager.LoadKDString("没有可用的会计政策！请结束初始化获取会计政策！", "016046000000727",SubSystemType.FI), MessageBoxType.Notice);
                }
            }
            return haveValue;
        }
        #endregion

        #region 物料的辅助属性，批次等启用信息处理
        /// <summary>
        /// 检查物料是否启用批次
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId"></param>
        /// <returns></returns>
        public static bool CheckMaterialBatchEnabled(Context ctx, long materialId)
        {
            // The default is true, so a material id that returns no row is reported as
            // batch-managed. Only a row whose FIsBatchManage converts to false gives false.
            bool hasEnabled =  true;
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "BD_MATERIAL",
                SelectItems = SelectorItemInfo.CreateItems("FIsBatchManage"),
            };
            // The material id is formatted into the filter text. Being a long, it contributes only
            // digits.
            para.FilterClauseWihtKey = string.Format(" FMATERIALID={0} ", materialId);
            DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(ctx, para);
            if(objs != null && objs.Count > 0)
            {  
                if (!Convert.ToBoolean(objs[0]["FIsBatchManage"]))//不启用批次
                {
                    hasEnabled = false;
                }
            }
            return hasEnabled;
        }
        #endregion

        #region 系统启用方面处理
        /// <summary>
        /// 检查财务组织是否在核算体系中，或是核算体系的核算组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemID"></param>
        /// <param name="finOrgID"></param>
        /// <returns></returns>
        public static bool CheckHaveFinOrgIDByAcctSystemID(Context ctx, long acctSystemID, long finOrgID)
        {
            bool hasValue = false;
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "Org_AccountSystem",
                SelectItems = SelectorItemInfo.CreateItems("FMainOrgID", "FISDefault"),
            };
            // The filter requires account type 1 and FMainOrgID equal to finOrgID within the given
            // system. The result depends only on whether any row comes back.
            para.FilterClauseWihtKey = string.Format(" FACCTSYSTEMID={0} AND FAcountType=1 AND {1}={2}", acctSystemID, "FMainOrgID", finOrgID);
            DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(ctx, para);
            if (objs != null && objs.Count > 0)
            {
                hasValue = true;
            }
            
            return hasValue;           
        }

        /// <summary>
        /// 检查存货核算系统是否启用
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemID"></param>
        /// <param name="finOrgID"></param>
        /// <param name="acctPolicyId"></param>
        /// <param name="acctSysNumber"></param>
        /// <param name="finOrgNumber"></param>
        /// <param name="acctPolicyNumber"></param>
        /// <param name="retMsg"></param>
        /// <returns></returns>
        public static bool CheckSystemEnabled(Context ctx, long acctSystemID, long finOrgID, long acctPolicyId, 
            string acctSysNumber, string finOrgNumber, string acctPolicyNumber, out string retMsg)
        { 
            // retMsg is always assigned, and stays empty when the system is enabled, so callers
            // can test it directly.
            retMsg = "";
            // The HS category restricts the check to the inventory costing subsystem for this
            // system, organization and policy combination.
            bool bEnabled = IxbeNo.FIN.ServiceHelper.CommonServiceHelper.IsSystemEnabled(ctx, acctSystemID, finOrgID, acctPolicyId, "HS");
            if (!bEnabled)
            {
                // The message shows the caller-supplied numbers, not the ids, so the user sees
                // readable codes.
                retMsg = string.Format(ResManager.LoadKDString("核算体系【{0}】，核算组织【{1}】，会计政策【{2}】未启用存货核算系统，请先启用存货核算系统再进行此操作！", "016046000000728",SubSystemType.FI),
                                                                acctSysNumber, finOrgNumber, acctPolicyNumber);
            }
            return bEnabled;
        }

        /// <summary>
        /// 检查系统是否结束初始化
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemID"></param>
        /// <param name="finOrgID"></param>
        /// <param name="acctPolicyId"></param>
        /// <param name="acctSysNumber"></param>
        /// <param name="finOrgNumber"></param>
        /// <param name="acctPolicyNumber"></param>
        /// <param name="retMsg"></param>
        /// <returns></returns>
        public static bool CheckIsEndInitial(Context ctx, long acctSystemID, long finOrgID, long acctPolicyId,
           string acctSysNumber, string finOrgNumber, string acctPolicyNumber, out string retMsg)
        {
            retMsg = "";
            // IsEndInit takes the organization id before the system id, which is the reverse of
            // IsSystemEnabled's order above.
            bool bEndInit = IxbeNo.FIN.ServiceHelper.CommonServiceHelper.IsEndInit(ctx, finOrgID, acctSystemID, acctPolicyId, "HS");
            if (!bEndInit)
            {
                // retMsg is filled only when initialisation has not ended. It is otherwise left
                // empty.
                retMsg = string.Format(ResManager.LoadKDString("核算体系【{0}】，核算组织【{1}】，会计政策【{2}】未结束初始化，请先结束初始化再进行此操作！", "016046000000729",SubSystemType.FI),
                                                                acctSysNumber, finOrgNumber, acctPolicyNumber);
            }
            return bEndInit;
        }
        #endregion

        #region 物料属性处理
        /// <summary>
        /// 获取物料的库存属性配置情况
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetMaterialInvPtyEnabled(Context ctx, long materialId)
        {
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "BD_MATERIAL",
                SelectItems = SelectorItemInfo.CreateItems(FInvPtyId, FIsEnable),
            };
            // The collection is returned without a null or count check. Callers must read
            // FInvPtyId and FIsEnable from each row themselves.
            para.FilterClauseWihtKey = string.Format(" FMATERIALID={0} ", materialId);
            DynamicObjectCollection ptyChgData = QueryServiceHelper.GetDynamicObjectCollection(ctx, para);
            return ptyChgData;
        }

        /// <summary>
        /// 获取物料的辅助属性配置情况
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetMaterialAuxPtyEnabled(Context ctx, long materialId)
        {
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "BD_MATERIAL",
                SelectItems = SelectorItemInfo.CreateItems(FAuxPropertyId, FIsEnable1),
            };
            // This works like the inventory-property lookup but selects FAuxPropertyId and
            // FIsEnable1. The collection is likewise returned unchecked.
            para.FilterClauseWihtKey = string.Format(" FMATERIALID={0} ", materialId);
            DynamicObjectCollection ptyChgData = QueryServiceHelper.GetDynamicObjectCollection(ctx, para);
            return ptyChgData;
        }

        #endregion

        #region 业务对象会计政策处理
        /// <summary>
        /// 初始化树节点对象
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="nodeAcctSys"></param>
        /// <param name="nodeAcctOrg"></param>
        /// <param name="nodeAcctPol"></param>
        public static void InitTreeNodeList(Context ctx,
            out List<TreeNode> nodeAcctSys, out List<TreeNode> nodeAcctOrg, out List<TreeNode> nodeAcctPol)
        {
            // All three out lists are new on each call. The organization and policy lists are
            // filled only as a side effect of building each system's children below.
            nodeAcctSys = new List<TreeNode>();
            nodeAcctOrg = new List<TreeNode>();
            nodeAcctPol = new List<TreeNode>();
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "Org_AccountSystem",
                SelectItems = SelectorItemInfo.CreateItems("FACCTSYSTEMID,FNumber,FName"),
            };
            // No filter clause is set, so every row this query returns becomes a top-level node.
            DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(ctx, para);
            if (objs != null)
            {
                foreach (DynamicObject item in objs)
                {
                    string acctSystemID = item["FACCTSYSTEMID"].ToString();
                    TreeNode nodeTmp = new TreeNode();
                    nodeTmp.parentid = "0";
                    // Top-level ids take the form "systemId|AcctSys", for example "5|AcctSys".
                    // GetClickNodeFilter relies on the second segment to route the click.
                    nodeTmp.id = acctSystemID + "|" + "AcctSys";
                    // The display text puts the name first and the number in brackets, for example
                    // "Main(001)".
                    nodeTmp.text = string.Format("{1}({0})", item["FNumber"], item["FName"]);
                    nodeTmp.xtype = "AccountSystem";
                    nodeTmp.cls = "leaf";
                    // The raw system id, not the node id, is passed down. Child nodes therefore
                    // store it as parentid, and the org filter later uses it directly as
                    // FAcctgSystemID.
                    nodeTmp.children = GetAcctOrgTreeNodeList(ctx, acctSystemID, nodeAcctOrg, nodeAcctPol);
                    nodeAcctSys.Add(nodeTmp);
                }
            }

        }

        /// <summary>
        /// 获取树节点过滤条件
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="nodeAcctSys"></param>
        /// <param name="nodeAcctOrg"></param>
        /// <param name="nodeAcctPol"></param>
        /// <param name="currentNode"></param>
        /// <returns></returns>
        public static FilterParameter GetClickNodeFilter(string nodeId, out TreeNode currentNode, List<TreeNode> nodeAcctSys, List<TreeNode> nodeAcctOrg, List<TreeNode> nodeAcctPol)
        {
            currentNode = null;
            FilterParameter fp = new FilterParameter();
            string type = "";
            Dictionary<string, object> defaultValue = new Dictionary<string, object>();
            // These dictionaries remain on the result only when no node type matches. A matched
            // type replaces fp with the helper's new object.
            fp.QuickFilter = defaultValue;
            fp.SelectedGroupIds = new Dictionary<string, object>();
            // IndexOf > 0 needs a '|' after the first character. An id such as "5|AcctSys" gives
            // type "AcctSys", while an id without '|' leaves type empty.
            if (nodeId.IndexOf("|") > 0)
            {
                type = nodeId.Split('|')[1];
            }
            // The root id "0" has no '|', so it reaches the switch with an empty type, matches no
            // case and returns the unfiltered parameter with currentNode null.
            if (nodeId.Equals("0"))
            {
                currentNode = null;
            }
            // Upper-casing lets the mixed-case segments written by the tree builders ("AcctSys",
            // "AcctOrg", "AcctPol") match these labels.
            switch (type.ToUpperInvariant())
            {
                case "ACCTSYS":
                    fp = GetAcctSysNodeFilter(nodeId, out currentNode, nodeAcctSys);
                    break;
                case "ACCTORG":
                    fp = GetAcctOrgNodeFilter(nodeId, out currentNode, nodeAcctOrg);
                    break;
                case "ACCTPOL":
                    // Policy clicks need only the policy list. The organization list is passed
                    // along as well.
                    fp = GetAcctPolNodeFilter(nodeId, out currentNode, nodeAcctOrg, nodeAcctPol);
                    break;
            }
            return fp;
        }

        #endregion

        #region 多选资资料字段获取处理
        /// <summary>
        /// 获取资资料
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectBaseData">选择的基础资料列表</param>
        /// <param name="key">key字段</param>
        /// <param name="tag">分隔符</param>
        /// <returns></returns>
        public static string GetMutiSelectBaseDataName(Context ctx, DynamicObjectCollection selectBaseData,
            string key, string tag = ";")
        {
            // An empty string is returned for null or empty input, before any row is read.
            if (selectBaseData == null || selectBaseData.Count == 0)
            {
                return "";
            }
            int rowCnt = selectBaseData.Count;
            string names = "";
            DynamicObject row = null;
            for (int i = 0; i < rowCnt; i++)
            {
                row = selectBaseData[i];
                // Each row's key value must be a DynamicObject with a "Name" entry. A row with an
                // empty reference would raise a NullReferenceException on the next line.
                DynamicObject baseDataTmp = (DynamicObject)row[key];
                // Every name is prefixed with the separator. For example, names A and B with ";"
                // build ";A;B".
                names = names + tag +  baseDataTmp["Name"];
            }

            // Removing the first tag.Length characters drops the leading separator, so ";A;B"
            // becomes "A;B". This works for separators of any length.
            return names.Substring(tag.Length);
        }

        /// <summary>
        /// 基础资料列表转换成Number或Id列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectBaseData"></param>
        /// <param name="key"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static List<string> GetMutiSelectBaseDataList(Context ctx, DynamicObjectCollection selectBaseData,
            string key, string field = "Number")
        {
            if (selectBaseData == null || selectBaseData.Count == 0)
            {
                // Empty input gives null, not an empty list, so callers must check for null before
                // iterating.
                return null;
            }
            int rowCnt = selectBaseData.Count;
            List<string> dataList = new List<string>();
            DynamicObject row = null;
            for (int i = 0; i < rowCnt; i++)
            {
                row = selectBaseData[i];
                DynamicObject baseDataTmp = (DynamicObject)row[key];
                // The chosen field, "Number" by default, is taken from each row's referenced
                // object and converted to text, keeping the row order.
                dataList.Add(baseDataTmp[field].ToString());
            }
            return dataList;
        }

        /// <summary>
        /// 基础资料ListView对象根据Id获取某个字段值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectBaseData"></param>
        /// <param name="key"></param>
        /// <param name="Id"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetSingleValueById(Context ctx, DynamicObjectCollection selectBaseData, string key, long Id,
            string field = "Number")
        {
            if (selectBaseData == null || selectBaseData.Count == 0)
            {
                return "";
            }

            // Rows match on the "<key>_Id" column. SingleOrDefault returns null when nothing
            // matches but throws InvalidOperationException when two rows share the id.
            DynamicObject row = selectBaseData.Where(p => Convert.ToInt64(p[key + "_Id"].ToString()) == Id).SingleOrDefault();
            if (row == null)
            {
                return "";
            }
            // The referenced object under key supplies the field, "Number" by default, as text.
            return (row[key] as DynamicObject)[field].ToString();
        }

        /// <summary>
        /// 获取编码最小的基础资料Id作为默认值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectBaseData"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static long GetMutiSelectBaseDataDefaultId(Context ctx, DynamicObjectCollection selectBaseData,
            string key)
        {
            if (selectBaseData == null || selectBaseData.Count == 0)
            {
                // Zero is returned for empty input, which callers can treat as having no default.
                return 0;
            }
            int rowCnt = selectBaseData.Count;
            DynamicObject row = null;
            // The first row seeds the minimum. The loop below starts again at index 0, which
            // compares the first row with itself and changes nothing.
            row = selectBaseData[0];
            DynamicObject baseDataTmp = (DynamicObject)row[key];
            string defaultNumber = baseDataTmp["Number"].ToString();
            long defaultId = Convert.ToInt64(baseDataTmp["Id"]);
            for (int i = 0; i < rowCnt; i++)
            {
                row = selectBaseData[i];
                baseDataTmp = (DynamicObject)row[key];
                string tmpNumber = baseDataTmp["Number"].ToString();

                // string.Compare uses the current culture, and the strict "<" keeps the earliest
                // of equal numbers. For example, numbers "02", "01", "01" select the second row's
                // Id.
                if (string.Compare(tmpNumber, defaultNumber) < 0)
                {
                    defaultNumber = tmpNumber;
                    defaultId = Convert.ToInt64(baseDataTmp["Id"]);
                }
            }

            return defaultId;
        }
        #endregion

        #region 系统启用

        /// <summary>
        /// 获取系统启动年期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemID"></param>
        /// <param name="finOrgID"></param>
        /// <param name="acctPolicyId"></param>
        /// <param name="startYear"></param>
        /// <param name="startPeriod"></param>
        public static void GetSystemStartYearPeriod(Context ctx, long acctSystemID, long finOrgID, long acctPolicyId,
            out int startYear, out int startPeriod)
        {
            // Both values stay 0 when there is no enable information or when the expected keys are
            // absent.
            startYear = 0;
            startPeriod = 0;
            DynamicObjectCollection beginSetData = IxbeNo.FIN.ServiceHelper.CommonServiceHelper.GetSystemEnableInfo(ctx, acctSystemID, finOrgID, acctPolicyId,
                "HS");
            if (beginSetData == null || beginSetData.Count == 0)
            {
                return;
            }
            
            // The enable information is a list of FKEY/FVALUE rows. Only StartYear and StartPeriod
            // are read, and a repeated key keeps its last value.
            foreach (DynamicObject beginSet in beginSetData)
            {
                if (beginSet["FKEY"].ToString() == "StartYear")
                {
                    startYear = Convert.ToInt32(beginSet["FVALUE"]);
                }
                if (beginSet["FKEY"].ToString() == "StartPeriod")
                {
                    startPeriod = Convert.ToInt32(beginSet["FVALUE"]);
                }
            }
        }
        /// <summary>
        /// 获取系统当前年期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemID"></param>
        /// <param name="finOrgID"></param>
        /// <param name="acctPolicyId"></param>
        /// <param name="curYear"></param>
        /// <param name="curPeriod"></param>
        public static void GetSystemCurYearPeriod(Context ctx, long acctSystemID, long finOrgID, long acctPolicyId,
            out int curYear, out int curPeriod)
        {
            // Zeros are returned when no rows come back, or when a CurrentYear or CurrentPeriod
            // row is missing.
            curYear = 0;
            curPeriod = 0;
            DynamicObjectCollection beginSetData = IxbeNo.FIN.ServiceHelper.CommonServiceHelper.GetSystemEnableInfo(ctx, acctSystemID, finOrgID, acctPolicyId,
                "HS");
            if (beginSetData == null || beginSetData.Count == 0)
            {
                return;
            }
           
            // This reads the same HS enable rows as the start-period method but picks the
            // CurrentYear and CurrentPeriod keys.
            foreach (DynamicObject beginSet in beginSetData)
            {
                if (beginSet["FKEY"].ToString() == "CurrentYear")
                {
                    curYear = Convert.ToInt32(beginSet["FVALUE"]);
                }
                if (beginSet["FKEY"].ToString() == "CurrentPeriod")
                {
                    curPeriod = Convert.ToInt32(beginSet["FVALUE"]);
                }
            }
        }

        /// <summary>
        /// 根据政策Id获得对应的政策日历规则
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctPolicyId"></param>
        /// <returns></returns>
        public static long GetCalendarByAcctPolicyId(Context ctx, long acctPolicyId)
        {
            // Zero is returned when the policy id matches no row.
            long ret = 0;
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "BD_ACCTPOLICY",
                SelectItems = SelectorItemInfo.CreateItems("FACCTCALENDARID"),
            };
            // The policy id is bound as an Int64 parameter.
            para.FilterClauseWihtKey = string.Format(" FACCTPOLICYID=@FACCTPOLICYID ");
            List<SqlParam> listPars = new List<SqlParam>();
            listPars.Add(new SqlParam("@FACCTPOLICYID", System.Data.DbType.Int64, acctPolicyId));
            DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(ctx, para, listPars);
            if (objs != null && objs.Count > 0)
            {
                ret = Convert.ToInt64(objs[0]["FACCTCALENDARID"]);
            }
            return ret;
        }
        


        #endregion
        #region 获取会计政策组织 采购应付扩展工具类
        /// <summary>
        /// 获取组织对应的会计政策
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemId"></param>
        /// <param name="finOrgList"></param>
        /// <returns></returns>
        public static List<JSONObject> GetFinOrgAcctPolicyIds(Context ctx, long acctSystemId, List<string> finOrgList, List<string> acctPolicyIds)
        {
            List<JSONObject> jsonObjList = new List<JSONObject>();
            // An empty list, never null, is returned when either input list is null or empty.
            if (finOrgList == null || finOrgList.Count == 0 || acctPolicyIds == null || acctPolicyIds.Count == 0)
            {
                return jsonObjList;
            }
            // The policy ids are joined into one IN list once and reused for every organization.
            string acctPolicyStrs = string.Join(",", acctPolicyIds.ToArray());
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "HS_ACCTGRANGE",
                SelectItems = SelectorItemInfo.CreateItems("FACCTPOLICYID"),
            };
            // One query runs per organization. The same parameter object is reused, and only its
            // filter is overwritten on each pass.
            foreach (var finOrg in finOrgList)
            {
                // Each organization entry must be numeric text. Convert.ToInt64 throws
                // FormatException otherwise.
                long finOrgId = Convert.ToInt64(finOrg);
                para.FilterClauseWihtKey = string.Format(" FACCTGSYSTEMID={0} AND FACCTGORGID={1} and FACCTPOLICYID in ({2}) ", acctSystemId, finOrgId, acctPolicyStrs);
                DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(ctx, para);
                if (objs != null && objs.Count > 0)
                {
                    // Duplicate policy ids from several range rows collapse to one, kept as
                    // strings.
                    List<string> policyIds = objs.Select(a => a["FACCTPOLICYID"].ToString()).Distinct().ToList();
                    // Each row holds "finOrgId" and "acctPolicyIds". Organizations with no
                    // matching range get no row at all.
                    JSONObject row = new JSONObject();
                    row.Add("finOrgId", finOrgId);
                    row.Add("acctPolicyIds", policyIds);
                    jsonObjList.Add(row);
                }
            }
            return jsonObjList;
        }
        /// <summary>
        /// 获取组织对应的会计政策
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemId"></param>
        /// <param name="finOrgList"></param>
        /// <returns></returns>
        public static List<CalDimension> GetFinOrgAcctPolicyIds(Context ctx, long acctSystemId, List<long> finOrgList, List<long> acctPolicyIds)
        {
            // This is the numeric counterpart of the JSON overload. It returns one CalDimension
            // per organization and distinct policy pair, not one row per organization.
            List<CalDimension> lstReturn = new List<CalDimension>();
            if (finOrgList == null || finOrgList.Count == 0 || acctPolicyIds == null || acctPolicyIds.Count == 0)
            {
                return lstReturn;
            }
            string acctPolicyStrs = string.Join(",", acctPolicyIds.ToArray());
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "HS_ACCTGRANGE",
                SelectItems = SelectorItemInfo.CreateItems("FACCTPOLICYID"),
            };
            foreach (var finOrg in finOrgList)
            {
                long finOrgId = Convert.ToInt64(finOrg);
                // Ids are formatted as digits from longs. The filter has the same shape as the
                // string overload's.
                para.FilterClauseWihtKey = string.Format(" FACCTGSYSTEMID={0} AND FACCTGORGID={1} and FACCTPOLICYID in ({2}) ", acctSystemId, finOrgId, acctPolicyStrs);
                DynamicObjectCollection objs = QueryServiceHelper.GetDynamicObjectCollection(ctx, para);
                if (objs != null && objs.Count > 0)
                {
                    // Distinct stops a policy that appears in several range rows from creating
                    // duplicate dimensions.
                    List<long> policyIds = objs.Select(a => Convert.ToInt64(a["FACCTPOLICYID"])).Distinct().ToList();
                    // The list is passed by ref and appended to. For example, an org with policies
                    // 3 and 4 adds two entries.
                    GetDimensionList(ctx, acctSystemId, finOrgId, policyIds, ref lstReturn);
                }
            }
            return lstReturn;
        }
        /// <summary>
        /// 获取核算维度列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctSystemId"></param>
        /// <param name="finOrgId"></param>
        /// <param name="policyList"></param>
        /// <param name="lstReturn"></param>
        private static void GetDimensionList(Context ctx, long acctSystemId, long finOrgId,
            List<long> policyList, ref List<CalDimension> lstReturn)
        {
            // 核算维度
            DynamicObjectCollection calDimensionsData = IxbeNo.FIN.ServiceHelper.CommonServiceHelper.GetCalDimensionsData(ctx);
            // The dimension data is fetched once per call, and so once per organization, then
            // shared by each policy's CalDimension.
            foreach (var policy in policyList)
            {
                // Each dimension gets the same collection and is then tagged with its own system,
                // organization and policy ids.
                CalDimension pDimension = new CalDimension(calDimensionsData);
                pDimension.AcctSystemId = acctSystemId;
                pDimension.AcctOrgId = finOrgId;
                pDimension.AcctPolicyId = policy;

                lstReturn.Add(pDimension);
            }
        }

        /// <summary>
        /// 获取数据导出的Header信息
        /// </summary>
        /// <param name="columnList"></param>
        /// <returns></returns>
        public static List<ExcelField> GetExportDataHeader(List<ColumnField> columnList)
        {
            // One Excel field is produced per column, in column order, with the caption and key
            // copied across.
            List<ExcelField> entityData = new List<ExcelField>();
            foreach (ColumnField field in columnList)
            {

                entityData.Add(new ExcelField()
                {
                    Caption = (string)field.Caption,
                    FieldName = field.Key,

                });
            }

            return entityData;
        }
        #endregion

        #region 单据明细设定
        /// <summary>
        /// 发送跨单据明细隐藏指令
        /// </summary>
        /// <param name="view"></param>
        /// <param name="entiryKey"></param>
        /// <param name="fieldKey"></param>
        public static void SetSimplizationColumns(IDynamicFormView view, string entiryKey, string fieldKey)
        {
            // The grid control is looked up by the entity key passed in.
            Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.EntryGrid entry = view.GetControl<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.EntryGrid>(entiryKey);
            List<string> fieldKeyList = new List<string>();
            fieldKeyList.Add(fieldKey);
            // The single field key is wrapped in a list because the grid method takes a list of
            // keys.
            entry.SetSimplizationColumns(fieldKeyList);
        }
        #endregion

        #region 是否有查询权限
        /// <summary>
        /// 是否拥有查询权限
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="strSubSystemId"></param>
        /// <param name="strFormId"></param>
        /// <param name="strPerItmeId"></param>
        /// <returns></returns>
        public static bool IsAuthorizePermission(Context ctx, string strSubSystemId, string strFormId, string strPerItmeId,long lOrgID = 0)
        {
            var result = IxbeNo.FIN.ServiceHelper.AccessServiceHelper.PermissionAuth(ctx, strSubSystemId, strFormId, strPerItmeId);
            // When the result lists no per-organization actions, its overall Passed flag decides.
            // Per-org checks apply only when OrgActions is non-empty.
            if (result != null && result.OrgActions.Count == 0)
            {
                return result.Passed;
            }
            // Zero means the current organization in the context.
            if (lOrgID == 0)
            {
                lOrgID = ctx.CurrentOrganizationInfo.ID;
            }
            foreach (Organization item in result.OrgActions)
            {
                if (item.Id == lOrgID)
                {
                    // The matching organization with no allowed actions denies at once, without
                    // looking at other entries.
                    if (item.AllowAction.Count == 0)
                    {
                        return false;
                    }
                    foreach (var m in item.AllowAction)
                    {
                        // Access is granted only when an action for this organization has the
                        // requested permission item key and its setting is Allow.
                        if (m.key.Equals(strPerItmeId) && m.Setting == PermissionActionType.Allow)
                        {
                            return true;
                        }
                    }
                }
            }
            // The method falls through to false when the organization is absent or none of its
            // actions allow the item.
            return false;
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 核算政策取数条件
        /// </summary>
        /// <param name="lAcctSysId"></param>
        /// <param name="lAcctOrgId"></param>
        /// <returns></returns>
        public static string GetAcctpolicyFilter(long lAcctSysId,long lAcctOrgId)
        {
            // The argument order matters: {1} is the organization and {2} the system. For example,
            // lAcctSysId 1 and lAcctOrgId 2 give "org.FacctOrgId = 2 and org.FAcctSystemID = 1".
            return string.Format(@"FForbidstatus = 'A' and FDocumentStatus = 'C'
                                        and  exists (select 1 from {0} org where FAcctPolicyId = org.FAcctPolicyID 
                                        and org.FacctOrgId = {1} and org.FAcctSystemID = {2} )", "T_FA_ACCTPOLICYORG",
                                        lAcctOrgId, lAcctSysId);
        }

        /// <summary>
        /// 获取货主私有过滤规则
        /// </summary>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <returns></returns>
        private static string GetOwnerPrivateFilter(long acctSystemID, long acctOrgID)
        {
            StringBuilder sb = new StringBuilder();
            // Owner candidates must also be business organizations (FIsBusinessOrg = 1).
            sb.AppendLine(" fdocumentstatus = 'C' AND fforbidstatus = 'A' and FIsBusinessOrg = 1");
            sb.AppendLine("  AND EXISTS (SELECT 1 ");
            sb.AppendFormat(" \t\tfrom {0} org0", "T_ORG_ACCOUNTSYSTEM");
            sb.AppendFormat(" \t\tinner join {0} org1 on org0.FAcctSystemId=org1.FAcctSystemId", "T_ORG_ACCTSYSENTRY");
            sb.AppendFormat(" \t\tINNER JOIN {0} org2 ON org1.fentryid = org2.fentryid ", "T_ORG_ACCTSYSDETAIL");
            // The unqualified forgid is the outer owner row. It must be a sub-org under the
            // accounting org's entry in an audited, unforbidden system.
            sb.AppendLine(" \t\tWHERE org2.fsuborgid = forgid  and org0.FDOCUMENTSTATUS='C' and org0.FFORBIDSTATUS='A'");
            sb.AppendFormat(" \t\tAND org1.fmainorgid ={0} and org0.FAcctSystemId={1}) ", acctOrgID, acctSystemID);


            return sb.ToString();
        }
        /// <summary>
        /// 获取仓库私有过滤规则
        /// </summary>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <returns></returns>
        private static string GetStockPrivateFilter(long acctSystemID, long acctOrgID)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND");
            // The opening parenthesis groups the EXISTS and the OR so that the OR cannot bypass
            // the status check.
            sb.Append(" (exists (");
            sb.AppendFormat(" select 1 from {0} ORG0 ", "T_ORG_ACCOUNTSYSTEM");
            sb.AppendFormat(" inner join {0} ORG1 on ORG1.FAcctSystemId=ORG0.FAcctSystemId", "T_ORG_ACCTSYSENTRY");
            sb.AppendFormat(" inner join {0} ORG2 on ORG1.FENTRYID=ORG2.FENTRYID", "T_ORG_ACCTSYSDETAIL");
            sb.Append(" where ORG2.FSUBORGID=FUSEORGID and ORG0.FDOCUMENTSTATUS = 'C' AND ORG0.FFORBIDSTATUS = 'A' ");
            sb.AppendFormat(" and ORG1.FMAINORGID={0} and org0.FAcctSystemId={1})", acctOrgID, acctSystemID);
            // The alternative lets warehouses used by the accounting org itself match. For
            // example, org 2 also accepts rows where FUSEORGID = 2, and the final "))" closes both
            // groups.
            sb.AppendFormat(" \tor  FUSEORGID ={0} ))", acctOrgID);
            return sb.ToString();
        }

        /// <summary>
        /// 获取入库组织私有
        /// </summary>
        /// <param name="acctSystemID"></param>
        /// <param name="acctOrgID"></param>
        /// <returns></returns>
        private static string GetInStockOrgPrivateFilter(long acctSystemID, long acctOrgID)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" FDOCUMENTSTATUS = 'C' AND  FFORBIDSTATUS = 'A' ");
            sb.AppendFormat(" and exists (  ");
            // The organization must be a sub-org of the entry and its FORGFUNCTIONS text must
            // contain the stock-organization function number. This is a substring LIKE match.
            sb.AppendFormat("  SELECT 1 FROM {0} T1 INNER JOIN {1} T2 ON T2.FENTRYID=T1.FENTRYID WHERE T1.FACCTSYSTEMID={2} AND T1.FMAINORGID={3} AND T2.FSUBORGID=FOrgID AND FORGFUNCTIONS LIKE '%{4}%') ", "T_ORG_ACCTSYSENTRY", "T_ORG_ACCTSYSDETAIL", acctSystemID, acctOrgID, (int)OrgFunctionEnum.StockOrg);
            return sb.ToString();
        }
        /// <summary>
        /// 获取核算组织树型结构
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="parentNodeId"></param>
        /// <param name="nodeAcctOrg"></param>
        /// <param name="nodeAcctPol"></param>
        /// <returns></returns>
        private static List<TreeNode> GetAcctOrgTreeNodeList(Context ctx, string parentNodeId, List<TreeNode> nodeAcctOrg, List<TreeNode> nodeAcctPol)
        {
            List<TreeNode> childrenNode = new List<TreeNode>();
            QueryBuilderParemeter acctOrgQuery = new QueryBuilderParemeter()
            {
                FormId = "Org_AccountSystem",
                SelectItems = SelectorItemInfo.CreateItems("FACCTSYSTEMID,FMAINORGID as FOrgID,FMAINORGID.FNumber as FNumber,FMAINORGID.FName as FName"),
                FilterClauseWihtKey = string.Format("FACCTSYSTEMID={0}", parentNodeId),
            };
            DynamicObjectCollection acctOrgData = QueryServiceHelper.GetDynamicObjectCollection(ctx, acctOrgQuery);
            if (acctOrgData != null)
            {
                foreach (DynamicObject item in acctOrgData)
                {
                    string orgId = item["FOrgID"].ToString();
                    TreeNode nodeTmp = new TreeNode();
                    // parentid holds the raw system id, for example "5". GetAcctOrgNodeFilter uses
                    // it directly as FAcctgSystemID.
                    nodeTmp.parentid = parentNodeId;
                    // Org ids carry the system as a third segment, for example "12|AcctOrg|5", so
                    // the same org under two systems gets two distinct ids.
                    nodeTmp.id = string.Format("{0}|AcctOrg|{1}", orgId, parentNodeId);
                    nodeTmp.text = string.Format("{1}({0})", item["FNumber"], item["FName"]);
                    // Policies are loaded for this organization within this system only.
                    nodeTmp.children = GetAcctPolicyTreeNodeList(ctx, orgId, parentNodeId, nodeAcctPol);
                    nodeTmp.xtype = "AccountOrg";
                    nodeTmp.cls = "leaf";
                    childrenNode.Add(nodeTmp);
                }
            }
            // Every organization node is also added to the shared flat list that click handling
            // searches.
            nodeAcctOrg.AddRange(childrenNode);
            return childrenNode;
        }
        /// <summary>
        /// 获取会计政策树型结构
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="parentNodeId"></param>
        /// <param name="gradeParentNode"></param>
        /// <returns></returns>
        private static List<TreeNode> GetAcctPolicyTreeNodeList(Context ctx, string parentNodeId, string gradeParentNode, List<TreeNode> nodeAcctPol)
        {
            List<TreeNode> childrenNode = new List<TreeNode>();
            QueryBuilderParemeter acctPolicyQuery = new QueryBuilderParemeter()
            {
                FormId = "BD_ACCTPOLICY",
                SelectItems = SelectorItemInfo.CreateItems("FACCTPOLICYID,FNUMBER,FNAME"),
                FilterClauseWihtKey = string.Format(@" FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND EXISTS(SELECT 1 FROM
                {0} HS WHERE HS.FACCTGORGID={1} AND HS.FACCTGSYSTEMID={2} AND T0.FACCTPOLICYID=HS.FACCTPOLICYID)",
                "T_HS_ACCTGRANGE", parentNodeId, gradeParentNode),
            };
            DynamicObjectCollection acctPolData = QueryServiceHelper.GetDynamicObjectCollection(ctx, acctPolicyQuery);
            if (acctPolData != null)
            {
                foreach (DynamicObject item in acctPolData)
                {
                    string acctPolId = item["FACCTPOLICYID"].ToString();
                    TreeNode nodeTmp = new TreeNode();
                    // parentid is the raw organization id. GetAcctPolNodeFilter reads it as
                    // FAcctgOrgID.
                    nodeTmp.parentid = parentNodeId;
                    // The id has the form policy|AcctPol|org|system, for example "7|AcctPol|12|5".
                    // Segment [3] supplies the system id for the policy filter.
                    nodeTmp.id = string.Format("{0}|AcctPol|{1}|{2}", acctPolId, parentNodeId, gradeParentNode);
                    nodeTmp.text = string.Format("{1}({0})", item["FNUMBER"], item["FNAME"]);
                    nodeTmp.xtype = "AccountPol";
                    nodeTmp.cls = "leaf";
                    childrenNode.Add(nodeTmp);
                }
            }
            // Policy nodes are added to the shared flat list that GetClickNodeFilter searches.
            nodeAcctPol.AddRange(childrenNode);
            return childrenNode;
        }
        /// <summary>
        /// 根据树结构获取核算体系对应的过滤条件
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="currentNode"></param>
        /// <returns></returns>
        private static FilterParameter GetAcctSysNodeFilter(string nodeId, out TreeNode currentNode, List<TreeNode> nodeAcctSys)
        {
            currentNode = null;
            FilterParameter fp = new FilterParameter();
            // The search matches the full node id exactly. With no match, the returned parameter
            // is empty and currentNode stays null.
            foreach (TreeNode item in nodeAcctSys)
            {
                if (item.id == nodeId)
                {
                    currentNode = item;
                    // The first segment is the system id, so "5|AcctSys" becomes "5".
                    nodeId = nodeId.Split('|')[0];
                    fp.SelectedGroupIds.Add(nodeId, "FAcctgSystemID");
                    // The condition refers to alias T1, so the list query this filter is applied
                    // to must expose FAcctgSystemID under T1.
                    fp.AppendQueryFilter(string.Format("  T1.FAcctgSystemID = {0} ", nodeId));
                    break;
                }
            }
            return fp;
        }
        /// <summary>
        /// 根据树结构获取核算组织对应的过滤条件
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="currentNode"></param>
        /// <param name="nodeAcctOrg"></param>
        private static FilterParameter GetAcctOrgNodeFilter(string nodeId, out TreeNode currentNode, List<TreeNode> nodeAcctOrg)
        {
            currentNode = null;
            FilterParameter fp = new FilterParameter();
            foreach (TreeNode item in nodeAcctOrg)
            {
                if (item.id == nodeId)
                {
                    currentNode = item;
                    nodeId = nodeId.Split('|')[0];
                    fp.SelectedGroupIds.Add(nodeId, "FAcctgOrgID");
                    // For the node "12|AcctOrg|5" (parentid "5"), this gives "T1.FAcctgSystemID =5
                    // And T1.FAcctgOrgID = 12".
                    fp.AppendQueryFilter(string.Format(" T1.FAcctgSystemID ={0} And T1.FAcctgOrgID = {1} ",
                        item.parentid, nodeId));
                    break;
                }
            }
            return fp;
        }
        /// <summary>
        /// 根据树结构获取会计政策对应的过滤条件
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="currentNode"></param>
        /// <param name="nodeAcctOrg"></param>
        /// <param name="nodeAcctPol"></param>
        private static FilterParameter GetAcctPolNodeFilter(string nodeId, out TreeNode currentNode,
            List<TreeNode> nodeAcctOrg,List<TreeNode> nodeAcctPol)
        {
            currentNode = null;
            FilterParameter fp = new FilterParameter();
            foreach (TreeNode item in nodeAcctPol)
            {
                if (item.id == nodeId)
                {
                    currentNode = item;
                    nodeId = nodeId.Split('|')[0];
                    fp.SelectedGroupIds.Add(nodeId, "FACCTPOLICYID");
                    // For "7|AcctPol|12|5" with parentid "12", this gives system 5, org 12 and
                    // policy 7.
                    fp.AppendQueryFilter(string.Format(" T1.FAcctgSystemID={0} AND T1.FAcctgOrgID={1} AND T1.FACCTPOLICYID={2} ",
                         item.id.Split('|')[3], item.parentid, nodeId));
                    break;
                }
            }
            return fp;
        }


        /// <summary>
        /// 获取某个功能组织的权限Id列表
        /// </summary>
        /// <param name="view"></param>
        /// <param name="permissionItemId"></param>
        /// <returns></returns>
        public static List<long> GetPermissionOrgIdList(Context ctx, IDynamicFormView view, string permissionItemId = "6e44119a58cb4a8e86f6c385e14a17ad")
        {
            // The view supplies only its BusinessInfo. The work is done by the overload below.
            BusinessInfo info = view.BusinessInfo;
            var tList = GetPermissionOrgIdList(ctx, info, permissionItemId);

            return tList;
        }
        /// <summary>
        /// 获取某个功能组织的权限Id列表
        /// </summary>
        /// <param name="info"></param>
        /// <param name="permissionItemId"></param>
        /// <returns></returns>
        public static List<long> GetPermissionOrgIdList(Context ctx,BusinessInfo info, string permissionItemId = "6e44119a58cb4a8e86f6c385e14a17ad")
        {
            // The form id comes from the business info. Permitted organizations are resolved for
            // that form and the permission item, which defaults to the same fixed id used in
            // GetAcctOrgFilter.
            string formID = info.GetForm().Id;
            var tList= IxbeNo.FIN.ServiceHelper.CommonServiceHelper.GetPermissionOrgIdList(ctx, formID, permissionItemId);

            return tList;
        }
        #endregion
    }
}
