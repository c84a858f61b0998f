/*
 * UnAudit-operation plugin that sets the entry audit status to 'R' in both exchange entry tables
 * for every bill that was unaudited. Fields are declared in OnPreparePropertys, bill ids are
 * gathered in EndOperationTransaction after the operation's transaction work, and
 * ChangeBillRowStatus writes both tables in one batch. Because Effective and UnEffective only
 * touch entries at 'A', entries at 'R' are excluded from them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.SetConvertIntegral
{
    /// <summary>
    /// 更改业务过程状态
    /// </summary>
    [Description("积分兑换设置服务器端插件——UnAudit")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 准备字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Loads the entry audit status and creator organization for the bills being unaudited.
            e.FieldKeys.Add("FEntryAuditStatus");//状态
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
                // Joins the numeric ids, e.g. 3 and 4 become "3,4," and then "3,4".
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
        private void ChangeBillRowStatus(string Fids)
        {
            // No ids means no statements are run.
            if (Fids.Length <= 0)
            {
                return;
            }

            // Every entry of each bill becomes 'R' regardless of its prior status or forbid state;
            // cash entries use FENTRYCASHAUDITSTATUS.
            List<string> _listSql = new List<string>();

            //分录状态改成R
            _listSql.Add(string.Format(" UPDATE T_CRM_SetConvertIntegralEntry AS A SET FENTRYAUDITSTATUS='R' WHERE FID IN({0});",
                 Fids));
            _listSql.Add(string.Format(" UPDATE T_CRM_SetConvertCashEntry AS A SET FENTRYCASHAUDITSTATUS='R' WHERE FID IN({0});",
                 Fids));
            //执行Sql
            DBUtils.ExecuteBatch(Context, _listSql, 3);
        }
    }
}
