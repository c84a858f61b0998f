/*
 * Runs the default price list check from the list view before the "Effective" operation, across
 * all selected rows. Every message from every row is gathered into one dialog. If any row has a
 * conflict, the whole operation is cancelled.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("采购价目表列表插件")]
    public class DEPurchasePriceListList : DEAbstractListPlugIn
    {
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // The operation name is matched exactly and case-sensitively, unlike the bill plug-in,
            // which upper-cases it first.
            switch (e.Operation.FormOperation.Operation)
            {
                case "Effective":
                    e.Cancel = CheckDefaultPriceList();
                    break;
                default:
                    break;
            }
        }

        private bool CheckDefaultPriceList()
        {
            bool isExists = false;
            List<string> strMSGHideRow;
            OperateResultCollection validateResults = new OperateResultCollection();
            // Each selected primary key is checked separately. For example, with three rows
            // selected and one in conflict, that row's messages are shown and all three rows are
            // held back.
            foreach (string pkValue in this.ListView.SelectedRowsInfo.GetPrimaryKeyValues())
            {
                strMSGHideRow = DEPurchaseServiceHelper.IsExistDefaultPriceList(this.Context, pkValue);
                if (strMSGHideRow.Count > 0)
                {
                    for(int i = 0; i < strMSGHideRow.Count; i++)
                    {
                        OperateResult operateResult = new OperateResult();
                        operateResult.Message = strMSGHideRow[i].ToString();
                        operateResult.Name = ResManager.LoadKDString("默认供应商校验", "016061000001015", SubSystemType.BOS, new object[0]);
                        operateResult.SuccessStatus = false;
                        operateResult.PKValue = "Exists";
                        validateResults.Add(operateResult);
                    }
                    isExists = true;
                    
                }
            }
            // The dialog is shown even when the collection is empty, that is, when no row is in
            // conflict.
            this.View.ShowOperateResult(validateResults, "BOS_BatchTips");
            return isExists;
        }
    }
}
