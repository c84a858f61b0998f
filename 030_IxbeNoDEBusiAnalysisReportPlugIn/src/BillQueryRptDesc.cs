/*
 * Fills a field-description grid for the bill-query report when the form loads. GetFiledDesc
 * clears the F_BillQueryRptDesc_BaseTable entry, then appends one row per report column. Each row
 * gets a localized column name in F_JALMEREN_FieldName1 and an explanation in F_JALMEREN_Desc1,
 * and AddNewRowToEntity supplies the index of each new row. A cancel button closes the form.
 */
using System.ComponentModel;

using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Util;

using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using System;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Its only content is the fixed list written on load, and the only button it handles closes
    /// it.
    /// </summary>
    [Description("账单查询字段说明")]
    public class BillQueryRptDesc : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            // The base load runs first, and then the grid is filled.
            base.OnLoad(e);

            this.GetFiledDesc();
        }

        /// <summary>
        /// 获取字段信息并填写进分录
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";
            // Every row goes into this one entry; the key must match the form's entry for the
            // writes to land.
            entryKey = "F_BillQueryRptDesc_BaseTable";

            // Row creation and all value writes happen between BeginIniti and EndIniti, and the
            // grid is refreshed only after EndIniti.
            this.View.Model.BeginIniti();

            // Existing rows are removed first, so running this again rebuilds the list instead of
            // adding a second copy.
            this.View.Model.DeleteEntryData(entryKey);

            // Each block appends a row and fills it through the returned index, so the grid order
            // is the order of these blocks: organisation is index 0, business date 1, shift 2,
            // bill number 3, and so on.
            int rowIndex = this.AddNewRowToEntity(entryKey);
            // The column name comes from ResManager and is turned into a string for the user's
            // LCID through LocaleValue. The description beside it is a plain literal, so it reads
            // the same in every locale.
            string textValue = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000531", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            // FieldName1 takes the column caption and Desc1 its explanation, both on the row just
            // added.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000532", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The business date is described as the start date of the till clearing, not the
            // checkout time, which has its own row further down.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("更次", "016054000000533", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The shift row is explained as the business shift the bill falls in.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业班次", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000534", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("账单状态", "016054000000535", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The bill status row refers to the bill's current step in the ordering workflow.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单在实际操作中的节点状态", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000536", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // Floor and room-table codes and names come in code-then-name pairs, matching the
            // report's column order.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000537", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000538", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000539", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The room-table name is described as the room or area the guest used.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000540", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The headcount row counts the guests on the bill.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", rowIndex);


            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("食品净售金额", "016054000000541", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // Net food sales is described as the dish amount.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "菜品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("食品进位差", "016054000000542", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The rounding-difference row defines food rounding difference as food fee minus net
            // food sales; a food fee of 100.05 against net sales of 100.00 gives 0.05.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品费进位差=食品费-食品净售金额", rowIndex);


            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("食品费", "016054000000543", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The food fee is described as the sum of the bill's food fees at original price,
            // which is the minuend of the rounding difference above.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单原价食品费之和", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000544", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The service fee is the sum of the bill's service charges.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单服务费之和", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("折扣价", "016054000000545", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The discount row defines the discount amount as waived amount plus discount amount;
            // 5 waived plus 10 discounted gives 15.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "优惠金额=减免金额+折扣金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("单折扣", "016054000000546", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "打折折扣", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("折扣率(%)", "016054000000547", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The single-discount and discount-rate rows both describe the discount applied; the
            // rate column is in percent.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "折扣率", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("账单金额", "016054000000548", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The bill amount is what the guest actually paid, after the discounts above.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "客户实际消费的账单金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("发票金额", "016054000000549", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The invoice amount is the amount the invoice was issued for, which can be read
            // separately from the bill amount.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "发票开具金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("结账时间", "016054000000550", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结账时间", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("收银员编码", "016054000000551", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // Cashier code and name are a code-then-name pair like floor and room.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银员编码", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("收银员名称", "016054000000552", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银员名称", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("开台时间", "016054000000553", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "开台时间", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("工作站编号", "016054000000554", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The workstation row names the cashier terminal that settled the bill.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银工作站", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("是否已清机", "016054000000555", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The cleared flag tells whether the bill has been through till clearing, which ties
            // to the business date described earlier.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "该账单是否已清机", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("不含税食品费", "016054000000556", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            // The last three rows describe the tax-exclusive food fee, service fee and bill
            // amount, each the after-tax counterpart of a column above.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "税后食品费", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("不含税服务费", "016054000000557", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "税后服务费", rowIndex);

            rowIndex = this.AddNewRowToEntity(entryKey);
            textValue = (string)new LocaleValue(ResManager.LoadKDString("不含税账单金额", "016054000000558", Kingdee.BOS.Resource.SubSystemType.DE), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", textValue, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "税后账单金额", rowIndex);

            // EndIniti closes the batch opened earlier, and UpdateView then redraws just this
            // entry so the rebuilt rows appear.
            this.View.Model.EndIniti();

            this.View.UpdateView(entryKey);
        }

        /// <summary>
        /// Appends a row and returns its index as the new row count minus one; on the emptied entry
        /// the first call returns 0 and the next returns 1.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;

        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            // The key is matched ignoring case, so F_BHR_CANCEL also closes the form; base
            // handling runs first for every button.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }



    }
}
