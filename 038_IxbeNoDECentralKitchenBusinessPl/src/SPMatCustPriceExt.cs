/*
 * Bill plug-in with two hooks. After data binding it hides the entry grid's split-new button for
 * any bill not opened through CreateFrom.Default. On every data change it hands the event to
 * StockRefPriceExt.SetCurrentInStockPrice, together with a trigger key list and the keys of the
 * header and entry fields it works with.
 */
using System;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;
using System.ComponentModel;
using Kingdee.BOS.Core.CommonFilter;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Core.Args;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CentralKitchen.Common;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("食品材料耗用单取价插件")]
    public class SPMatCustPriceExt : AbstractBillPlugIn
    {
        
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Any CreateFrom value other than Default hides tbSplitNew on the FEntity toolbar.
            if (this.View.OpenParameter.CreateFrom != Kingdee.BOS.Core.Metadata.CreateFrom.Default)
            {
                this.View.GetBarItem("FEntity", "tbSplitNew").Visible = false;
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Keys that the price helper is told to react to, written with a comma before and
            // after every key, the first and last included.
            string fieldKeys = ",FMATERIALID,FUNITID,FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEQTY,";
            string amountField = "FBASEQTY";
            string qtyField = "FQTY";
            // Arguments by position: stock org, entry key, entity name, material, an empty slot,
            // date, owner, stock, lot, auxiliary property, FBASEQTY, FQTY, FReferencePrice, unit,
            // tax-included flag and entry tax rate.
            StockRefPriceExt.SetCurrentInStockPrice(this, e, fieldKeys, "FSTOCKORGID", "FEntity", "Entity",
                              "FMATERIALID",
                              "", "FDATE", "FOWNERID",
                              "FSTOCKID", "FLot", "FAuxPropId", amountField, qtyField, "FReferencePrice", "FUNITID", 
                              "FIsIncludedTax", "FEntryTaxRate");
        }

      
    }
}
