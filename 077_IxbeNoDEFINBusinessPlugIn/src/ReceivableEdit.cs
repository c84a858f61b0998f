/*
 * After data binding, sets which of the customer and FRecOrgId fields is required, using the
 * FIsFromCDOutStock flag. Exactly one of the two is marked required in each case.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
namespace IxbeNo.DE.FIN.Business.PlugIn
{
    [Description("应收单单据插件")]
    public class ReceivableEdit : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //修改应收单是否选择关联出库单
            if (Model.GetValue("FIsFromCDOutStock").ToString() == "True")
            {
                // When the flag's text is "True", the customer becomes optional and the receiving
                // organisation becomes required.
                View.GetControl("FCUSTOMERID").SetCustomPropertyValue("MustInput", false);
                View.UpdateView("FCUSTOMERID");//实现动态刷新

                View.GetControl("FRecOrgId").SetCustomPropertyValue("MustInput", true);
                View.UpdateView("FRecOrgId");//实现动态刷新
            }
            else
            {
                // In every other case, including a false flag, the customer is required and
                // FRecOrgId optional.
                View.GetControl("FCUSTOMERID").SetCustomPropertyValue("MustInput", true);
                View.UpdateView("FCUSTOMERID");//实现动态刷新

                View.GetControl("FRecOrgId").SetCustomPropertyValue("MustInput", false);
                View.UpdateView("FRecOrgId");//实现动态刷新
            }

        }
    }
}
