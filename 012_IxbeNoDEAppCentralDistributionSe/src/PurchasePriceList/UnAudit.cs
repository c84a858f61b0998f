/*
 * Marks every StoreEntry row of the unaudited price lists with FROWAUDITSTATUS 'R' in
 * t_PUR_PriceListStoreEntry at the end of the unaudit transaction. Row Ids from all bills are
 * collected into one comma list, which ChangeBillStatus sends as a single UPDATE. The pattern
 * matches Submit ('I') and Audit ('A').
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
    /// 采购价目表服务器端插件——UnAudit
    /// </summary>
    [Description("采购价目表服务器端插件——UnAudit")]
    public class UnAudit:AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys( PreparePropertysEventArgs e )
        {
            // These fields are loaded with the bills given to the plug-in.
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
                    // Rows from every bill in the batch go into the same builder.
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
                    // Strips the trailing comma, e.g. "5,6," becomes "5,6", before it goes into
                    // the IN clause.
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
            // Skips the update when the id list is empty, because IN() would be invalid.
            if (strEntryId.Length <= 0)
            {
                return;
            }
            List<string> stSqlBatch = new List<string>();
            #region 
            stSqlBatch.Add(String.Format(" UPDATE t_PUR_PriceListStoreEntry SET FROWAUDITSTATUS='R' WHERE FENTRYID IN({0});", strEntryId));          
            DBUtils.ExecuteBatch(this.Context, stSqlBatch, 3);
            #endregion
        }
    }
}
