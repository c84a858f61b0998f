/*
 * Fills a description form's grid with one row per column of the employee sales detail report.
 * Each row pairs a localized column caption with a plain-text explanation of what the column
 * holds. OnLoad triggers GetFiledDesc, which clears the grid, appends rows through
 * AddNewRowToEntity in a fixed order, sets the two text fields on each new row and then refreshes
 * the grid once. Row indexes come from the entry's row count right after each append, so the
 * on-screen order is exactly the order of the blocks in GetFiledDesc. A button whose key matches
 * F_BHR_Cancel closes the form.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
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
    public class EmployeeSalesDetailDesc : AbstractDynamicFormPlugIn
    {
        //初始化

        public override void OnLoad(EventArgs e)
        {
            // The base handler runs first so the view and its model are ready before the grid is
            // filled from them.
            base.OnLoad(e);
            // Every load rebuilds the grid from the captions and texts written in GetFiledDesc; no
            // row data is read from elsewhere.
            GetFiledDesc();
        }

        /// <summary>
        /// 创建基础表体数据
        /// </summary>
        private void GetFiledDesc()
        {
            // One key, held in tableKey, is used for clearing, row creation and the final refresh,
            // so all of these steps act on the same grid.
            string tableKey = "";
            tableKey = "F_JALMEREN_BaseTable";
            // BeginIniti and EndIniti bracket every row creation and SetValue call below; keep any
            // added rows inside this pair so they are written the same way as the rest.
            this.View.Model.BeginIniti();
            // Clearing first leaves the grid empty, so the first AddNewRowToEntity call returns
            // index 0 and the finished grid holds exactly the 31 rows added below, with nothing
            // left over from earlier content.
            this.View.Model.DeleteEntryData(tableKey);

            //组织
            int entryRow = AddNewRowToEntity(tableKey);
            // Each caption is fetched with LoadKDString, wrapped in a LocaleValue keyed by the
            // current user's LCID and cast back to string for SetValue; every block below repeats
            // this pattern with its own caption.
            string org = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            // F_JALMEREN_FieldName1 holds the localized column caption and F_JALMEREN_Desc1 holds its
            // meaning. The description text itself is passed as a plain literal and is not
            // localized.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", org, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", entryRow);

            //员工编码
            entryRow = AddNewRowToEntity(tableKey);
            // Every block follows the same three steps: append a row, then set the caption, then
            // set the description at the index just returned. The index must be reassigned before
            // the SetValue calls, or they would overwrite the previous row.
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
            // The description ties the business date to the starting date of 清机 rather than to a
            // plain calendar date.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", entryRow);

            //时段
            entryRow = AddNewRowToEntity(tableKey);
            string mealType = (string)new LocaleValue(ResManager.LoadKDString("时段", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", mealType, entryRow);
            // The meal period text gives lunch and dinner service (午市, 晚市) as examples.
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

            //食品类别
            entryRow = AddNewRowToEntity(tableKey);
            string foodParent = (string)new LocaleValue(ResManager.LoadKDString("食品类别", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", foodParent, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", entryRow);

            //食品组别
            entryRow = AddNewRowToEntity(tableKey);
            string foodGroup = (string)new LocaleValue(ResManager.LoadKDString("食品组别", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", foodGroup, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品分组", entryRow);

            //平均单价
            entryRow = AddNewRowToEntity(tableKey);
            string averPrice = (string)new LocaleValue(ResManager.LoadKDString("平均单价", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", averPrice, entryRow);
            // The text defines average price as ordered amount divided by ordered quantity, so 120
            // ordered over 4 units reads as 30. This row only shows the formula as text; no
            // arithmetic happens in this plug-in.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "平均单价=下单金额/下单数量", entryRow);

            //下单数量
            entryRow = AddNewRowToEntity(tableKey);
            string orderQty = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", orderQty, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", entryRow);

            //下单金额
            entryRow = AddNewRowToEntity(tableKey);
            string orderAmt = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", orderAmt, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额", entryRow);

            //取消数量
            entryRow = AddNewRowToEntity(tableKey);
            string cancelQty = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", cancelQty, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", entryRow);

            //取消金额
            entryRow = AddNewRowToEntity(tableKey);
            string cancelAmt = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", cancelAmt, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额", entryRow);

            //销售数量
            entryRow = AddNewRowToEntity(tableKey);
            string saleQty = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", saleQty, entryRow);
            // Sales quantity is described as ordered minus cancelled, so 10 ordered and 2
            // cancelled gives 8.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", entryRow);

            //销售金额
            entryRow = AddNewRowToEntity(tableKey);
            string saleAmt = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", saleAmt, entryRow);
            // Sales amount follows the same rule on money, so 300 ordered and 50 cancelled gives
            // 250.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", entryRow);

            //招待数量
            entryRow = AddNewRowToEntity(tableKey);
            string giftQty = (string)new LocaleValue(ResManager.LoadKDString("招待数量", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", giftQty, entryRow);
            // In both the quantity and amount texts, 招待 is glossed as 赠送, meaning items given
            // free.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）数量", entryRow);

            //招待金额
            entryRow = AddNewRowToEntity(tableKey);
            string giftAmt = (string)new LocaleValue(ResManager.LoadKDString("招待金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", giftAmt, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）金额", entryRow);

            //分项优惠金额
            entryRow = AddNewRowToEntity(tableKey);
            string disAmt = (string)new LocaleValue(ResManager.LoadKDString("分项优惠金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", disAmt, entryRow);
            // The caption says itemized discount (分项优惠金额), while the description just says food
            // discount amount. The discount appears only in the net amount formula below, not in
            // the net quantity one.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", entryRow);

            //净售数量
            entryRow = AddNewRowToEntity(tableKey);
            string netQty = (string)new LocaleValue(ResManager.LoadKDString("净售数量", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", netQty, entryRow);
            // Net quantity subtracts cancelled and gifted quantities from ordered, so 10 - 2 - 1 =
            // 7.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-赠送数量", entryRow);

            //净售金额
            entryRow = AddNewRowToEntity(tableKey);
            string netAmt = (string)new LocaleValue(ResManager.LoadKDString("净售金额", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", netAmt, entryRow);
            // Net amount also subtracts the discount, so 300 - 50 - 20 - 10 = 220.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-赠送金额-优惠金额", entryRow);

            //提成额（含招待）
            entryRow = AddNewRowToEntity(tableKey);
            // Two commission rows close the list: one with gifted items counted (含招待) and one
            // without (不含招待).
            string salerProAmtWithGift = (string)new LocaleValue(ResManager.LoadKDString("提成金额（含招待）", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", salerProAmtWithGift, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的提成金额（含招待）", entryRow);

            //提成额（不含招待）
            entryRow = AddNewRowToEntity(tableKey);
            string salerProAmtNoGift = (string)new LocaleValue(ResManager.LoadKDString("提成金额（不含招待）", "016054000000442", SubSystemType.EXPORT, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", salerProAmtNoGift, entryRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的提成金额（不含招待）", entryRow);

            // EndIniti closes the initialization opened before the rows were built; it must come
            // after the last SetValue so every row is written inside it.
            this.View.Model.EndIniti();
            // UpdateView runs once for the entry after all rows exist, so the grid is redrawn with
            // the finished list, whose last row is index 30.
            this.View.UpdateView(tableKey);
        }

        /// <summary>
        /// 在原分录最后一行添加数据
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // CreateNewEntryRow appends a row to the named entry; the index calculation below
            // relies on the new row being the last one.
            this.View.Model.CreateNewEntryRow(entryKey);
            // The new row's index is the row count minus one. With 3 rows already present, the
            // call makes 4 and returns 3; right after DeleteEntryData, the first call returns 0.
            return  (this.View.Model.GetEntryRowCount(entryKey) - 1);
        }

        /// <summary>
        /// Base handling runs first; after that, only the F_BHR_Cancel key gets extra behavior
        /// here.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // EqualsIgnoreCase lets a key such as f_bhr_cancel match as well; any other key does
            // nothing in this method.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                // Closing the view is the only action taken; this method neither saves nor returns
                // the grid's contents.
                this.View.Close();
            }
        }
    }
}
