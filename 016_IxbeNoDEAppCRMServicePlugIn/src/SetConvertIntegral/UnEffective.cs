/*
 * UnEffective-operation plugin that sets forbid status back to 'A' for entries of the processed
 * bills whose audit status is 'A'. It asks for the audit status, forbid status and creator
 * organization fields, collects bill ids after the operation's transaction work, and runs one
 * UPDATE per entry table in a single batch, mirroring Effective.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.SetConvertIntegral
{
    /// <summary>
    /// 更改业务过程状态
    /// </summary>
    [Description("积分兑换设置服务器端插件——UnEffective")]
    public class UnEffective : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 准备字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Both status fields are loaded, since the audit status filters rows and the forbid
            // status is written.
            e.FieldKeys.Add("FEntryAuditStatus");//分录审核状态
            e.FieldKeys.Add("FEntryForbidStatus");//分录禁用状态
            e.FieldKeys.Add("FCreateOrgId");//创建组织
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
                // Numeric comma list for the IN clause, e.g. 5 and 6 give "5,6," and then "5,6".
                StringBuilder fids = new StringBuilder();
                //遍历实体集合
                foreach (Kingdee.BOS.Orm.DataEntity.DynamicObject item in e.DataEntitys)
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
        /// <remarks>只针对分录已经审核的状态修改</remarks>
        private void ChangeBillRowStatus(string Fids)
        {
            // Empty list returns before touching the database.
            if (Fids.Length <= 0)
            {
                return;
            }

            // Entries whose audit status is not 'A' keep their forbid value, e.g. an entry at 'R'
            // after UnAudit stays as it is.
            List<string> _listSql = new List<string>();
            //积分兑换分录状态改成A
            _listSql.Add(string.Format(" UPDATE T_CRM_SetConvertIntegralEntry AS A SET FENTRYFORBIDSTATUS = 'A' WHERE FENTRYAUDITSTATUS='A' AND FID IN({0});",
                Fids));
            //现金兑换分录状态改成A
            _listSql.Add(string.Format(" UPDATE T_CRM_SetConvertCashEntry AS A SET FENTRYCASHFORBIDSTATUS = 'A' WHERE FENTRYCASHAUDITSTATUS='A' AND FID IN({0});",
                Fids));
            //执行Sql
            DBUtils.ExecuteBatch(Context, _listSql, 3);
        }

    }
}
