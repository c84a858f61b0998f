/*
 * Hooks the audit operation of a list view. Before the audit runs, it is cancelled with a message
 * unless exactly one row is selected. After a successful audit, the selected record is reloaded
 * from CRM_SquareUpPinCard by its FID, its CardStatus is set to "E" and its DocumentStatus to "C",
 * and it is saved. The after-step reads only the first selected row, so it relies on the
 * single-row check made beforehand.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;


namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("清帐销卡列表插件")]
    public class CRMSquareUpPinCardList : AbstractListPlugIn
    {
        /// <summary>
        /// Adds nothing beyond the base behaviour.
        /// </summary>
        public override void AfterBindData(System.EventArgs e)
        {
            base.AfterBindData(e);
        }

        /// <summary>
        /// 操作执行前，可以取消操作，并提示错误消息
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            // Upper-casing makes the match case-insensitive, so "audit" and "Audit" both reach the
            // AUDIT branch.
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "AUDIT":
                    {
                        // A selection of zero rows is cancelled too, not only one of several rows.
                        if (this.ListView.SelectedRowsInfo.Count() != 1)
                        {
                            e.Cancel = true;
                            this.ListView.ShowMessage(ResManager.LoadKDString("不可以同时对多张卡做销卡操作，请逐条执行！", "016028000000591", SubSystemType.CRM));
                        }
                        break;
                    }
                default:
                    break;
            }
            base.BeforeDoOperation(e);
        }

        /// <summary>
        /// 审核成功后，才把单据记为已销卡
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // A failed audit leaves the record untouched.
            if (e.ExecuteResult && e.Operation.Operation.ToUpper() == "AUDIT")
            {
                OQLFilter filter = new OQLFilter();
                // The primary key is formatted straight into the filter text, so a key of 1001
                // gives " FID=1001 ".
                filter.Add(new OQLFilterHeadEntityItem
                {
                    EntityKey = "FBillHead",
                    FilterString = string.Format("  FID={0} ",
                                            this.ListView.SelectedRowsInfo[0].PrimaryKeyValue)
                });
                DynamicObject[] dynObject = BusinessDataServiceHelper.Load(this.Context, "CRM_SquareUpPinCard", null, filter);
                // Both fields are changed in memory and written back by the single Save call.
                dynObject[0]["CardStatus"] = "E";
                dynObject[0]["DocumentStatus"] = "C";
                BusinessDataServiceHelper.Save(this.Context, dynObject);
            }
        }
    }
}
