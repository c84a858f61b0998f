/*
 * At the end of the unaudit operation's transaction, gathers the Id of each processed agreement
 * bill and sets FROWAUDITSTATUS to 'R' on every row of T_CRM_AGREEMANAGEENTRY that belongs to
 * those bills. EndOperationTransaction builds the comma-separated id list. ChangeBillRowStatus
 * wraps one UPDATE statement in a list and runs it through DBUtils.ExecuteBatch with the
 * operation's context.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.AgreeManage
{
    /// <summary>
    /// 签单协议服务器端插件
    /// </summary>
    [Description("签单协议服务器端插件——UnAudit")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 重写OnPreparePropertys方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FEntryAuditStatus");
            e.FieldKeys.Add("FCreateOrgId");
            base.OnPreparePropertys(e);
        }

        /// <summary>
        /// 重写EndOperationTransaction方法
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            string key = string.Empty;
            // With no data entities there is nothing to update, so the method ends here.
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                StringBuilder fids = new StringBuilder();
                foreach (DynamicObject entry in e.DataEntitys)
                {
                    fids.AppendFormat("{0},", entry["Id"].ToString());
                }
                if (fids.Length > 0)
                {
                    // Cutting the final character removes the trailing comma: "3,4," becomes
                    // "3,4".
                    key = fids.ToString().Substring(0, fids.Length - 1);
                    ChangeBillRowStatus(key);
                }
            }
        }

        /// <summary>
        /// 单据行状态修改
        /// </summary>
        /// <param name="Fids"></param>
        private void ChangeBillRowStatus(string Fids)
        {
            // Empty input ends the call without a database round trip.
            if (Fids.Length <= 0)
            {
                return;
            }

            List<string> sqlList = new List<string>();
            // The ids are inserted straight into the IN list, so the string must already be
            // comma-separated numbers.
            sqlList.Add(string.Format(" UPDATE T_CRM_AGREEMANAGEENTRY AS A SET FROWAUDITSTATUS='R' WHERE FID IN({0});", Fids));
            DBUtils.ExecuteBatch(this.Context, sqlList, 3);
        }

    }
}
