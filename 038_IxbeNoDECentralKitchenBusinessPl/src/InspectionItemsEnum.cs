/*
 * Pop-up picker for an inspection row whose allowed answers arrive as one ';'-separated string in
 * "fall". AfterBindData turns those answers into combo items keyed by position and preselects the
 * one equal to the current "value". It also records each position-to-text pair in reCombo. On
 * save, the chosen position is turned back into its text through reCombo and returned with the row
 * index, and the blank first item returns an empty string.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
	public class InspectionItemsEnum : AbstractDynamicFormPlugIn
	{
        private string value;
        private string rowIndex;
        private string fall;
        /// <summary>
        /// Maps each combo value (the option's position as text) back to its caption; it is filled
        /// in AfterBindData and read on save.
        /// </summary>
        private Dictionary<string, string> reCombo = new Dictionary<string, string>();

        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            // "value" and "fall" may be missing and then stay null; "rowIndex" is not
            // null-checked.
            this.value = ((e.OpenParameter.GetCustomParameters()["value"] == null) ? null : e.OpenParameter.GetCustomParameters()["value"].ToString());
            this.rowIndex = e.OpenParameter.GetCustomParameters()["rowIndex"].ToString();
            this.fall = ((e.OpenParameter.GetCustomParameters()["fall"] == null) ? null : e.OpenParameter.GetCustomParameters()["fall"].ToString());
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            string selectedValue = string.Empty;
            // Without a ';' the designed combo items are left as they are, and FMain is set to
            // empty; a single answer therefore needs a trailing ';'.
            if (this.fall != null && this.fall.Contains(";"))
            {
                string[] options = this.fall.Split(new char[]
                {
                    ';'
                });
                ComboFieldEditor combo = this.View.GetControl<ComboFieldEditor>("FMain");
                List<EnumItem> comboItems = new List<EnumItem>();
                // This blank first item, with value "zero", lets the user clear the answer; saving
                // it returns "".
                EnumItem blankItem = new EnumItem
                {
                    EnumId = "IdZero",
                    Value = "zero",
                    Caption = new LocaleValue("")
                };
                comboItems.Add(blankItem);
                int optionIndex = 0;
                for (int i = 0; i < options.Length; i++)
                {
                    string option = options[i];
                    // The first empty piece ends the list, so a trailing ';' is dropped and "a;;b"
                    // yields only "a".
                    if (option == null || option == "")
                    {
                        break;
                    }
                    // For example, fall "Pass;Fail;" gives items Id0/"0"/Pass and Id1/"1"/Fail;
                    // with value "Fail", selectedValue becomes "1".
                    EnumItem optionItem = new EnumItem
                    {
                        EnumId = "Id" + optionIndex,
                        Value = optionIndex.ToString(),
                        Caption = new LocaleValue(option)
                    };
                    comboItems.Add(optionItem);
                    if (this.value == option)
                    {
                        // If a caption appears more than once, the later position is the one
                        // preselected.
                        selectedValue = optionIndex.ToString();
                    }
                    // Keys are positions, so repeated captions never clash in reCombo.
                    this.reCombo.Add(optionIndex.ToString(), option);
                    optionIndex++;
                }
                combo.SetComboItems(comboItems);
            }
            this.Model.SetValue("FRowIndex", this.rowIndex);
            // selectedValue stays empty when no option equals value, so nothing is selected.
            this.Model.SetValue("FMain", selectedValue);
            this.View.UpdateView("FMain");
        }

        public override void AfterButtonClick(AfterButtonClickEventArgs e)
        {
            base.AfterButtonClick(e);
            string buttonKey = e.Key.ToUpper();
            if (buttonKey == "FSAVE")
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                object mainValue = this.Model.GetValue("FMain");
                object rowIndexValue = this.Model.GetValue("FRowIndex");
                // A null, empty or "zero" selection all return "" to the parent.
                if (mainValue == null || mainValue.ToString() == "" || mainValue.ToString() == "zero")
                {
                    dictionary.Add("main", "");
                    dictionary.Add("rowIndex", rowIndexValue);
                    this.View.ReturnToParentWindow(dictionary);
                }
                else
                {
                    // Continuing the example, "1" looks up and returns "Fail".
                    string optionText = this.reCombo[mainValue.ToString()];
                    dictionary.Add("main", optionText);
                    dictionary.Add("rowIndex", rowIndexValue);
                    this.View.ReturnToParentWindow(dictionary);
                }
                this.View.Close();
            }
            if (buttonKey == "FCLOSE")
            {
                // Closing alone sends nothing back to the parent.
                this.View.Close();
            }
        }
    }
}
