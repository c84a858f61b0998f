/*
 * When food damage bills are pushed into material consumption bills, fills each target entry's
 * reference price and amount from on-hand inventory prices. OnInSelectedRow keeps the selection
 * SQL, and AfterConvert prices entries only if it was kept. Each target bill uses the ID of the
 * base record linked to its workshop as the stock filter, together with its stock org. Each entry
 * then reads the first FDEPrice in t_stk_inventory that matches material, org, that stock and,
 * when set, the lot.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// 食品报损单下推食品材料耗用单单据转化插件
    /// </summary>
	[Description("食品报损单下推食品材料耗用单单据转化插件")]
    public class FoodDemageBillSPMATCust : AbstractConvertPlugIn
    {
        /// <summary>
        /// Set only when the selection key is FID; the value stays on the instance between the two
        /// events.
        /// </summary>
        string whereSql = "";
        /// <summary>
        /// 设置行条件
        /// </summary>
        /// <param name="e"></param>
        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            //记录选中行条件
            if (e.PkKey == "FID")
            {
                whereSql = e.InSelectedRowsSQL;
            }
        }

        /**
      * 功能描述：根据即时库存单价填写参考单价与参考金额
      */
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);

            // An empty value means no FID-keyed selection was seen, so no entry is priced.
            if (whereSql == "")
            {
                return;
            }
            var _fBillHeadArr = e.Result.FindByEntityKey("FBillHead");

            foreach (var item in _fBillHeadArr)
            {
                DynamicObject _WorkShop = item["WorkShopId"] as DynamicObject;
                DynamicObject _WorkShopId = _WorkShop == null ? null : _WorkShop["Fbase"] as DynamicObject;
                if (_WorkShopId == null)
                {
                    // A bill without a workshop is skipped and left unpriced; later bills in the
                    // same push are still priced.
                    continue;
                }
                long _FBillCustomerId = Convert.ToInt64(_WorkShopId["Id"]);
                long _FStockOrgId = Convert.ToInt64((item["StockOrgId"] as DynamicObject)["Id"]);
                DynamicObjectCollection _entrycol = (DynamicObjectCollection)item["Entity"];
                this.InsertPriceToFEntity(_entrycol, _FBillCustomerId, _FStockOrgId);
            }

        }

        private void InsertPriceToFEntity(DynamicObjectCollection objcol, long StorageId, long StockOrgId)
        {
            foreach (DynamicObject r in objcol)
            {
                long FMaterialID = Convert.ToInt64((r["MaterialId"] as DynamicObject)["msterId"]);
                // Placeholder {1} appears twice, so the stock org must also be the inventory
                // owner.
                string condition = string.Format(" FMATERIALID={0} and FSTOCKORGID={1} and FOWNERID={1} and FSTOCKID={2} ", FMaterialID, StockOrgId, StorageId); 
                if (!ObjectUtils.IsNullOrEmpty(r["Lot_id"]))
                {
                    condition += "and FLOT=" + r["Lot_id"];
                }
                decimal _price = this.GetPrice(condition);  
                decimal _qty = Convert.ToDecimal(r["Qty"]);

                // Entries with zero quantity keep their mapped values, which also avoids dividing
                // by zero.
                if (_qty != 0)
                {
                    // The price is per base unit and is converted to the entry unit: price 5,
                    // BaseQty 20 and Qty 10 give ReferencePrice 10 and ReferenceAmount 100.
                    r["ReferencePrice"] = _price * Convert.ToDecimal(r["BaseQty"]) / _qty;
                    r["ReferenceAmount"] = _price * Convert.ToDecimal(r["BaseQty"]);
                }
                
            }
        }
        private decimal GetPrice(string condition)
        {
            string sql = string.Format(@" SELECT TOP 1 FDEPrice FROM t_stk_inventory WHERE  {0}", condition);
            // 0m is passed as the default for this scalar read.
            decimal _price = DBUtils.ExecuteScalar<decimal>(this.Context, sql.ToString(), 0m);
            return _price;
        }
    }
}
