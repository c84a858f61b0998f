/*
 * Shows a sample rounding result in the FAmtRoundTypeExample control for the amount rounding mode
 * chosen in FAmtRoundType. The text is refreshed after data binding and whenever that field
 * changes.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class BusinessSettingEdit : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            this.ChangeAmtRoundTypeExample();
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased, so the match ignores the case of the field key.
            switch (e.Field.Key.ToUpper())
            {
                case "FAMTROUNDTYPE":
                    //金额取整方式
                    this.ChangeAmtRoundTypeExample();
                    break;
            }
        }
        private void ChangeAmtRoundTypeExample()
        {
            // Expects the TALNOVEL_YunDianTongCONFIG collection to hold at least one row; objs[0]
            // throws when it is empty or the cast gives null.
            DynamicObjectCollection objs = this.Model.DataObject["TALNOVEL_YunDianTongCONFIG"] as DynamicObjectCollection;
            DynamicObject obj = objs[0];
            string value = Convert.ToString(obj["FAmtRoundType"]);
            string example = "";
            // Mode 0 gives no example. Modes 1 and 3 both show 7.62 becoming 7.60, mode 2 shows
            // 7.00 and mode 4 shows 8.00. Any other value leaves the example empty.
            switch (value)
            {
                case "0":
                    example = "";
                    break;
                case "1":
                    example = "例：7.62抹零后为7.60";
                    break;
                case "2":
                    example = "例：7.62抹零后为7.00";
                    break;
                case "3":
                    example = "例：7.62抹零后为7.60";
                    break;
                case "4":
                    example = "例：7.62抹零后为8.00";
                    break;
            }
            // The text is set on every call, so switching back to mode 0 clears the earlier
            // example.
            this.View.GetControl("FAmtRoundTypeExample").Text = example;
        }
    }
}
