/*
 * After an audit, marks every entry row of the audited agreement bills with row audit status 'A'
 * in one SQL statement. OnPreparePropertys asks for four extra fields to be loaded.
 * EndOperationTransaction joins the Id of each audited entity into a comma list, and
 * ChangeBillRowStatus places that list in the IN clause of the update.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
namespace IxbeNo.DE.App.CRM.ServicePlugIn.AgreeManage
{
    /// <summary>
    /// 签单协议服务器端插件——审核
    /// </summary>
    [Description("签单协议服务器端插件——审核")]
    public class Audit : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FRowAuditStatus");
            e.FieldKeys.Add("FCreateOrgId");
            e.FieldKeys.Add("FApproverId");
            e.FieldKeys.Add("FApproveDate");
            base.OnPreparePropertys(e);
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            string FBILLNOs = string.Empty;
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                StringBuilder Fids = new StringBuilder();
                foreach (DynamicObject dataEntity in e.DataEntitys)
                {
                    Fids.AppendFormat("{0},", dataEntity["Id"].ToString());
                }
                if (Fids.Length > 0)
                {
                    // Drops the trailing comma the loop leaves: Ids 101 and 102 build "101,102,"
                    // and become "101,102".
                    FBILLNOs = Fids.ToString().Substring(0, Fids.Length - 1);
                    ChangeBillRowStatus(FBILLNOs);
                }
            }

        }

        /// <summary>
        /// 更改明细行状态
        /// </summary>
        private void ChangeBillRowStatus(string Fids)
        {
            // An empty list would give an invalid IN () clause, so nothing runs.
            if (Fids.Length <= 0)
            {
                return;
            }
            List<string> update = new List<string>();

            update.Add(string.Format(" UPDATE T_CRM_AGREEMANAGEENTRY AS A SET FROWAUDITSTATUS='A' WHERE FID IN({0});", Fids));
            DBUtils.ExecuteBatch(Context, update, 3);
        }
    }
}
