/*
 * Fills a description form's grid with 24 rows, one per column of the employee sales detail
 * report, each pairing a localized caption with a plain-text meaning. OnLoad calls GetFiledDesc,
 * which clears the F_JALMEREN_BaseTable entry, appends rows one at a time through
 * AddNewRowToEntity, and writes the caption and description at the index each append returns. Rows
 * appear in block order: identifiers and location first, then food classification, then
 * quantities, amounts and a single commission row. A button keyed F_BHR_Cancel closes the form.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 员工销售明细报表字段说明插件
    /// </summary>
    [Description("员工销售明细报表字段说明")]
    public class EmployeeSalesDetailDesc_New : AbstractDynamicFormPlugIn
    {
        //初始化

        public override void OnLoad(EventArgs e)
        {
            // The base load runs first so the view and model exist before the grid is filled.
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// 创建基础表体数据
        /// </summary>
        private void GetFiledDesc()
        {
            // One key names the grid for clearing, appending and refreshing, so all steps act on
            // the same entry.
            string tableKey = "";
            tableKey = "F_JALMEREN_BaseTable";
            // Every row creation and SetValue call sits between BeginIniti and EndIniti; any added
            // blocks belong inside this pair.
            this.View.Model.BeginIniti();
            // Clearing first makes the first append return index 0 and leaves exactly the 24 rows
            // added below.
            this.View.Model.DeleteEntryData(tableKey);

            //组织
            int entryRow = AddNewRowToEntity(tableKey);
            // Captions come from LoadKDString, are wrapped in a LocaleValue for the current user's
            // LCID and are cast to string before going into F_JALMEREN_FieldName1.
            // F_JALMEREN_Desc1 gets a literal string that is not localized.
            string org = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", org, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", entryRow);

            //员工编码
            entryRow = AddNewRowToEntity(tableKey);
            // Every block reassigns entryRow from a fresh append before its SetValue calls;
            // reusing the old index would overwrite the previous row.
            string empNo = (string)new LocaleValue(ResManager.LoadKDString("员工编码", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", empNo, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工编码", entryRow);

            //员工名称
            entryRow = AddNewRowToEntity(tableKey);
            string empName = (string)new LocaleValue(ResManager.LoadKDString("员工名称", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", empName, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工名称", entryRow);

            //部门编码
            entryRow = AddNewRowToEntity(tableKey);
            string deptNo = (string)new LocaleValue(ResManager.LoadKDString("部门编码", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", deptNo, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的所属部门编码", entryRow);

            //部门名称
            entryRow = AddNewRowToEntity(tableKey);
            string deptName = (string)new LocaleValue(ResManager.LoadKDString("部门名称", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", deptName, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工所属的部门名称", entryRow);

            //营业日期
            entryRow = AddNewRowToEntity(tableKey);
            string docDate = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", docDate, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", entryRow);

            //市段
            entryRow = AddNewRowToEntity(tableKey);
            // The caption here is 市段, and its description names lunch and dinner service (午市, 晚市)
            // as examples of the meal period.
            string mealType = (string)new LocaleValue(ResManager.LoadKDString("市段", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", mealType, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "就餐时段，如午市、晚市等", entryRow);

            //账单编号
            entryRow = AddNewRowToEntity(tableKey);
            string billNo = (string)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", billNo, entryRow);
            // The example 00028 in the text shows bill numbers written with leading zeros.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", entryRow);

            //楼层编码
            entryRow = AddNewRowToEntity(tableKey);
            string floorNo = (string)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", floorNo, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", entryRow);

            //楼层名称
            entryRow = AddNewRowToEntity(tableKey);
            string floorName = (string)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", floorName, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", entryRow);

            //房台编码
            entryRow = AddNewRowToEntity(tableKey);
            string tableNo = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", tableNo, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", entryRow);

            //房台名称
            entryRow = AddNewRowToEntity(tableKey);
            string tableName = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", tableName, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", entryRow);

            //食品编码
            entryRow = AddNewRowToEntity(tableKey);
            string foodNo = (string)new LocaleValue(ResManager.LoadKDString("食品编码", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", foodNo, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", entryRow);

            //食品名称
            entryRow = AddNewRowToEntity(tableKey);
            string foodName = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", foodName, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", entryRow);

            //食品部门
            entryRow = AddNewRowToEntity(tableKey);
            string foodDept = (string)new LocaleValue(ResManager.LoadKDString("食品部门", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", foodDept, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门", entryRow);

            //食品大类
            entryRow = AddNewRowToEntity(tableKey);
            // Food classification has two levels here, 大类 and 小类, each with a caption identical to
            // its description.
            string foodParent = (string)new LocaleValue(ResManager.LoadKDString("食品大类", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", foodParent, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", entryRow);

            //食品小类
            entryRow = AddNewRowToEntity(tableKey);
            string foodGroup = (string)new LocaleValue(ResManager.LoadKDString("食品小类", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", foodGroup, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品小类", entryRow);

            //下单数量
            entryRow = AddNewRowToEntity(tableKey);
            // Quantities come as a group (ordered, cancelled, then the derived sales quantity),
            // and the amounts that follow use the same pattern.
            string orderQty = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", orderQty, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", entryRow);

            //取消数量
            entryRow = AddNewRowToEntity(tableKey);
            string cancelQty = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", cancelQty, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", entryRow);

            //销售数量
            entryRow = AddNewRowToEntity(tableKey);
            string saleQty = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", saleQty, entryRow);
            // Sales quantity is described as ordered minus cancelled, so 10 - 2 = 8; the row only
            // shows the rule as text and computes nothing.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", entryRow);

            //下单金额
            entryRow = AddNewRowToEntity(tableKey);
            string orderAmt = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", orderAmt, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额", entryRow);

            //取消金额
            entryRow = AddNewRowToEntity(tableKey);
            string cancelAmt = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", cancelAmt, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额", entryRow);

            //销售金额
            entryRow = AddNewRowToEntity(tableKey);
            string saleAmt = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", saleAmt, entryRow);
            // Sales amount follows the same rule on money, so 300 ordered and 50 cancelled gives
            // 250.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", entryRow);

            //提成金额
            entryRow = AddNewRowToEntity(tableKey);
            string salerProAmt = (string)new LocaleValue(ResManager.LoadKDString("提成金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", salerProAmt, entryRow);
            // A single commission row closes the list, with no split by gifted items.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的提成金额", entryRow);

            // EndIniti must come after the last SetValue so all 24 rows are written inside the
            // initialization.
            this.View.Model.EndIniti();
            // The grid is refreshed once, after all rows exist; the last row has index 23.
            this.View.UpdateView(tableKey);
        }

        /// <summary>
        /// 在原分录最后一行添加数据
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // Appends a row to the named entry; the return value below assumes the new row lands
            // at the end.
            this.View.Model.CreateNewEntryRow(entryKey);
            // Returns row count minus one as the new row's index, so 5 rows after the append gives
            // index 4.
            return (this.View.Model.GetEntryRowCount(entryKey) - 1);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // Base click handling runs first. Then only a key matching F_BHR_Cancel, compared
            // without regard to case, closes the view; every other key passes through untouched.
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                // Closing is the only action; the grid's contents are neither saved nor returned
                // here.
                this.View.Close();
            }
        }
    }
}
