/*
 * Bill plug-in for the POS bill type form that refuses to save any record flagged as
 * system-preset. It shows a warning naming the type's number and name and cancels the save.
 */
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.ComponentModel;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// POS账单类型编辑插件
    /// 主要功能：系统预置的POS账单类型不允许修改
    /// </summary>

    [Description("POS账单类型维护插件")]
    public class PosBillTypeEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 保存前判断是否为系统预置的POS账单类型，如果是则不允许保存
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
           
            // Convert.ToInt16 turns a null flag into 0, so records without the flag are saved
            // normally; only the value 1 blocks the save.
            if (Convert.ToInt16(this.View.Model.DataObject["FIsSysPreset"]) == 1)
            {
                var message = string.Format("POS账单类型【{0}】【{1}】是系统预置数据，不允许修改！"
                    , this.View.Model.DataObject["Number"], this.View.Model.DataObject["Name"]);
                this.View.ShowWarnningMessage(message); 
                e.Cancel = true;

            }
         }

    }
}
