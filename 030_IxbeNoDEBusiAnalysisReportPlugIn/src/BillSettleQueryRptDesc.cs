/*
 * Fills a grid of field captions and descriptions when the form loads. OnLoad calls GetFiledDesc,
 * which clears the entry F_JALMEREN_BillSettleQueryRptDesc_BaseTable and appends nineteen rows,
 * each pairing a localized field caption with a fixed Chinese description. Rows are created
 * through AddNewRowToEntity, which returns the index of the row it just appended, so the two
 * SetValue calls that follow write to that row. All writes happen between BeginIniti and EndIniti
 * on the model, and UpdateView refreshes the grid afterwards. ButtonClick closes the form when the
 * button keyed F_BHR_Cancel is pressed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Dynamic form plug-in with no fields of its own; every member reaches its data through
    /// View.Model.
    /// </summary>
    [Description("账单结算明细查询字段说明")]
    public class BillSettleQueryRptDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The base OnLoad runs first and the grid is rebuilt after it, so after each load the
        /// entry holds only the rows written below.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// Builds the rows in a fixed order, which is also the order they are shown in. Each block
        /// creates a row, resolves the caption for the user's locale, and writes the caption and
        /// description into F_JALMEREN_FieldName1 and F_JALMEREN_Desc1 of that row. To add a field,
        /// copy one block and place it where the field should appear.
        /// </summary>
        private void GetFiledDesc()
        {
            String entryKey = "";
            //基础
            entryKey = "F_JALMEREN_BillSettleQueryRptDesc_BaseTable";
            // Model writes from here to EndIniti are made while the model is in its initialization
            // state, so this call and EndIniti must stay paired around all the row writes.
            View.Model.BeginIniti();//锁定界面
            // Clearing the entry first keeps a repeated load from stacking a second set of rows on
            // top of the first, and it makes the first AddNewRowToEntity call return 0.
            View.Model.DeleteEntryData(entryKey);
            int rowIndex = AddNewRowToEntity(entryKey);
            // LoadKDString supplies the resource text, with the Chinese literal as its default.
            // Wrapping that text in LocaleValue with the user's LCID and casting it gives the
            // caption as a plain string for that locale.
            string fieldName = (String)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            // Descriptions are plain literals and are not localized, unlike the captions.
            string desc = "组织名称";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            // Every block from here on repeats the same pattern; only the caption's default text
            // and the description change.
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "营业日期（清机起始日期）";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("更次", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "营业班次";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "账单编号，如00028";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("账单状态", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "账单在实际操作中的节点状态";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "楼层编码";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "楼层名称";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "房台编码";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);


            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "用户使用房间区域名称";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("账单金额", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "账单结算金额";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("结算方式编码", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "结算方式编码";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("结算方式名称", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "结算方式名称";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("客付金额(原币)", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "实收原币金额";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("汇率", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "汇率";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("客付金额(换算)", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "实收换算金额";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "找赎";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("结算金额", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            // The formula in this description is text only and nothing here computes it. For
            // example, a converted customer payment of 100 with change of 20 would be described as
            // a settlement of 80.
            desc = "结算金额=客付换算金额-找赎";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);


            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("税额", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "交税金额";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("不含税账单金额", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "税后账单金额";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            // Ends the initialization state begun above, once all nineteen rows have been written.
            View.Model.EndIniti();
            // Refreshes only this entry's control so the new rows become visible.
            View.UpdateView(entryKey);
        }


        /// <summary>
        /// Gets the new row's index as the row count minus one, which treats the newest row as the
        /// last one. With two rows already present, the new row is index 2.
        /// </summary>
        protected int AddNewRowToEntity(String entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Base handling runs for every button; only the cancel key adds behavior here.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The key comparison ignores case, so F_BHR_CANCEL also closes the form.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                // Closes the form without any other processing.
                View.Close();
            }
        }


    }


}
