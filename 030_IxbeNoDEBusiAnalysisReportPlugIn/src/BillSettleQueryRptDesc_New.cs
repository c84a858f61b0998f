/*
 * When the form loads, the entry F_JALMEREN_BillSettleQueryRptDesc_BaseTable is emptied and
 * refilled with ten rows, each a localized field caption beside a fixed Chinese description.
 * AddNewRowToEntity appends a row and returns its index, and the two SetValue calls then write to
 * that row. Row writes sit between BeginIniti and EndIniti, followed by UpdateView on the entry.
 * Pressing the F_BHR_Cancel button closes the form.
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
    /// Holds no fields of its own; every member works through View.Model and View.
    /// </summary>
    [Description("账单结算明细查询字段说明")]
    public class BillSettleQueryRptDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Runs the base load before rebuilding the grid, so the rows are replaced on each load.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// Row order here is the order users see. To add a field, copy one
        /// create-caption-description block into the place where it should appear.
        /// </summary>
        private void GetFiledDesc()
        {
            String entryKey = "";
            //基础
            entryKey = "F_JALMEREN_BillSettleQueryRptDesc_BaseTable";
            // Keep this paired with EndIniti below; all row writes must fall inside that span.
            View.Model.BeginIniti();//锁定界面
            // Emptying the entry first means the first new row gets index 0 and a reload never
            // duplicates rows.
            View.Model.DeleteEntryData(entryKey);
            int rowIndex = AddNewRowToEntity(entryKey);
            // The caption is the localized resource text for the user's LCID, with the Chinese
            // literal as its default. The description beside it stays a literal and is not
            // localized.
            string fieldName = (String)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            string desc = "组织名称";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "营业日期（清机起始日期）";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("班次", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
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
            // The caption is the bare name, while the description marks the amount as the
            // converted one.
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("客付金额", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "客付金额（换算）";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "找赎";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            // The formula in this description is text only. For example, a payment of 150 with 30
            // change would be described as a closing amount of 120.
            fieldName = (String)new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000442", SubSystemType.SM, new object[0]), base.Context.UserLocale.LCID);
            desc = "结账金额=客付金额-找赎";
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", desc, rowIndex);

           
            // Leaves the initialization state once all ten rows are in place.
            View.Model.EndIniti();
            // Refreshes only this entry so the new rows appear.
            View.UpdateView(entryKey);
        }


        /// <summary>
        /// Takes the row count minus one as the new row's index, so with three rows already present
        /// the new row is index 3.
        /// </summary>
        protected int AddNewRowToEntity(String entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Matches the cancel key without regard to case; any other button gets only the base
            // handling above.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                View.Close();
            }
        }
    }
}
