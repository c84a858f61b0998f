/*
 * When the form loads, fills the entry grid F_BillFoodQueryRptDesc_BaseTable with one row for each
 * column of the bill food detail query, pairing a caption with a short explanation. It also closes
 * the form when the F_BHR_Cancel button is clicked. OnLoad calls GetFiledDesc, which clears the
 * grid inside a BeginIniti/EndIniti bracket. It then appends 24 rows through AddNewRowToEntity,
 * writes a caption and an explanation into each, and refreshes the grid. The order of the blocks
 * in GetFiledDesc is the order the rows appear on screen.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 账单食品明细查询字段说明。客户端插件
    /// </summary>
    [Description("账单食品明细查询字段说明")]
    public class BillFoodQueryRptDesc : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Load handler: runs the base load first and then rebuilds the description grid.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Because GetFiledDesc deletes the existing rows before adding new ones, each run
            // leaves exactly the same 24 rows and never appends duplicates.
            GetFiledDesc();
        }

        /// <summary>
        /// 获取字段说明数据
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";

            // Key of the entry grid that every call below targets: DeleteEntryData,
            // AddNewRowToEntity and UpdateView all receive it.
            entryKey = "F_BillFoodQueryRptDesc_BaseTable";

            // Opens an initialisation bracket that EndIniti closes. The clearing and every
            // SetValue call below happen inside it.
            this.View.Model.BeginIniti();

            // 删除已经有的数据
            this.View.Model.DeleteEntryData(entryKey);

            // Index of the first new row. On the cleared grid AddNewRowToEntity returns count 1
            // minus 1, which is 0.
            int index = AddNewRowToEntity(entryKey);

            // Only the field name goes through LoadKDString. The description in F_JALMEREN_Desc1 is
            // passed as a literal and is not localised. Every row reuses the same resource id.
            string fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("组织", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            // The caption goes into F_JALMEREN_FieldName1 and the explanation into
            // F_JALMEREN_Desc1 of the same row. Every block below repeats this pattern: new row,
            // caption, explanation.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", index);

            // Rows are appended at the end, so index advances 1, 2, 3 and so on in step with these
            // blocks. Inserting a block here shifts every later row down by one.
            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("营业日期", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("更次", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业班次", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("账单编号", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            // The number 00028 in this explanation is only display text; nothing in this method
            // reads or checks bill numbers.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("账单状态", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单在实际操作中的节点状态", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("楼层编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("楼层名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("房台编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("房台名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("食品编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("食品名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("口味", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品口味", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("下单数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", index);

            index = AddNewRowToEntity(entryKey);
            // The caption 招待数量 is explained as the complimentary (赠送) quantity of the food item.
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("招待数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）数量", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("取消数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("取消原因", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消原因", index);

            index = AddNewRowToEntity(entryKey);
            // Amount rows follow the quantity rows. This one, and the three tax rows after it,
            // describe money columns of the query.
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("销售金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售金额", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("结账时间", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结账时间", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("开台时间", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "开台时间", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("操作员工编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "操作员工编码", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("操作员工名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "操作员工名称", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("税率", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品税率", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("税额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品扣税金额", index);

            // Last row written, so its index is 23, one less than the final row count of 24.
            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("不含税销售金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品税后销售金额", index);

            // Closes the bracket opened by BeginIniti. It must follow the last SetValue so that
            // every row is written inside the bracket.
            this.View.Model.EndIniti();
            // Refreshes only the grid control, so the rows written to the model become visible on
            // screen.
            this.View.UpdateView(entryKey);
        }

        /// <summary>
        /// Appends one empty row to the named grid and returns its zero-based index, computed as
        /// row count minus one. For example, after the third call on an emptied grid the count is 3
        /// and the result is 2. The index is right only while CreateNewEntryRow places the new row
        /// last.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey)
            - 1;
        }
        /// <summary>
        /// Runs the base click handling, then closes the form when the key is F_BHR_Cancel. The
        /// comparison ignores case, so f_bhr_cancel also matches. Any other button gets only the
        /// base handling.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }
}
