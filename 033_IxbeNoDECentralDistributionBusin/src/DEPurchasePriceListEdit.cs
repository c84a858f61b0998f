/*
 * Blocks saving or making effective a purchase price list marked as the default when the service
 * helper reports conflicting default price lists. Each returned message is shown as a failed
 * "default supplier check" result in a batch tips dialog. The save check is skipped while
 * isDirectSave is true, and AfterSave resets that flag to false. The effective check has no such
 * bypass.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("采购价目表单据插件")]
    public class DEPurchasePriceListEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// This flag is public so other code can set it. AfterSave puts it back to false, so it
        /// bypasses at most the save that follows.
        /// </summary>
        public bool isDirectSave = false;
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // The check runs only when the default flag reads as "TRUE" ignoring case. Non-default
            // price lists save without any lookup.
            if (this.View.Model.GetValue("FDefPriceListId").ToString().ToUpper() == "TRUE")
            {
                string strMSG = "";
                // Only the first data object in the save batch is checked, and it is passed as an
                // object rather than by key.
                List<string> strMSGHideRow = DEPurchaseServiceHelper.IsExistDefaultPriceList(this.Context, e.DynamicObjects[0]);
                OperateResultCollection validateResults = new OperateResultCollection();
                if(strMSGHideRow.Count > 0 && !isDirectSave)
                {
                    // The save is cancelled once for the whole list of messages, with one failed
                    // result per message, all tagged with the PK value "Exists".
                    e.Cancel = true;
                    for (int i = 0; i < strMSGHideRow.Count; i++)
                    {
                        OperateResult operateResult = new OperateResult();
                        operateResult.Message = strMSGHideRow[i].ToString();
                        operateResult.Name = ResManager.LoadKDString("默认供应商校验", "016061000001015", SubSystemType.BOS, new object[0]);
                        operateResult.SuccessStatus = false;
                        operateResult.PKValue = "Exists";
                        validateResults.Add(operateResult);
                        strMSG += strMSGHideRow[i].ToString() + "\r\n";
                    }

                    e.Cancel = true;
                    this.View.ShowOperateResult(validateResults, "BOS_BatchTips");
                }
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpperInvariant())
            {
                case "EFFECTIVE":
                    // Because the effective operation works on the stored bill, the check here
                    // passes the primary key instead of the in-memory data object.
                    if (this.View.Model.GetValue("FDefPriceListId").ToString().ToUpper() == "TRUE")
                    {
                        string strMSG = "";
                        List<string> strMSGHideRow = DEPurchaseServiceHelper.IsExistDefaultPriceList(this.Context, (this.View.Model.GetPKValue()).ToString());
                        OperateResultCollection validateResults = new OperateResultCollection();
                        if (strMSGHideRow.Count > 0)
                        {
                            e.Cancel = true;
                            for (int i = 0; i < strMSGHideRow.Count; i++)
                            {
                                OperateResult operateResult = new OperateResult();
                                operateResult.Message = strMSGHideRow[i].ToString();
                                operateResult.Name = ResManager.LoadKDString("默认供应商校验", "016061000001015", SubSystemType.BOS, new object[0]);
                                operateResult.SuccessStatus = false;
                                operateResult.PKValue = "Exists";
                                validateResults.Add(operateResult);
                                strMSG += strMSGHideRow[i].ToString() + "\r\n";
                            }

                            e.Cancel = true;
                            this.View.ShowOperateResult(validateResults, "BOS_BatchTips");
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);

        }

        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            isDirectSave = false;
        }
    }
}
