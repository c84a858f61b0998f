/*
 * When the withdrawer changes on the commission withdrawal form, the handler looks up that agent's
 * not-yet-withdrawn commission in T_CRM_Agent and writes it to the maximum withdrawal amount
 * field.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("佣金提现表单插件")]
    public class CRMCommissionWithdraw : AbstractBillPlugIn
    {
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FWITHDRAWMAN":
                    DynamicObject withdrawMan = this.View.Model.GetValue("FWithdrawMan") as DynamicObject;
                    // A cleared withdrawer gives id 0, and the query still runs with that id.
                    int custId = withdrawMan == null ? 0 : Convert.ToInt32(withdrawMan["Id"]);
                    string sql = string.Format(@"/*dialect*/select FCOMMISSIONNOTGET from T_CRM_Agent where FGUESTID={0}", custId);
                    // The 0 passed in is the fallback value used when the query yields nothing, so
                    // the maximum then becomes 0.
                    decimal cnotAmt = DBUtils.ExecuteScalar<decimal>(Context, sql, 0);
                    this.View.Model.SetValue("FWithdrawAmtMax", cnotAmt);
                    break;
            }
        }
    }
}
