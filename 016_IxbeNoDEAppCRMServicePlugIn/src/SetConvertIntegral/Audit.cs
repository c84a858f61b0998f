/*
 * Audit-operation plugin that sets the entry audit status to 'A' in both the integral and cash
 * exchange entry tables for the audited bills. OnPreparePropertys has the platform load the
 * status, creator organization, approver and approval date fields. EndOperationTransaction then
 * joins the bill ids into a comma list, and ChangeBillRowStatus runs two UPDATE statements over
 * that list as one batch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Report.PlugIn.Args;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.SetConvertIntegral
{
    /// <summary>
    /// 更改业务过程状态
    /// </summary>
    [Description("积分兑换设置服务器端插件——审核")]
    public class Audit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 准备字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Keys added here are loaded into the data entities handed to later events; the base
            // call keeps the platform's own field list.
            e.FieldKeys.Add("FEntryAuditStatus");//状态
            e.FieldKeys.Add("FCreateOrgId");//创建组织
            e.FieldKeys.Add("FApproverId");//审核人
            e.FieldKeys.Add("FApproveDate");//审核日期
            base.OnPreparePropertys(e);
        }

        /// <summary>
        /// 插件额外DB更新
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            string strFids = string.Empty;//Fid集合
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                // Ids are written as Int64 numbers and separated by commas, e.g. bills 101 and 102
                // give "101,102," which the trim below turns into "101,102".
                StringBuilder fids = new StringBuilder();
                //遍历实体集合
                foreach (DynamicObject item in e.DataEntitys)
                {
                    //拼接Fid to SQL in(...)
                    fids.AppendFormat("{0},", Convert.ToInt64(item["Id"]));
                }

                //Length>0
                if (fids.Length > 0)
                {
                    //最后一个","截取掉
                    strFids = fids.ToString().Substring(0, fids.Length - 1);

                    //更新分录状态
                    ChangeBillRowStatus(strFids);
                }
            }
        }

        /// <summary>
        /// 变更单据分录状态
        /// </summary>
        /// <param name="Fids">UUID集合</param>
        private void ChangeBillRowStatus(string Fids)
        {
            // Guards against an empty id list, which would leave an empty IN () clause.
            if (Fids.Length <= 0)
            {
                return;
            }

            // One statement per entry table, both filtered only by bill id, so every entry of each
            // bill becomes 'A' whatever its current status.
            List<string> _listSql = new List<string>();

            //分录状态改成A
            _listSql.Add(string.Format(" UPDATE T_CRM_SetConvertIntegralEntry AS A SET FENTRYAUDITSTATUS='A' WHERE FID IN({0});",
                 Fids));
            // Cash entries keep the same status in their own column, FENTRYCASHAUDITSTATUS.
            _listSql.Add(string.Format(" UPDATE T_CRM_SetConvertCashEntry AS A SET FENTRYCASHAUDITSTATUS='A' WHERE FID IN({0});",
                 Fids));
            //执行Sql
            DBUtils.ExecuteBatch(Context, _listSql, 3);
        }
    }
}
