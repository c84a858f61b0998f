/*
 * Keeps a barcode rule's segment lengths and its description text in step as the user edits.
 * Typing a start or end string stores that string's length in FStartLength or FEndLength. Any
 * change to those strings or to the barcode, quantity or amount length fields rebuilds
 * FBarCodeDescription with the total length and a sample barcode. A new record starts with a
 * description of length 0 and an empty example.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("食品条码规则维护插件")]
    public class FoodBarCodeRuleEdit : AbstractBillPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InitialDescriptionControl();
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.FieldName.ToUpper())
            {
                case "FSTARTSTRING":
                    // Convert.ToString turns a null value into "", so clearing the string sets its
                    // length to 0.
                    this.View.Model.SetValue("FStartLength", Convert.ToString(e.NewValue).Length);
                    break;
                case "FENDSTRING":
                    this.View.Model.SetValue("FEndLength", Convert.ToString(e.NewValue).Length);
                    break;
            }
            // Runs after the length update above, so the rebuilt description reads the new start
            // and end lengths.
            this.ChangeDescription(e.Field.FieldName.ToUpper());
        }

        private void ChangeDescription(string key)
        {
            switch (key)
            {
                case "FBARCODELENGTH":
                case "FQTYLENGTH":
                case "FAMOUNTLENGTH":
                case "FSTARTSTRING":
                case "FENDSTRING":
                    this.SetDescriptionText();
                    break;
            }
        }

        private void InitialDescriptionControl()
        {
            // Only new records get the initial text; existing records keep their saved
            // description.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                var description = this.GetDescriptionString(0, "");
                this.View.Model.SetValue("FBarCodeDescription", description);
            }
        }

        private void SetDescriptionText()
        {
            // Example: start "A" (length 1), barcode 5, quantity 3, amount 4 and an empty end
            // string give a total of 13 and the example "A 00001 001 0001 ", which ends in a space
            // because the end string is empty.
            var startLength = Convert.ToInt32(this.View.Model.GetValue("FStartLength"));
            var fBarCodeLength = Convert.ToInt32(this.View.Model.GetValue("FBarCodeLength"));
            var fQtyLength = Convert.ToInt32(this.View.Model.GetValue("FQtyLength"));
            var fAmountLength = Convert.ToInt32(this.View.Model.GetValue("FAmountLength"));
            var endLength = Convert.ToInt32(this.View.Model.GetValue("FEndLength"));
            // Missing start or end strings print as empty segments in the example.
            var fStartString = this.View.Model.GetValue("FStartString") ?? "";
            var fEndString = this.View.Model.GetValue("FEndString") ?? "";
            var example = $"{fStartString} {this.GetPadLeft(fBarCodeLength)} {this.GetPadLeft(fQtyLength)} {this.GetPadLeft(fAmountLength)} {fEndString}";
            var description = this.GetDescriptionString(startLength + fBarCodeLength + fQtyLength + fAmountLength + endLength, example);
            this.View.Model.SetValue("FBarCodeDescription", description);
        }

        private string GetDescriptionString(int length, string example)
        {
            return $"条码总长度：{length}{Environment.NewLine}条码示例：{example}";
        }

        private string GetPadLeft(int length)
        {
            // A length above 1 gives zeros ending in 1, e.g. 4 gives "0001"; a length of 1 gives
            // "1" and 0 gives an empty segment.
            if (length > 1)
            {
                return "".PadLeft(length - 1, '0') + "1";
            }
            return "".PadLeft(length, '1');
        }
    }
}
