/*
 * Pop-up editor for one value of an inspection row. The parent passes "value" and "rowIndex" when
 * it opens the form, and the form shows the value in FMain. The save button returns the edited
 * value with the same row index and then closes, so the parent knows which row to update.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
	public class InspectionItemsDate : AbstractDynamicFormPlugIn
	{
        private string value;
        private string rowIndex;

        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            // Unlike InspectionItemsEnum, neither parameter is null-checked before ToString is
            // called.
            this.value = e.OpenParameter.GetCustomParameters()["value"].ToString();
            this.rowIndex = e.OpenParameter.GetCustomParameters()["rowIndex"].ToString();
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            this.Model.SetValue("FMain", this.value);
            this.Model.SetValue("FRowIndex", this.rowIndex);
            this.View.UpdateView("FMain");
        }

        public override void AfterButtonClick(AfterButtonClickEventArgs e)
        {
            base.AfterButtonClick(e);
            string buttonKey = e.Key.ToUpper();
            // Keys are compared after upper-casing, so "FSave" also matches.
            if (buttonKey == "FSAVE")
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                object mainValue = this.Model.GetValue("FMain");
                object rowIndexValue = this.Model.GetValue("FRowIndex");
                dictionary.Add("main", mainValue);
                dictionary.Add("rowIndex", rowIndexValue);
                // The parent reads the keys "main" and "rowIndex"; the data is returned before the
                // form closes.
                this.View.ReturnToParentWindow(dictionary);
                this.View.Close();
            }
            if (buttonKey == "FCLOSE")
            {
                // Closing without ReturnToParentWindow sends nothing back to the parent.
                this.View.Close();
            }
        }
    }
}
