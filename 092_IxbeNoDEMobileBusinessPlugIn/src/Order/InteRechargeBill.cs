/*
 * Stops a points recharge bill from being saved while any FEntity row has points that are not
 * greater than zero. BeforeSave calls Validate, which writes one message per bad row with a
 * 1-based row number. The messages are shown together and the save is cancelled.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [Description("积分充值单表单插件")]
    public class InteRechargeBill : AbstractBillPlugIn
    {
        #region 各种事件处理


        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            Validate(e);
        }
        #endregion

        #region 业务处理

        /// <summary>
        /// 保存前数据检查
        /// </summary>
        /// <param name="e"></param>
        public void Validate(BeforeSaveEventArgs e)
        {
            StringBuilder sbError = new StringBuilder();
            //获取单据体的实体对象（类似单据体模型）
            Kingdee.BOS.Core.Metadata.EntityElement.EntryEntity child = this.Model.BillBusinessInfo.GetEntryEntity("FEntity");
            // If the bill has no such entry entity, the save goes ahead unchecked.
            if (child == null)
                return;
            //获取单据体数据包
            DynamicObjectCollection lstEntity = this.View.Model.GetEntityDataObject(child);
            // Counter for the 1-based row number shown in each message.
            int row = 0;
            foreach (DynamicObject doItem in lstEntity)
            {
                // Zero and negative points values are rejected, as the
                // message asks for more than zero.
                int FIntegral = Convert.ToInt32(doItem["FIntegral"]);
                // A null value converts to 0, so an empty field is caught by the same check.
                if (FIntegral <= 0)
                    sbError.AppendLine($"明细第 {row + 1} 行，[积分]不能为空，且必须大于零，请重新输入。");
                row++;
            }
            // The save is cancelled only when at least one row failed.
            if (sbError.Length > 0)
            {
                this.View.ShowErrMessage(sbError.ToString());
                e.Cancel = true;
            }
        }

        #endregion
    }
}
