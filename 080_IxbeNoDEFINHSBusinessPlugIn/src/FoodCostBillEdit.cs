/*
 * Bill-form plug-in for the food cost document. It takes all its behaviour from
 * AbstractCYBillPlugIn, and its PreOpenForm override only calls the base method, so any
 * form-opening logic lies in the base class.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.FIN;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.FIN.Business.PlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.FIN.HS.Business.PlugIn
{
    [Description("食品成本单表单插件")]
    public class FoodCostBillEdit : AbstractCYBillPlugIn
    {
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
        }
    }
}
