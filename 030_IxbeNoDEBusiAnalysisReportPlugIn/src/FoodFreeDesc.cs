/*
 * Fills a help grid that pairs each column of the food gift detail report with a short
 * description, and lets the user close the form. When the form loads, GetFiledDesc clears the
 * entry F_JALMEREN_BaseTable and appends one row per report column. Each row gets a localized
 * column name in F_JALMEREN_FieldName1 and a fixed Chinese description in F_JALMEREN_Desc1.
 * AddNewRowToEntity supplies the index of each new row, and the F_BHR_Cancel button closes the
 * form.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品赠送明细报表字段说明
    /// </summary>
    [Description("食品赠送明细报表字段说明")]
    public class FoodFreeDesc : AbstractDynamicFormPlugIn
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
        /// Grid rows appear in the order of the calls below. To describe another column, add a row
        /// with AddNewRowToEntity, set both fields at the returned index, and keep the code before
        /// EndIniti.
        /// </summary>
        private void GetFiledDesc()
        {
            #region 给表格赋值
            String entryKey = "";
            entryKey = "F_JALMEREN_BaseTable";
            // BeginIniti opens an initialization span that EndIniti closes after the last row; all
            // row creation and SetValue calls happen inside it.
            this.View.Model.BeginIniti();
            // Clearing first means each load starts from an empty grid instead of appending a
            // second copy of the rows.
            this.View.Model.DeleteEntryData(entryKey);
            int rowIndex = AddNewRowToEntity(entryKey);
            // The column name is loaded through ResManager, wrapped in a LocaleValue for the
            // user's LCID and cast back to a plain string. The description beside it is set
            // exactly as written.
            string fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000531", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);

            // The food rows give both number and name, and the department rows are described as
            // the food's department code and name.
            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("食品编号", "016054000000565", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编号", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000566", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("食品大类", "016054000000579", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("部门编码", "016054000000568", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门编码", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("部门名称", "016054000000569", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000532", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // The business date is described as the start date of the register clearing, not the
            // order or gift time.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000534", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // The bill number example 00028 shows that leading zeros are part of the number.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000536", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000537", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000538", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000539", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // The room/table name is described as the name of the room area the customer used.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("食品销售均价", "016054000000580", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // Average price is order amount divided by order quantity; for example, an order
            // amount of 60 over a quantity of 3 gives 20.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=下单金额/下单数量", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("下单员工编码", "016054000000581", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // Order employee code, name and time describe who placed the food order and when; the
            // gift rows below mirror them for who gave the food away.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单的员工编码", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("下单员工名称", "016054000000582", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单的员工名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("下单时间", "016054000000583", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单时间", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送员工编码", "016054000000584", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送的员工编码", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送员工名称", "016054000000585", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送的员工名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送时间", "016054000000586", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送时间", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("下单与赠送时间差", "016054000000587", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            // The time difference row describes the gap between the order time and the gift time
            // rows above it.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "下单与赠送时间差", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送原因", "016054000000588", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送原因", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送数量", "016054000000589", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送数量", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            // Gift quantity and gift amount are the last rows, so they show at the bottom of the
            // grid.
            fieldDesc = (string)new LocaleValue(ResManager.LoadKDString("赠送金额", "016054000000590", SubSystemType.KDH), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldDesc, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送金额", rowIndex);

            // Closes the span opened by BeginIniti. UpdateView then refreshes F_JALMEREN_BaseTable
            // so the new rows appear.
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
            // Appends a row and returns its zero-based index as row count minus one; for example,
            // the first call on a cleared grid gives count 1 and index 0. This relies on
            // CreateNewEntryRow adding the row at the end.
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
            // The key is compared ignoring case, so "f_bhr_cancel" also closes the form; any other
            // button gets only the base handling.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                //关闭窗口
                this.View.Close();
            }
        }
    }
}
