/*
 * On un-audit, this collects the Id of every row in each bill's Entity collection. It then sets
 * FROWAUDITSTATUS to 'R' for those entry ids in T_DESCM_MATERIALSUPPLIERENTRY.
 * EndOperationTransaction builds the comma list, and ChangeBillStatus runs the UPDATE through
 * DBUtils.ExecuteBatch. Apart from the status letter and the missing table alias, it matches Audit
 * and Submit.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
 

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.MaterialSupplier
{
    /// <summary>
    /// 物料供应商对照表服务器端插件——UnAudit
    /// </summary>
    [Description("物料供应商对照表服务器端插件——UnAudit")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 服务端准备字段属性附加字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The row status and create-org fields are requested so they are loaded for this
            // operation.
            e.FieldKeys.Add("FRowAuditStatus");
            e.FieldKeys.Add("FCreateOrgId");
            base.OnPreparePropertys(e);
        }
        /// <summary>
        /// 操作完成事务提交的插件调用
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            string strReultIDs = string.Empty;
            // The update is skipped when the operation carries no data entities.
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                StringBuilder strBill = new StringBuilder();
                foreach (DynamicObject dyn in e.DataEntitys)
                {
                    List<DynamicObject> result = (dyn["Entity"] as DynamicObjectCollection).Select(p => p).ToList();
                    if (!ObjectUtils.IsNullOrEmpty(result) && result.Count > 0)
                    {
                        foreach (DynamicObject single in result)
                        {
                            // Ids are appended with a trailing comma; for example, rows 30 and 31
                            // give "30,31,".
                            strBill.AppendFormat("{0},", single["Id"].ToString());
                        }
                    }
                }
                // Bills with no entry rows add nothing, and an empty builder means no UPDATE.
                if (strBill.Length > 0)
                {
                    // Dropping the last character turns "30,31," into "30,31".
                    strReultIDs = strBill.ToString().Substring(0, strBill.Length - 1);
                    this.ChangeBillStatus(strReultIDs);
                }
            }
        }

        /// <summary>
        /// 改变单据审核状态
        /// </summary>
        /// <param name="strEntryId">物料供应商对照表行ID集合</param>
        private void ChangeBillStatus(string strEntryId)
        {
            // An empty id list returns before any SQL is built.
            if (strEntryId.Length <= 0)
            {
                return;
            }
            List<string> strSqlList = new List<string>();
            strSqlList.Add(string.Format(" UPDATE T_DESCM_MATERIALSUPPLIERENTRY SET FROWAUDITSTATUS='R' WHERE FENTRYID IN({0});",
                strEntryId));
            // The one-statement list goes to ExecuteBatch with 3 as its last argument.
            DBUtils.ExecuteBatch(this.Context, strSqlList, 3);
        }
    }
}
