/*
 * After this operation's transaction ends, sets FROWFORBIDSTATUS to 'B' in T_CRM_AGREEMANAGEENTRY
 * for rows of the processed agreement bills whose FROWAUDITSTATUS is 'A'. EndOperationTransaction
 * turns the bills' Ids into one comma-separated string. ChangeBillRowStatus issues a single UPDATE
 * for all of them, so rows with another audit status keep their forbid status.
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
    [Description("签单协议服务器端插件——UnEffective")]
    public class UnEffective : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 重写OnPreparePropertys方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These keys make the platform load the entry audit status, entry forbid status and
            // creating org onto the entities.
            e.FieldKeys.Add("FEntryAuditStatus");
            e.FieldKeys.Add("FEntryForbidStatus");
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
                    // Every bill adds its Id plus a comma, e.g. "12," then "12,15,".
                    fids.AppendFormat("{0},", entry["Id"].ToString());
                }
                if (fids.Length > 0)
                {
                    // Removing the last comma gives "12,15", a valid IN list.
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
            if (Fids.Length <= 0)
            {
                return;
            }

            List<string> sqlList = new List<string>();
            sqlList.Add(string.Format(" UPDATE T_CRM_AGREEMANAGEENTRY AS A SET FROWFORBIDSTATUS = 'B' WHERE FROWAUDITSTATUS='A' AND FID IN({0});", Fids));
            // ExecuteBatch receives a one-item list, so the statement runs once no matter how many
            // bills are in the id list.
            DBUtils.ExecuteBatch(this.Context, sqlList, 3);
        }

    }
}
