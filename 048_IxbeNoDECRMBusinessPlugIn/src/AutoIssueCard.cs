/*
 * After an operation's transaction ends, this issues the processed records to the target
 * organizations configured for the organization that created them. OnPreparePropertys asks for
 * FCreateOrgId so that each data entity carries CreateOrgId_Id. EndOperationTransaction groups the
 * entities by that value. For each group it reads the comma-separated target ids from
 * T_CRM_GUESTCARD_DISP, builds one issue parameter per audited, enabled record, and passes each
 * parameter to the platform issue service. Groups without targets are skipped.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("会员卡自动分发插件")]
    public class AutoIssueCard : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Adding the field key makes the platform load the creating organization into the data
            // entities, where it is read as CreateOrgId_Id when the entities are grouped.
            e.FieldKeys.Add("FCreateOrgId");
            base.OnPreparePropertys(e);
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            List<IssueParameter> issueParameters = null;
            #region 会员卡自动分发
            // Entities are grouped by creating organization, so each entity is issued to its own
            // organization's targets.
            foreach (var orgGroup in e.DataEntitys.GroupBy(d => Convert.ToInt32(d["CreateOrgId_Id"])))
            {
                var CreateOrgId = orgGroup.Key;
                // The log entry joins the record's creating organization and the session's current
                // organization, so creating org 100 in session org 1 logs "100+1".
                Logger.Info("CY_IssueCurrentOrgId", $"{CreateOrgId}+{this.Context.CurrentOrganizationInfo.ID}");

                // A creating organization id of zero or less returns an empty list without
                // querying, so records with no creating organization are never issued.
                var dispatchedOrgIds = GetDispatchedOrgIds(Context, CreateOrgId);

                // Both a missing row and an empty FDispatchOrgId give a count of zero, and the
                // group is then skipped.
                if (dispatchedOrgIds.Count > 0)
                {
                    issueParameters = CreateIssueParameters(orgGroup.ToArray(), dispatchedOrgIds);
                    ExecuteIssue(issueParameters);
                }
            }
            #endregion
        }

        /// <summary>
        /// 获取所有组织
        /// </summary>
        /// <returns></returns>
        protected virtual List<string> GetAllOrgs()
        {
            #region 查询创建人组织信息
            // The organization query keeps only rows with document status C and forbid status A.
            QueryBuilderParemeter queryBuilderParemeter = new QueryBuilderParemeter()
            {
                FormId = "ORG_Organizations",
                SelectItems = Kingdee.BOS.Core.Metadata.SelectorItemInfo.CreateItems("FOrgId"),
                FilterClauseWihtKey = "FDocumentStatus = 'C' AND FForbidStatus = 'A'"//审核已启用
            };
            List<string> orgs = QueryServiceHelper.GetDynamicObjectCollection(this.Context, queryBuilderParemeter)
                .Select(id => id["FOrgId"].ToString()).ToList();
            return orgs;
            #endregion
        }

        /// <summary>
        /// 创建分发参数
        /// </summary>
        /// <param name="dataEntities"></param>
        /// <param name="dispatchedOrgs"></param>
        /// <returns></returns>
        protected virtual List<IssueParameter> CreateIssueParameters(DynamicObject[] dataEntities, List<int> dispatchedOrgs)
        {
            List<IssueParameter> issueParameters = new List<IssueParameter>();
            List<string> tmpIds = new List<string>();
            foreach (var dataEntity in dataEntities)
            {
                // Records that are not both audited ('C') and enabled ('A') are left out quietly,
                // and no parameter is built for them.
                if (dataEntity["DocumentStatus"].ToString() == "C" && dataEntity["ForbidStatus"].ToString() == "A")
                {
                    IssueParameter param = new IssueParameter(this.BusinessInfo);
                    // Each parameter holds exactly one record id, so every record is issued by its
                    // own service call.
                    param.PkIds.Add(dataEntity["id"].ToString());
                    // Every target organization of the group is added to every record's parameter.
                    // Targets 101 and 102 give each record DestOrgIds "101" and "102".
                    dispatchedOrgs.ForEach(r => param.DestOrgIds.Add(r.ToString()));
                    issueParameters.Add(param);
                    tmpIds.Add(dataEntity["id"].ToString());
                }
            }
            // The log lists only the ids that passed the status check, joined by commas.
            Logger.Info("CY_Issue",String.Join(",",tmpIds));

            return issueParameters;
        }
        /// <summary>
        /// 执行分发操作
        /// </summary>
        /// <param name="parameters"></param>
        protected virtual void ExecuteIssue(List<IssueParameter> parameters)
        {
            parameters.ForEach(p =>
            {
                // Each parameter is serialized to JSON and issued in list order.
                BusinessDataServiceHelper.Issue(Context, p.ToJSON());
            });
        }

        protected bool GetAutoIssueSet(int createid)
        {
            bool rslt = false;
            string filterStr = string.Format("/*dialect*/ SELECT COUNT(FID) FROM T_BAS_USERPARAMETER WHERE FPARAMETEROBJID='CRM_GuestCard' AND FKEY ='UserParameter' AND FUSERID={0}" +
               " AND FPARAMETERS.exist('//FAuditAndIssue')=1 ", createid);
            var lists = DBUtils.ExecuteDynamicObject(Context, filterStr);;
            if (lists.Count > 0)
            {
                int isHave = Convert.ToInt32(lists[0][0]);
                // The method returns true only when at least one such row exists.
                if (isHave > 0)
                {
                    rslt= true;
                }
            }
            return rslt;
        }

        /// <summary>
        /// 获取已分发的组织id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="creatorOrgId"></param>
        /// <returns></returns>
        private static List<int> GetDispatchedOrgIds(Context ctx, int creatorOrgId)
        {
            // The result holds the target organization ids for the creating organization, in the
            // order they are stored.
            List<int> tmp = new List<int>();
            if (creatorOrgId <= 0)
            {
                return tmp;
            }
            string s = string.Format("/*dialect*/ select FDispatchOrgId from T_CRM_GUESTCARD_DISP where FCreatorOrgId={0} ",creatorOrgId);
            ;
            var lists = DBUtils.ExecuteDynamicObject(ctx, s);;
            if (lists.Count > 0)
            {
                // Only the first returned row is read, and its FDispatchOrgId is a comma-separated
                // id list.
                string orgIds = lists[0]["FDispatchOrgId"].ToString();
                if (String.IsNullOrEmpty(orgIds))
                {
                    return tmp;
                }

                // A value without a comma is a single id, so "101" gives [101].
                if (orgIds.IndexOf(",") < 0)
                {
                    tmp.Add(int.Parse(orgIds));
                }
                else
                {
                    // "101,102" splits into [101, 102]. Any piece that is not an integer,
                    // including an empty piece, makes int.Parse throw FormatException.
                    var orgIdTexts = orgIds.Split(',').ToList();
                    foreach (var orgIdText in orgIdTexts)
                    {
                        tmp.Add(int.Parse(orgIdText));
                    }
                }
            }
            return tmp;
        }
    }
}
