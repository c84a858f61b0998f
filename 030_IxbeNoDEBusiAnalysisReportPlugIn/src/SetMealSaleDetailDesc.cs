/*
 * Fills a modal description form for the set-meal sales detail report with one grid row per report
 * column, holding the column's localized caption and a plain-text explanation. On load,
 * GetFiledDesc clears the F_JALMEREN_BaseTable entry, then repeatedly calls AddNewRowToEntity to
 * append a row and get its index, and writes the name and description at that index. The writes
 * sit between BeginIniti and EndIniti, after which only that entry's grid is refreshed. The cancel
 * button closes the form through ButtonClick; no other button key is acted on here.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("套餐销售明细报表字段说明")]
    public class SetMealSaleDetailDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The base handler runs before the rows are written. Because GetFiledDesc deletes the
        /// entry first, each load rebuilds the same rows rather than adding to old ones.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GetFiledDesc();

        }

        /// <summary>
        /// Rows appear in the order they are added here. Each row gets the localized column name in
        /// F_JALMEREN_FieldName1 and a plain description in F_JALMEREN_Desc1. To add a column, append another
        /// add-row block before EndIniti.
        /// </summary>
        private void GetFiledDesc()
        {
            // The empty initial value is overwritten on the next line; only the base-tab entry is
            // filled by this method.
            string entryEntityKey = "";
            //字段说明-基本页签
            entryEntityKey = "F_JALMEREN_BaseTable";
            // 为单据体设置数据 
            View.Model.BeginIniti();
            // Clearing first makes the row count start at 0, so the first AddNewRowToEntity
            // returns 0 and a repeated load does not duplicate rows.
            View.Model.DeleteEntryData(entryEntityKey);//删除幕布上的单据体数据 
            // rowIndex is reassigned before every pair of SetValue calls. Reusing an old index
            // would overwrite the previous row's text instead of filling the new one.
            int rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // LoadKDString takes the Chinese text as its default, a resource id and the REPORT
            // subsystem. Its result is wrapped in a LocaleValue for the user's LCID and cast back
            // to a plain string for the name field.
            string locales = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // The description is a literal that does not go through the resource lookup, so it
            // shows the same text in every locale.
            View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // This is the second row, at index 1 after the clear; in general, the k-th block
            // counting from 0 fills grid row k.
            locales = (string)new LocaleValue(ResManager.LoadKDString("食品编码", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("食品部门", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品部门", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("食品类别", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("食品组别", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品分组", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // Business date row; its description ties it to the start date of the till-clearing
            // period.
            locales = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // Meal-period row, for example lunch, afternoon or evening service as listed in its
            // text.
            locales = (string)new LocaleValue(ResManager.LoadKDString("时段", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "就餐时段，如午市、下午和晚市等", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // The bill-number example in the text is for display only; nothing here formats or
            // checks numbers.
            locales = (string)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // Floor and room rows come in code-then-name pairs, as do the ordering-staff rows
            // below.
            locales = (string)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("下单员工编码", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "下单员工编码", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("下单员工名称", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "下单员工名称", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("操作时间", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单时间", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // This row pairs with the operation-time row above: it describes just the hour of the
            // order time, so a 14:35 order would read as 14.
            locales = (string)new LocaleValue(ResManager.LoadKDString("操作钟点", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单时间对应的钟点数", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // From here the quantity and amount rows pair up: ordered, cancelled, sold and
            // complimentary, then offer, net and discount figures, with each formula quoted in its
            // description.
            locales = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额之和", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品的取消数量", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量之和", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("取消理由", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "取消理由", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // Worked example of this formula: 10 ordered and 2 cancelled give 8 sold.
            View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // For example, 500 ordered minus 100 cancelled gives a sales amount of 400.
            View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("招待数量", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // Complimentary (gift) quantity; it is subtracted again in the net-quantity formula
            // below.
            View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）数量", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("招待金额", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）金额", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("招待理由", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品招待理由", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("优惠名称", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠名称", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // The offer amount is subtracted only in the net amount, not in the net quantity.
            locales = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("净售数量", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // With 10 ordered, 2 cancelled and 1 complimentary, net quantity is 10 - 2 - 1 = 7.
            View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-招待数量", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("净售金额", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // For example, 500 - 100 cancelled - 50 complimentary - 20 offer = 330 net amount.
            View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-招待金额-优惠金额", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("平均单价", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // This uses sales figures, not net ones: 400 / 8 = 50 per unit with the numbers above.
            View.Model.SetValue("F_JALMEREN_Desc1", "平均单价=销售金额/销售数量", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("食品净售均价", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // This uses the net figures instead: 330 / 7 ≈ 47.14 per unit.
            View.Model.SetValue("F_JALMEREN_Desc1", "净售平均单价=净售金额/净售数量", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("折扣金额", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // Discount is measured from the net amount. With the figures above, an 80% rate on 330
            // leaves 264 after discount, so the discount amount is 330 - 264 = 66.
            View.Model.SetValue("F_JALMEREN_Desc1", "打折扣除金额，例如：食品费100元，打8折，那么折扣金额为20元，折后金额为80元。折扣金额=净售金额-折后金额", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            locales = (string)new LocaleValue(ResManager.LoadKDString("折后金额", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            // This row pairs with the previous one: net amount = discount amount + after-discount
            // amount.
            View.Model.SetValue("F_JALMEREN_Desc1", "食品打折后的金额", rowIndex);//字段描述
            //新增一行
            rowIndex = AddNewRowToEntity(entryEntityKey);//新增行并返回行号
            // This is the last block. With the 36 blocks in this method, it fills index 35.
            locales = (string)new LocaleValue(ResManager.LoadKDString("主订单编码", "016054000000442", SubSystemType.REPORT), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", locales, rowIndex); //字段名称
            View.Model.SetValue("F_JALMEREN_Desc1", "套餐主订单编码", rowIndex);//字段描述

            // This closes the block opened before the delete. All 36 rows are written inside it,
            // and it is called before the grid refresh.
            View.Model.EndIniti();
            // Refreshes only the F_JALMEREN_BaseTable grid so the rows written to the model are
            // shown; other controls are not redrawn here.
            View.UpdateView(entryEntityKey);
        }

        /// <summary>
        /// 新增行
        /// </summary>
        /// <param name="entryKey">单据体ID</param>
        /// <returns>新增行的行号</returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            // This relies on the new row being appended at the end, so count minus 1 is its
            // zero-based index; for example, a count of 3 after the call returns 2.
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // Base handling runs first; only the cancel key gets extra handling here.
            base.ButtonClick(e);

            // 取消按钮：关闭窗口
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                // The key check ignores case, so F_BHR_CANCEL or f_bhr_cancel also closes the
                // form. Any other button is left to the base handler.
                this.View.Close();
            }
        }

    }
}
