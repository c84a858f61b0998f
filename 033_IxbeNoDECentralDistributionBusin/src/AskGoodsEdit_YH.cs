/*
 * Before a store requisition bill is saved, deletes every entry row whose requested quantity
 * converts to zero.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 门店要货申请单
    /// </summary>
    public class AskGoodsEdit_YH: AbstractBillPlugIn
    {
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            var entitys1 = this.View.Model.DataObject["FEntity"] as DynamicObjectCollection;
            // Walks the rows from last to first, so deleting row i does not shift the indexes of
            // rows that are still to be checked.
            for (int i = entitys1.Count - 1; i >= 0; i--)
            {
                if(System.Convert.ToDecimal(this.View.Model.GetValue("FReqQty",i)) == 0m)
                {
                    this.View.Model.DeleteEntryRow("FEntity", i);
                }
            }
        }
    }
}
