/*
 * Bill plug-in for other outbound stock that refreshes the entry row's reference price after field
 * changes through the shared stock reference-price helper. Return bills whose row already has a
 * nonzero reference price and amount are skipped.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Log;
using IxbeNo.Core;
using IxbeNo.Core.SCM;
using IxbeNo.SCM.Business;

using IxbeNo.DE.Core;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 其他出库单
    /// </summary>
    [Description("其他出库单单据插件")]
    public class OtherOutStockEdit : AbstractBillPlugIn
    {
        #region 表单事件
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            //退料单
            if (this.View.Model.GetValue("FStockDirect").ToString() == "RETURN"
                && Convert.ToDecimal(this.View.Model.GetValue("FReferencePrice", e.Row)) != 0 
                && Convert.ToDecimal(this.View.Model.GetValue("FReferenceAmount", e.Row)) != 0)
            {
                // A return bill that already has a nonzero reference price and amount on this row
                // keeps those values and gets no recalculation.
                return;
            }

            // The comma-wrapped first list names the fields whose change triggers the price
            // lookup. The remaining arguments map the helper to this bill's organization, entity,
            // material, date, owner, stock, lot, auxiliary property, quantity, unit, tax flag and
            // tax rate fields, with FReferencePrice as the target.
            StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FMATERIALID,FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FQTY,FBASEQTY,", "FSTOCKORGID",
                  "FEntity", "Entity", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot","FAuxPropId","FBASEQTY",
                  "FQty", "FReferencePrice", "FUNITID", "FIsIncludedTax", "FEntryTaxRate", false, null);
        }
        #endregion
        
    }
}
