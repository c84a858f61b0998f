/*
 * Bill plugin whose single override only passes AfterBindData through to the base class, adding no
 * behavior of its own.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.ComponentModel;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("酒席类型维护表单插件")]
    public class FeastTypeEdit : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }


    }
}
