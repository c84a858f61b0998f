/*
 * Offers the fields of a payment or takeaway source form as filter choices in a settings bill. The
 * code selected in FOriginalBillType is mapped to a source form id, that form's metadata is
 * loaded, and its fields become the options of the FOriginalBillFiled combo. The options are built
 * when the bill is bound and rebuilt each time the bill type changes, so they follow the type
 * currently chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 支付流水区分门店条件设置表单插件
    /// </summary>
    [Description("支付流水区分门店条件设置表单插件")]
    public class DistinguishShopConfigEdit : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            // The bill type is read before base.AfterBindData runs, and the options are filled for
            // both new and existing bills.
            var businessType = this.View.Model.GetValue("FOriginalBillType").ToString();

            if(this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                FillFilterFieldData(GetFilterFiledsKey(businessType));
            }
            else
            {
                FillFilterFieldData(GetFilterFiledsKey(businessType), false);
            }

            base.AfterBindData(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Only a change of the bill type rebuilds the options; changes to other fields are
            // ignored.
            switch (e.Field.Key)
            {
                case "FOriginalBillType":
                    FillFilterFieldData(GetFilterFiledsKey(Convert.ToString(e.NewValue)));
                    break;
            }
        }

        /// <summary>
        /// Maps the source bill type code to the form whose fields become filter choices, e.g. "5"
        /// gives JALMEREN_TALNOVEL_AlipayOriginalList; unknown codes give an empty key.
        /// </summary>
        private string GetFilterFiledsKey(string type)
        {
            var result = string.Empty;
            switch (type)
            {
                case "1":
                    result = "JALMEREN_TALNOVEL_WeChatOriginalList";
                    break;
                case "5":
                    result = "JALMEREN_TALNOVEL_AlipayOriginalList";
                    break;
                case "10":
                    result = "JALMEREN_TALNOVEL_MTSHOriginalList";
                    break;
                case "15":
                    result = "JALMEREN_TALNOVEL_MTTGJOriginalList";
                    break;
                case "20":
                    result = "JALMEREN_MTTakeAwayBill";
                    break;
                case "25":
                    result = "JALMEREN_ELMTakeAwayBill";
                    break;
                default:
                    break;
            }
            return result;
        }

        private void FillFilterFieldData(string filterFiledsKey, bool newBill = true)
        {
            // With an empty key from an unknown type the metadata lookup may return nothing, and
            // then no filter fields are offered.
            FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(this.Context, filterFiledsKey);
            List<Field> filterItems = meta != null ? meta.BusinessInfo.GetFieldList() : new List<Field>();

            // 填充过滤条件
            List<EnumItem> itemList = new List<EnumItem>();
            foreach (var filterItem in filterItems)
            {
                EnumItem item = new EnumItem();
                // Each option stores the field key as its value and shows the field name as its
                // caption.
                item.Value = filterItem.Key;
                item.Caption = new LocaleValue(filterItem.Name.ToString());
                itemList.Add(item);
            }

            this.View.UpdateView("FFilterItems");
            // Items are set on the editor for row 0, replacing any options from a previous bill
            // type; if the form has no fields, the list becomes empty.
            this.View.GetFieldEditor<ComboFieldEditor>("FOriginalBillFiled", 0).SetComboItems(itemList);
            return;
        }
    }
}
