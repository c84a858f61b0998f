using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
	/// <summary>
	/// Pop-up that turns a ';'-separated option list into a combo box and returns the chosen option
	/// text, not its index, to the parent row.
	/// </summary>
	public class InspectionItemsEnum : AbstractDynamicFormPlugIn
	{
        private string value;
        private string rowIndex;
        private string fall;
        private Dictionary<string, string> reCombo = new Dictionary<string, string>();

        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            this.value = ((e.OpenParameter.GetCustomParameters()["value"] == null) ? null : e.OpenParameter.GetCustomParameters()["value"].ToString());
            // Unlike "value" and "fall", "rowIndex" is required and throws if null.
            this.rowIndex = e.OpenParameter.GetCustomParameters()["rowIndex"].ToString();
            this.fall = ((e.OpenParameter.GetCustomParameters()["fall"] == null) ? null : e.OpenParameter.GetCustomParameters()["fall"].ToString());
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            string text = string.Empty;
            // A list without ';' (a single option or none) builds no options, and FMain is set
            // blank.
            if (this.fall != null && this.fall.Contains(";"))
            {
                string[] array = this.fall.Split(new char[]
                {
                    ';'
                });
                ComboFieldEditor combo = this.View.GetControl<ComboFieldEditor>("FMain");
                List<EnumItem> list = new List<EnumItem>();
                // Leading blank option; choosing it returns an empty string.
                EnumItem item = new EnumItem
                {
                    EnumId = "IdZero",
                    Value = "zero",
                    Caption = new LocaleValue("")
                };
                list.Add(item);
                int num = 0;
                string[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    string text2 = array2[i];
                    // Stops at the first empty piece, so a trailing ';' adds nothing and options
                    // after "a;;b" are dropped. For example, "a;b;" gives options 0=a and 1=b.
                    if (text2 == null || text2 == "")
                    {
                        break;
                    }
                    EnumItem item2 = new EnumItem
                    {
                        EnumId = "Id" + num,
                        Value = num.ToString(),
                        Caption = new LocaleValue(text2)
                    };
                    list.Add(item2);
                    // The incoming value is matched by exact text; if nothing matches, the combo
                    // stays blank.
                    if (this.value == text2)
                    {
                        text = num.ToString();
                    }
                    // Maps the combo value (index text) back to the option text for Save.
                    this.reCombo.Add(num.ToString(), text2);
                    num++;
                }
                combo.SetComboItems(list);
            }
            this.Model.SetValue("FRowIndex", this.rowIndex);
            this.Model.SetValue("FMain", text);
            this.View.UpdateView("FMain");
        }

        public override void AfterButtonClick(AfterButtonClickEventArgs e)
        {
            base.AfterButtonClick(e);
            string text = e.Key.ToUpper();
            if (text == "FSAVE")
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                object value = this.Model.GetValue("FMain");
                object value2 = this.Model.GetValue("FRowIndex");
                // Blank, unset or the "zero" placeholder all return an empty string for the row.
                if (value == null || value.ToString() == "" || value.ToString() == "zero")
                {
                    dictionary.Add("main", "");
                    dictionary.Add("rowIndex", value2);
                    this.View.ReturnToParentWindow(dictionary);
                }
                else
                {
                    // Looks up the text for the chosen index; values always come from reCombo keys
                    // built in AfterBindData.
                    string text2 = this.reCombo[value.ToString()];
                    dictionary.Add("main", text2);
                    dictionary.Add("rowIndex", value2);
                    this.View.ReturnToParentWindow(dictionary);
                }
                this.View.Close();
            }
            if (text == "FCLOSE")
            {
                this.View.Close();
            }
        }
    }
}
