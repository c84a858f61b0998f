/*
 * Marks every StoreEntry row of the audited price lists with FROWAUDITSTATUS 'A' in
 * t_PUR_PriceListStoreEntry at the end of the audit transaction. EndOperationTransaction gathers
 * the Id of each row from all bills into one comma-separated list, and ChangeBillStatus runs a
 * single UPDATE for the whole batch. Submit and UnAudit repeat this pattern with 'I' and 'R'.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.PurchasePriceList
{
    /// <summary>
    /// 采购价目表服务器端插件——审核
    /// </summary>
    [Description("采购价目表服务器端插件——审核")]
    public class Audit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 预置字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys( PreparePropertysEventArgs e )
        {
            // Field keys listed here are loaded into the bills the operation hands to this
            // plug-in.
            e.FieldKeys.Add("FRowAuditStatus");
            e.FieldKeys.Add("FCreateOrgId");
            base.OnPreparePropertys( e );
        }
        /// <summary>
        /// 事务结束后操作
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction( EndOperationTransactionArgs e )
        {
             string strEntryIds = string.Empty;          
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                StringBuilder sbEntry = new StringBuilder();
                
                foreach (var bill in e.DataEntitys)
                {
                    // Rows from all bills go into one builder, so a batch of several price lists
                    // still ends in a single statement.
                    var entryrows = (bill["StoreEntry"] as DynamicObjectCollection).Select(p => p).ToList();
                    if (!ObjectUtils.IsNullOrEmpty(entryrows) && entryrows.Count > 0)
                    {
                        foreach (var item in entryrows)
                        {
                            sbEntry.AppendFormat("{0},", item["Id"].ToString());
                        }
                    }
                }
                if (sbEntry.Length > 0)
                {
                    // Removes the trailing comma, e.g. "101,102," becomes "101,102", which is
                    // placed directly into the IN clause.
                    strEntryIds = sbEntry.ToString().Substring(0, sbEntry.Length - 1);
                    this.ChangeBillStatus(strEntryIds);
                }
            }
        }
        /// <summary>
        /// 单据状态
        /// </summary>
        /// <param name="strEntryId"></param>
        private void ChangeBillStatus(string strEntryId)
        {
            // An empty list would produce IN(), so the update is skipped.
            if (strEntryId.Length <= 0)
            {
                return;
            }
            List<string> stSqlBatch = new List<string>();
            #region 
            stSqlBatch.Add(String.Format(" UPDATE t_PUR_PriceListStoreEntry AS A SET FROWAUDITSTATUS='A' WHERE FENTRYID IN({0});", strEntryId));
            DBUtils.ExecuteBatch(this.Context, stSqlBatch, 3);
            #endregion
        }
    }
}
