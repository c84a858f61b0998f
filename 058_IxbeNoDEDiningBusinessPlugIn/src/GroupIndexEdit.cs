/*
 * When the form loads, fills the FIndexYear combo box with a blank entry and then the eleven years
 * from five before to five after the current year, in ascending order, and refreshes the field so
 * the list shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("集团经营指标维护表单插件")]
    public class GroupIndexEdit : AbstractBillPlugIn
    {
        #region IniYearCmbList

        private void IniYearCmbList(ComboFieldEditor cmbYear)
        {
            List<string> yearItems = new List<string>();
            // With current year Y, step 0 adds Y and steps 1 to 5 add Y+i and Y-i, giving Y-5
            // through Y+5 with no duplicates.
            for (int i = 0; i <= 5; i++)
            {
                DateTime d = System.DateTime.Now;
                int intdNowYearSubtraction = d.Year + i;
                int intNowYearAdd = d.Year - i;
                if (i == 0)
                {
                    yearItems.Add(intdNowYearSubtraction.ToString());
                }
                else
                {
                    yearItems.Add(intdNowYearSubtraction.ToString());
                    yearItems.Add(intNowYearAdd.ToString());
                }
            }
            // The strings are compared as text, which sorts these four-digit years the same as
            // numbers would, for example "2019" before "2025".
            yearItems.Sort((x, y) => x.CompareTo(y));
            List<EnumItem> enumItemsYear = new List<EnumItem>();

            // The empty first item gives the field a choice that means no year.
            EnumItem enumItemYear = new EnumItem();
            enumItemYear.Value = "";
            enumItemYear.Caption = new LocaleValue("");
            enumItemsYear.Add(enumItemYear);

            foreach (string itemYear in yearItems)
            {
                enumItemYear = new EnumItem();
                enumItemYear.Value = itemYear;
                enumItemYear.Caption = new LocaleValue(itemYear);
                enumItemsYear.Add(enumItemYear);
            }

            // The new items take the place of the combo's existing items before the view is
            // refreshed.
            cmbYear.SetComboItems(enumItemsYear);
            View.UpdateView("FIndexYear");
        }

        #endregion
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Row index 0 is passed to get the editor for this field.
            ComboFieldEditor cmbYear = this.View.GetFieldEditor("FIndexYear", 0) as ComboFieldEditor;
            IniYearCmbList(cmbYear);
        }

        public FieldEditor.TextEditStyle TextAndButtonEnabled { get; set; }

        public FieldEditor.TextEditStyle OnlyButtonEnabled { get; set; }

    }
}
