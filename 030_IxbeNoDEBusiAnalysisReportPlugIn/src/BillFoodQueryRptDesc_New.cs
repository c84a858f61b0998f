/*
 * When the form loads, fills the entry grid F_BillFoodQueryRptDesc_BaseTable with 21 rows, each
 * pairing a caption of the bill food detail query with a short explanation. It also closes the
 * form when F_BHR_Cancel is clicked. OnLoad calls GetFiledDesc, which clears the grid inside a
 * BeginIniti/EndIniti bracket, adds each row through AddNewRowToEntity, fills the row with two
 * SetValue calls, and then refreshes the grid. Row order on screen follows the order of the blocks
 * in GetFiledDesc.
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
    [Description("账单食品明细查询字段说明（新）")]
    public class BillFoodQueryRptDesc_New : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Load handler: runs the base load first and then rebuilds the description grid.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The grid is emptied before rows are added, so each call leaves the same 21 rows
            // rather than appending more.
            GetFiledDesc();
        }

        /// <summary>
        /// 获取字段说明数据
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";

            // Grid key shared by DeleteEntryData, AddNewRowToEntity and UpdateView below.
            entryKey = "F_BillFoodQueryRptDesc_BaseTable";

            // Initialisation bracket closed by EndIniti. The deletion and all value writes below
            // run inside it.
            this.View.Model.BeginIniti();

            // 删除已经有的数据
            this.View.Model.DeleteEntryData(entryKey);

            // The first row appended to the emptied grid gets index 0.
            int index = AddNewRowToEntity(entryKey);

            // Only the caption is passed through LoadKDString; the explanation written to
            // F_JALMEREN_Desc1 is a literal string. Every caption uses the same resource id.
            string fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("组织", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", index);

            // Each block appends a row at the end and reuses index for it, so the indexes run 1,
            // 2, 3 and so on. Adding or removing a block shifts every later row.
            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("营业日期", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("班次", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业班次", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("账单编号", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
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
            // The gift quantity row comes directly after the ordered quantity row, and the
            // cancellation rows follow it.
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("赠送数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送数量", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("取消数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", index);

            index = AddNewRowToEntity(entryKey);
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("取消原因", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消原因", index);
            
            index = AddNewRowToEntity(entryKey);
            // The explanation states that this amount is the sum of the original-price food
            // charges of the corresponding bill.
            fieldName = System.Convert.ToString(Kingdee.BOS.Resource.ResManager.LoadKDString("原价食品金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, index);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单原价食品费之和", index);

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
            // Last row written; its index is 20, one less than the final count of 21.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "操作员工名称", index);

            // Closes the bracket opened by BeginIniti after the last row is filled.
            this.View.Model.EndIniti();
            // Refreshes just this grid so the model rows appear on screen.
            this.View.UpdateView(entryKey);
        }

        /// <summary>
        /// Appends an empty row and returns its zero-based index as row count minus one. For
        /// example, with 4 rows after the call it returns 3. The result is right only while the new
        /// row is placed last.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey)
            - 1;
        }
        /// <summary>
        /// Base click handling runs first. The form then closes only for the key F_BHR_Cancel,
        /// compared without regard to case.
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
