/*
 * Keeps the choices of the combo field FOriginalBillFiled in step with the account's settlement
 * type. On data binding, and whenever FSettleType changes, SetFOriginalBillFiled reads the
 * settlement category and maps it to a form id through GetFilterFiledsKey. FillFilterFieldData
 * then loads that form's metadata and turns its fields into combo items. When there is no
 * settlement type, or its category matches neither pair, the combo gets an empty item list.
 * BeforeF7Select limits the settlement types that can be picked in the lookup.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("收款账户表单插件")]

    public class RecipeAccountEdit : AbstractBillPlugIn
    {
        #region 补充记录的功能
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // With no settlement type bound yet, the combo is cleared rather than built from a
            // form.
            if (this.View.Model.GetValue("FSettleType") == null)
            {
                FillFilterFieldData("", true);
            }
            else
            {
                this.SetFOriginalBillFiled();
            }
        }

        //根据当前账户类型设置业务对账字段
        private void SetFOriginalBillFiled()
        {
            var fieldValues = "";
            if (this.View.Model.GetValue("FSettleType") == null)
            {
                FillFilterFieldData("", true);
                return;
            }
            // SETTLECATEGORY is compared as text. For example, "111" gives code "1", which maps to
            // JALMEREN_TALNOVEL_WeChatOriginalList, and "110" gives "5", which maps to the Alipay
            // list.
            DynamicObject settleType = this.View.Model.GetValue("FSettleType") as DynamicObject;
            if (settleType["SETTLECATEGORY"].ToString() == "19" || settleType["SETTLECATEGORY"].ToString() == "111")
            {
                fieldValues = "1";
                FillFilterFieldData(GetFilterFiledsKey(fieldValues), false);
            }
            else if (settleType["SETTLECATEGORY"].ToString() == "20" || settleType["SETTLECATEGORY"].ToString() == "110")
            {
                fieldValues = "5";
                FillFilterFieldData(GetFilterFiledsKey(fieldValues), false);
            }
            else
            {
                FillFilterFieldData("", true);

            }
        }

        /// <summary>
        /// Reruns the mapping only for FSettleType, so the combo choices follow the newly picked
        /// settlement type.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                case "FSettleType":
                    this.SetFOriginalBillFiled();
                    break;
            }
        }
        #region 业务对账返回
        /// <summary>
        /// Returns an empty string for any code other than "1" or "5"; the callers here only pass
        /// those two.
        /// </summary>
        private string GetFilterFiledsKey(string type)
        {
            string filterFiledsKey = string.Empty;
            switch (type)
            {
                case "1":
                    filterFiledsKey = "JALMEREN_TALNOVEL_WeChatOriginalList";
                    break;
                case "5":
                    filterFiledsKey = "JALMEREN_TALNOVEL_AlipayOriginalList";
                    break;
                default:
                    break;
            }
            return filterFiledsKey;
        }
        #endregion
        #region 业务对账字段设置
        /// <summary>
        /// When isNULL is true, the metadata lookup is skipped and an empty list is applied, which
        /// clears the choices. Otherwise filterFiledsKey must name an existing form, because its
        /// metadata is dereferenced without a null check.
        /// </summary>
        private void FillFilterFieldData(string filterFiledsKey, bool isNULL = false)
        {
            List<EnumItem> filterItemDataList = new List<EnumItem>();
            if (!isNULL)
            {
                FormMetadata fmMetadataTemp = MetaDataServiceHelper.GetFormMetaData(this.Context, filterFiledsKey);

                List<Field> formKeysTemp = fmMetadataTemp.BusinessInfo.GetFieldList();

                // Each field of the form becomes one choice, with the field key as the stored
                // value and the field name as the caption.
                foreach (Field item in formKeysTemp)
                {
                    EnumItem enumItemTemp = new EnumItem();
                    enumItemTemp.Value = item.Key;
                    enumItemTemp.Caption = new LocaleValue(item.Name.ToString());
                    filterItemDataList.Add(enumItemTemp);
                }
            }
            this.View.UpdateView("FEntity");
            // Items are set on the editor of entry row 0 only, after FEntity has been refreshed.
            this.View.GetFieldEditor<ComboFieldEditor>("FOriginalBillFiled", 0).SetComboItems(filterItemDataList);
        }

        #endregion

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FSETTLETYPE":
                    // Categories 150 and 160 can be selected here but fall into the else branch of
                    // SetFOriginalBillFiled, so they leave the combo empty.
                    e.ListFilterParameter.Filter = " FSETTLECATEGORY IN ('19','111','20','110','150','160') ";
                    break;
            }
        }
        #endregion

    
    }
}
