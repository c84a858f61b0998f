/*
 * Fills a help grid that pairs each column of the food gift summary report with a short
 * description, and lets the user close the form. On load, GetFiledDesc clears the entry
 * F_JALMEREN_BaseTable and appends one row per column, with a localized name in
 * F_JALMEREN_FieldName1 and a fixed Chinese description in F_JALMEREN_Desc1. AddNewRowToEntity
 * returns each new row's index, and F_BHR_Cancel closes the form.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品赠送汇总报表字段说明
    /// </summary>
    [Description("食品赠送汇总报表字段说明")]
    public class FoodFreeSummaryDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 绑定数据事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            //给分录赋值
            GetFiledDesc();
        }

        /// <summary>
        /// Grid rows appear in call order. To describe another column, add a row with
        /// AddNewRowToEntity, set both fields at the returned index, and keep the code before
        /// EndIniti.
        /// </summary>
        private void GetFiledDesc()
        {
            #region 给表格赋值
            String entryKey = "";
            entryKey = "F_JALMEREN_BaseTable";
            // Every row is created and set between BeginIniti and EndIniti.
            this.View.Model.BeginIniti();
            // Clearing first keeps a reload from appending a second copy of the rows.
            this.View.Model.DeleteEntryData(entryKey);
            int rowIndex = AddNewRowToEntity(entryKey);
            // The column name is loaded through ResManager, wrapped in a LocaleValue for the
            // user's LCID and cast back to a string; the description is set as written.
            string fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("食品编号", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编号", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("食品大类", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("部门编码", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门编码", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("部门名称", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("食品销售均价", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // Average price is order amount over order quantity; for example, 60 over 3 gives 20.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=下单金额/下单数量", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // Order quantity and order amount are the totals that the average price and the gift
            // share are worked out from.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送数量", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送数量", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送金额", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送金额", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送金额占比", "016054000000442", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // Gift share is gift amount divided by order amount times 100%; for example, a gift
            // amount of 15 against an order amount of 300 gives 5%.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "赠送金额占比=赠送金额/下单金额*100%", rowIndex);

            // Closes the initialization span; UpdateView then redraws F_JALMEREN_BaseTable with
            // the new rows.
            this.View.Model.EndIniti();
            this.View.UpdateView(entryKey);
            #endregion
        }

        /// <summary>
        /// 增行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // Appends a row and returns its zero-based index as count minus one; for example, a
            // count of 1 gives index 0. This relies on the new row being added at the end.
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }


        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The key is compared ignoring case; any other button gets only the base handling.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                //关闭窗口
                this.View.Close();
            }
        }
    }
}
