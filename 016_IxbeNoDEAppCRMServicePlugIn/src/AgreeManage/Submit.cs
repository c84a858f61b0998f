/*
 * When the submit operation's transaction ends, collects the Id of each processed agreement bill
 * into a comma-separated list. It then runs a single UPDATE on T_CRM_AGREEMANAGEENTRY that sets
 * FROWAUDITSTATUS to 'I' for the entry rows of those bills. The statement has no condition on a
 * row's current status, so every row of each listed bill changes.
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
    [Description("签单协议服务器端插件——Submit")]
    public class Submit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 重写OnPreparePropertys方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Requests that the entry audit status and creating org fields be loaded on the
            // entities passed to the operation.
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
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                StringBuilder fids = new StringBuilder();
                foreach (DynamicObject entry in e.DataEntitys)
                {
                    // Each Id is followed by a comma; the comma after the last one is trimmed
                    // below.
                    fids.AppendFormat("{0},", entry["Id"].ToString());
                }
                if (fids.Length > 0)
                {
                    // For bills 7 and 9 the builder holds "7,9," and the key becomes "7,9", which
                    // fills the IN list.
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
            // An empty string ends the call before any SQL is built.
            if (Fids.Length <= 0)
            {
                return;
            }

            List<string> sqlList = new List<string>();
            sqlList.Add(string.Format(" UPDATE T_CRM_AGREEMANAGEENTRY AS A SET FROWAUDITSTATUS='I' WHERE FID IN({0});", Fids));
            DBUtils.ExecuteBatch(this.Context, sqlList, 3);
        }

    }
}
