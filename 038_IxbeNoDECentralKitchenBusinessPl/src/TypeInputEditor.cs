/*
 * Runs the popup that collects one hand-over value of a given type. OnSetLayoutInfo reads the
 * ItemValueType, ItemOptionValue and ItemDefaultValue parameters passed by the opener. It removes
 * any existing FInput field and adds a new one matching the type: text, date, time, date-time,
 * decimal, or a combo built from the option text. It then sets the changed business and layout
 * info on the view. On OK, AfterButtonClick returns the entered value to the opener, formatting
 * dates and times as strings, and closes the form.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [HotUpdate]
    [Description("类型输入插件")]
    public class TypeInputEditor : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 获取窗体宽度
        /// </summary>
        /// <returns></returns>
        private int GetFormWidth()
        {
            string widthStr = "0";
            foreach (Appearance item in this.View.LayoutInfo.Appearances)
            {
                if (item is FormAppearance)
                {
                    item.Width.TryGetValue(this.View.Context.UserLocale.LCID, out widthStr);
                    break;
                }
            }
            return Convert.ToInt32(widthStr);
        }
        public override void OnSetLayoutInfo(SetLayoutInfoArgs e)
        {
            base.OnSetLayoutInfo(e);
            FormMetadata metaData = (FormMetadata)ObjectUtils.CreateCopy(this.View.OpenParameter.FormMetaData);
            BusinessInfo businessInfo = metaData.BusinessInfo;
            LayoutInfo layoutInfo = metaData.GetLayoutInfo();

            // Any FInput already in the layout is removed first so that the field added below is
            // not present twice.
            var textFieldAppearance = layoutInfo.GetFieldAppearance("FInput");
            if (textFieldAppearance != null)
            {
                businessInfo.Remove(textFieldAppearance.Field);
                layoutInfo.Remove(textFieldAppearance);
            }

            Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Container panelArea = View.GetControl<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Container>("F_JALMEREN_PanelClient");
            int itemValueType = Convert.ToInt32(this.View.OpenParameter.GetCustomParameter("ItemValueType"));
            int itemDefaultValueType = Convert.ToInt32(this.View.OpenParameter.GetCustomParameter("ItemDefaultValueType"));
            string ItemOptionValue = this.View.OpenParameter.GetCustomParameter("ItemOptionValue").ToString();
            string itemDefaultValue = this.View.OpenParameter.GetCustomParameter("ItemDefaultValue").ToString();
            int Height = 300;
            int formWidth = GetFormWidth();
            // Width is half of what remains after subtracting Height; an 800-wide form gives (800
            // - 300) / 2 = 250.
            int Width = (formWidth - Height) / 2;

            FieldAppearance textBoxField = null;

            // Each case builds FInput with a different field type; the date and time cases use the
            // same patterns that the OK handler formats with.
            switch (itemValueType)
            {
                case 1:

                    textBoxField = Common.CreateFiled<TextField, TextFieldAppearance>(this.View.Context, businessInfo, "FInput", "FStringValue", "请输入内容", "FBillHead", 150, Height, Width, 30);

                    break;

                case 2:
                    textBoxField = Common.CreateFiled<DateField, DateFieldAppearance>(this.View.Context, businessInfo, "FInput", "FDate", "请选择日期", "FBillHead", 100, Height, Width, 30);
                    textBoxField.DisplayFormatString = "yyyy-MM-dd";
                    textBoxField.Mask = "yyyy-MM-dd";
                    break;
                case 3:
                    textBoxField = Common.CreateFiled<TimeField, TimeFieldAppearance>(this.View.Context, businessInfo, "FInput", "FTime", "请输入时间", "FBillHead", 100, Height, Width, 30);
                    textBoxField.DisplayFormatString = "HH:mm:ss";
                    textBoxField.Mask = "HH:mm:ss";
                    break;
                case 4:
                    textBoxField = Common.CreateFiled<DateTimeField, DateTimeFieldAppearance>(this.View.Context, businessInfo, "FInput", "FDateTime", "请选择日期时间", "FBillHead", 100, Height, Width, 30);
                    textBoxField.DisplayFormatString = "yyyy-MM-dd HH:mm:ss";
                    textBoxField.Mask = "yyyy-MM-dd HH:mm:ss";
                    break;
                case 5:
                    // Numeric input allows 23 digits in total, 4 of them after the decimal point.
                    textBoxField = Common.CreateFiled<DecimalField, DecimalFieldAppearance>(this.View.Context, businessInfo, "FInput", "FAmount", "请输入数值", "FBillHead", 100, Height, Width, 30);
                    ((DecimalField)textBoxField.Field).FieldPrecision = 23;
                    ((DecimalField)textBoxField.Field).FieldScale = 4;
                    break;
                case 6:
                    if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(ItemOptionValue))
                    {
                        // Options may be separated by ASCII or full-width semicolons or commas, so
                        // "A;B，C" yields three entries.
                        string[] names = ItemOptionValue.Split(';', '；', ',', '，');
                        textBoxField = Common.CreateFiled<ComboField, ComboFieldAppearance>(this.View.Context, businessInfo, "FInput", "FEnumValues", "请选择", "FBillHead", 100, Height, Width, 30);
                        EnumObject enumObject = new EnumObject(new DynamicObject(EnumObject.EnumObjectType));
                        // Each option's EnumId is its index and its value is the option text;
                        // DefValue "0" then selects the first option.
                        for (int i = 0; i < names.Length; i++)
                        {
                            EnumItem item = new EnumItem();
                            item.Caption = new LocaleValue(names[i]);
                            item.EnumId = i.ToString();
                            item.Value = names[i];
                            enumObject.Items.Add(item);
                        }
                        ComboField val_field = (ComboField)textBoxField.Field;
                        val_field.EnumObject = enumObject;
                        val_field.DefValue = "0";
                    }
                    // Clearing the passed default keeps it from replacing the combo's DefValue
                    // below; if there are no options, no field is created at all.
                    itemDefaultValue = null;
                    break;
            }

            if (textBoxField != null)
            {
                // For the other types the opener's computed default becomes the field default, so
                // the input opens prefilled.
                if (itemDefaultValue != null)
                {
                    textBoxField.Field.DefValue = itemDefaultValue.ToString();
                }
                businessInfo.Add(textBoxField.Field);
                layoutInfo.Add(textBoxField);
                // A separate LayoutInfo holding only the new appearance is passed to the panel, so
                // just this control is added to F_JALMEREN_PanelClient.
                LayoutInfo LayoutInfo = new LayoutInfo();
                LayoutInfo.Add(textBoxField);
                panelArea.AddControls(LayoutInfo);
            }

            // The dynamic object type is regenerated after the field changes, before the changed
            // info is set on the view.
            businessInfo.GetDynamicObjectType(true);
            Common.SetPropertyValue(this.View, "BusinessInfo", businessInfo);
            Common.SetPropertyValue(this.View, "BillBusinessInfo", businessInfo);
            Common.SetPropertyValue(this.View, "LayoutInfo", layoutInfo);
            Common.SetPropertyValue(this.View, "BillLayoutInfo", layoutInfo);
        }

        public override void AfterButtonClick(AfterButtonClickEventArgs e)
        {
            base.AfterButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "FOKButton"))
            {

                // Time and date inputs return plain strings in HH:mm:ss or yyyy-MM-dd form, which
                // the opener writes straight into the grid.
                if (this.View.GetControl("FInput").ControlAppearance is TimeFieldAppearance)
                {
                    // An empty FInput returns an empty string.
                    object timeInput = this.Model.GetValue("FInput");
                    string fTime = timeInput == null ? "" : Convert.ToDateTime(timeInput.ToString()).ToString("HH:mm:ss");
                    this.View.ReturnToParentWindow(fTime);
                }
                else if (this.View.GetControl("FInput").ControlAppearance is DateFieldAppearance)
                {
                    object dateInput = this.Model.GetValue("FInput");
                    string fDate = dateInput == null ? "" : Convert.ToDateTime(dateInput.ToString()).ToString("yyyy-MM-dd");
                    this.View.ReturnToParentWindow(fDate);
                }
                else
                {
                    // Other types return the raw FInput value wrapped in a FormResult; the opener
                    // writes its ReturnData into both row values.
                    this.View.ReturnToParentWindow(new FormResult(this.Model.GetValue("FInput")));
                }


                this.View.Close();
            }

            // Cancel closes the form without calling ReturnToParentWindow.
            if (StringUtils.EqualsIgnoreCase(e.Key, "FCancelButton"))
            {
                this.View.Close();
            }
        }
    }
}
