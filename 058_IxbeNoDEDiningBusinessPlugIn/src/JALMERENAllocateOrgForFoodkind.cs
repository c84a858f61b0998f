/*
 * Checks organization choices in an allocate-to-organizations form whose parent is a bill or list.
 * Ticking FSELECT on a row records that organization in orgIds. For a DE_TALNOVEL_PosFoodKind
 * parent, the parent's departments are then checked in each chosen organization where the control
 * policy locks the FDept field. A department that is missing in such an organization, or is there
 * with document status other than 'C' or forbid status 'B', adds a line to msg and drops that
 * organization from orgIds. Any message cancels the tick and is shown as a warning. orgIds and msg
 * are instance state kept across ticks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Web.List;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("选择分配组织插件-食品类别分配校验部门")]
    public class JALMERENAllocateOrgForFoodkind : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Runs only when the FSELECT checkbox of an organization row is ticked; unticking drops the
        /// organization. If department checks produce messages, the tick is cancelled and a warning
        /// is shown.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {

            base.BeforeUpdateValue(e);
            // Changes to any other field pass through unchecked.
            if (e.Key != "FSELECT")
                return;
            // Unticking removes the row's OrgId. Dictionary.Remove just returns false for a
            // missing key, so unticking an organization that was never recorded is harmless.
            if (!Convert.ToBoolean(e.Value))
            {
                orgIds.Remove(Convert.ToInt64(((DynamicObjectCollection)this.View.Model.DataObject["OrganizationList"])[e.Row]["OrgId"]));
                return;
            }
            // GetOrgID must run before validation, because GetAllocateOrgs builds its IN list from
            // orgIds. For example, ticking organization 100 and then 200 queries "100,200".
            GetOrgID(e.Row);
            ValidateBeforeAllocate(e.Row);
            // Cancelling keeps the box unticked. Clearing msg makes the next tick start with no
            // leftover lines.
            if (msg.Length > 0)
            {
                View.ShowWarnningMessage(msg.ToString());
                e.Cancel = true;
                msg.Clear();
            }
        }
        /// <summary>
        /// Collects one line per department problem found during a single tick.
        /// </summary>
        StringBuilder msg = new StringBuilder();
        /// <summary>
        /// 组织及组织名称
        /// </summary>
        Dictionary<long, string> orgIds = new Dictionary<long, string>();
        /// <summary>
        /// 获取用户录入的组织ID
        /// </summary>
        /// <param name="row"></param>
        private void GetOrgID(int row)
        {
            // Only entry[row] is acted on. If its OrgId is already in orgIds, the first stored
            // name is kept and no duplicate is added.
            DynamicObjectCollection entry = (DynamicObjectCollection)this.View.Model.DataObject["OrganizationList"];
            for (int i = 0; i < entry.Count; i++)
            {
                if (row == i)
                {
                    if (!orgIds.ContainsKey(Convert.ToInt64(entry[i]["OrgId"])))
                    {
                        orgIds.Add(Convert.ToInt64(entry[i]["OrgId"]), entry[i]["OrgName"].ToString());
                    }
                }
            }
        }
        /// <summary>
        /// 根据当前单据的业务逻辑判断不同单据操作
        /// </summary>
        /// <param name="row"></param>
        private void ValidateBeforeAllocate(int row)
        {
            // Only a DE_TALNOVEL_PosFoodKind parent has checks. Any other parent adds no messages,
            // so the tick goes through. A parent view is required here.
            switch (this.View.ParentFormView.BillBusinessInfo.GetForm().Id)
            {
                case "DE_TALNOVEL_PosFoodKind":
                    ValidatePosFoodKind();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取分配之后的组织ID
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private string GetAllocateOrgs(string tableName, string fieldName)
        {
            string selectOrgIDs = string.Join(",", orgIds.Select(x => x.Key));
            // Returns the target organization ids, among those in orgIds, whose control policy has
            // data type tableName and a property entry with FKEY equal to fieldName,
            // FCONTROLTYPEID 1 and FLOCKED 1.
            string sql = string.Format(
@"SELECT TOBT.FTARGETORGID--下游字段的组织分配策略
FROM   T_ORG_BDCtrlPolicy TOB
       INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
       INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                         AND FKEY = '{0}'
                                         AND FCONTROLTYPEID = 1
                                         AND FLOCKED = 1
WHERE  FBASEDATATYPEID = '{1}'
AND TOBT.FTARGETORGID IN ({2})", fieldName, tableName, selectOrgIDs);
            var recordSet = DBUtils.ExecuteEnumerable(Context, sql);
            // Joins the first column with commas, for example "100,200". No matching row gives an
            // empty string, which makes the caller skip validation.
            return string.Join(",", recordSet.Select(x => x.GetInt32(0)));
        }


        /// <summary>
        /// 校验旧有逻辑-食品类别分配到部门
        /// </summary>
        private void ValidatePosFoodKind()
        {
            Dictionary<string, string> deptIds = new Dictionary<string, string>();//存储当前已选的食品类别部门
            // The parent counts as a list when its UserParameterKey contains "list". Departments
            // then come from every selected row, skipping FDept_Id "0" and duplicates.
            if (View.ParentFormView.UserParameterKey.IndexOf("list") > -1)
            {
                var listView = (ListView)View.ParentFormView;
                var selectedRows = listView.SelectedRowsInfo;
                foreach (var selRow in selectedRows)
                {
                    string deptId = selRow.DataRow["FDept_Id"].ToString();
                    if (deptId != "0" && !deptIds.Keys.Contains(deptId))
                        deptIds.Add(deptId, ((DynamicObject)selRow.DataRow["FDept_Ref"])["Name"].ToString());
                }
            }
            else
            {
                // For a bill parent, the single department is read from DeptID. A null reference
                // leaves deptIds empty.
                DynamicObject deptInfo = View.ParentFormView.Model.DataObject["DeptID"] as DynamicObject;
                if (deptInfo != null)
                    deptIds.Add(deptInfo["Id"].ToString(), deptInfo["Name"].ToString());
            }
            // With no department there is nothing to check.
            if (deptIds.Count <= 0)
                return;
            string sql;
            DynamicObjectCollection selectedRecord;
            string allocateOrgIDs = GetAllocateOrgs("DE_TALNOVEL_PosFoodKind", "FDept");
            // If no chosen organization locks FDept, the department checks are skipped.
            if (string.IsNullOrEmpty(allocateOrgIDs))
                return;
            foreach (string deptId in deptIds.Keys)
            {
                //获取选择的食品类别所在的主控组织
                 sql = string.Format(
@"SELECT ORG.FORGID, ORGL.FNAME ORGNAME,
ISNULL((SELECT CASE WHEN D.FDOCUMENTSTATUS <> 'C' OR D.FFORBIDSTATUS = 'B' THEN 0 ELSE 1 END FROM T_BD_DEPARTMENT D WHERE D.FUSEORGID = ORG.FORGID AND D.FMASTERID = @masterId), -1) RESULT
FROM T_ORG_ORGANIZATIONS ORG 
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = {0}
WHERE ORG.FORGID IN ({1})", Context.UserLocale.LCID, allocateOrgIDs);
                // The department id is bound as the @masterId parameter and compared with
                // FMASTERID.
                selectedRecord = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@masterId", KDDbType.String, deptId));
                foreach (DynamicObject rec in selectedRecord)
                {
                    long currentOrgId = Convert.ToInt64(rec["FORGID"]);
                    OperateResult opResult = new OperateResult() { PKValue = currentOrgId.ToString(), SuccessStatus = false };
                    // -1 produces a "not allocated to use organization" line naming the department
                    // and the organization.
                    if (rec["RESULT"].ToString() == "-1")
                    {
                        opResult.Name = "部门分配异常";
                        opResult.Message = string.Format("部门【{0}】未分配至使用组织【{1}】！", deptIds[deptId], rec["ORGNAME"]);
                        msg.AppendLine(opResult.Message);
                    }
                    else if (rec["RESULT"].ToString() == "0")
                    {
                        opResult.Name = "部门数据状态异常";
                        opResult.Message = string.Format("部门【{0}】在使用组织【{1}】中未审核或被禁用！", deptIds[deptId], rec["ORGNAME"]);
                        msg.AppendLine(opResult.Message);
                    }
                    else
                        continue;
                    // The failing organization leaves orgIds. For example, ticked organization 200
                    // with RESULT 0 gets a message and is removed, and the tick is cancelled.
                    orgIds.Remove(currentOrgId);
                }
            }
        }
    }
}
