/*
 * After the operation's transaction ends, marks entry rows of the processed agreement bills in
 * T_CRM_AGREEMANAGEENTRY. EndOperationTransaction joins the Id of every bill into a
 * comma-separated string. ChangeBillRowStatus then runs one UPDATE that sets FROWFORBIDSTATUS to
 * 'A' on the rows of those bills whose FROWAUDITSTATUS is already 'A'. Rows with any other audit
 * status are left as they are.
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
    [Description("签单协议服务器端插件——Effective")]
    public class Effective : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 重写OnPreparePropertys方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Listing these keys asks the platform to load these fields into the entities the
            // operation receives.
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
            // A null or empty entity array skips the update.
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                StringBuilder fids = new StringBuilder();
                foreach (DynamicObject entry in e.DataEntitys)
                {
                    fids.AppendFormat("{0},", entry["Id"].ToString());
                }
                if (fids.Length > 0)
                {
                    // Drops the trailing comma the loop leaves: bills 101 and 102 build "101,102,"
                    // and pass "101,102".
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
            // Returns without touching the database when given an empty id list.
            if (Fids.Length <= 0)
            {
                return;
            }

            List<string> sqlList = new List<string>();
            sqlList.Add(string.Format(" UPDATE T_CRM_AGREEMANAGEENTRY AS A SET FROWFORBIDSTATUS = 'A' WHERE FROWAUDITSTATUS='A' AND FID IN({0});", Fids));
            DBUtils.ExecuteBatch(this.Context, sqlList, 3);
        }

    }
}
