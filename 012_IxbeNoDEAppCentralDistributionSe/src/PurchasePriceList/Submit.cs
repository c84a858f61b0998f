/*
 * Marks every StoreEntry row of the submitted price lists with FROWAUDITSTATUS 'I' in
 * t_PUR_PriceListStoreEntry at the end of the submit transaction. The Id of every row from every
 * bill is joined into one comma list, and ChangeBillStatus issues a single UPDATE for the batch.
 * Audit sets 'A' and UnAudit sets 'R' the same way.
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
    /// 采购价目表服务器端插件——Submit
    /// </summary>
    [Description("采购价目表服务器端插件——Submit")]
    public class Submit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 预置字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys( PreparePropertysEventArgs e )
        {
            // These fields are loaded along with the bills passed to the plug-in.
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
                    // Entry rows of all submitted bills go into one builder, so one statement
                    // covers the whole batch.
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
                    // Cuts the trailing comma, e.g. "7,8,9," becomes "7,8,9", ready for the IN
                    // clause.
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
            // An empty id list would produce an invalid IN(), so nothing runs.
            if (strEntryId.Length <= 0)
            {
                return;
            }
            List<string> stSqlBatch = new List<string>();
            #region 
            stSqlBatch.Add(String.Format(" UPDATE t_PUR_PriceListStoreEntry AS A SET FROWAUDITSTATUS='I' WHERE FENTRYID IN({0});", strEntryId));

            DBUtils.ExecuteBatch(this.Context, stSqlBatch, 3);
            #endregion
        }
    }
}
