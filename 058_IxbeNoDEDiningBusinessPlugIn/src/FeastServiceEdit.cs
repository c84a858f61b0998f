/*
 * When a bill's supplier field changes, looks up that supplier's default contact and copies its
 * mobile number into FSupplierTel, clearing the phone when no such contact exists.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Linq;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("酒席相关服务维护表单插件")]
    public class FeastServiceEdit : AbstractBillPlugIn
    {
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased, so only the FSUPPLIER field triggers the phone lookup.
            string key = e.Field.Key.ToUpper();
            switch (key)
            {
                case "FSUPPLIER":
                    var newValue = Convert.ToString(e.NewValue);
                    this.setTel(newValue);
                    break;
                default:
                    break;
            }


        }
        private void setTel(string supplierId)
        {
            long supplierPk;
            // A value that does not parse leaves 0, which selects no supplier, so the phone is
            // cleared.
            long.TryParse(supplierId, out supplierPk);
            // Only contacts flagged FISDEFAULT=1 match. Because the where clause filters the
            // joined contact table, a supplier without a default contact returns no rows.
            var sql = $@"/*dialect*/ 
            select BDSC.FISDEFAULT,BDSC.FTEL,BDSC.FMOBILE from t_BD_Supplier BDS
            left join t_BD_SupplierContact BDSC
            on BDS.FSupplierId=BDSC.FSUPPLIERID
            where BDSC.FISDEFAULT=1 and BDS.FSupplierId={supplierPk}";
            var obj = DBUtils.ExecuteDynamicObject(Context, sql);
            // If several default contacts exist, the first returned row is used; FTEL is selected
            // but only FMOBILE is copied.
            if (obj.Count > 0) { 
                var item = obj[0];
                var tel = Convert.ToString(item["FMOBILE"]);
                this.View.Model.SetValue("FSupplierTel", tel); 
            
            }
            else
            {
                this.View.Model.SetValue("FSupplierTel", "");
            }
        }

    }
}
