/*
 * Fills a field-description form for the cashier detail report with 20 rows, each pairing a
 * localized column label with a fixed Chinese explanation. OnLoad calls GetFiledDesc. GetFiledDesc
 * clears the F_JALMEREN_BaseTable entry inside a BeginIniti/EndIniti bracket, appends rows through
 * AddNewRowToEntity and writes label and explanation at each returned index. It then refreshes
 * that single entry on the view. A button handler closes the form when the cancel button is
 * clicked.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// The class holds no state between calls, so the list shown always comes from the literals in
    /// GetFiledDesc at load time.
    /// </summary>
    [Description("收银员明细报表字段说明")]
    public class CashierDetailDesc_New : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 表单加载，重新加载数据，如果是在界面插件生命周期，事件顺序在[初始化表单（OnInitialize）]后
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            // The base load handling runs before the entry is rebuilt.
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// Rebuilds the F_JALMEREN_BaseTable entry on every load. Row order is the display order, so
        /// keep it in step with the report's column order.
        /// </summary>
        private void GetFiledDesc()
        {

            // The entry key is shared by the delete, every AddNewRowToEntity call and UpdateView.
            // The F_JALMEREN_FieldName1 and F_JALMEREN_Desc1 fields are written on rows of this
            // entry by index.
            string entryKey = "";
            entryKey = "F_JALMEREN_BaseTable";
            // Every row insertion must stay between this BeginIniti and the EndIniti call at the
            // end, which runs once, after the last row.
            this.View.Model.BeginIniti();
            // Emptying the entry first means a reload does not leave older rows ahead of the 20
            // written here.
            this.View.Model.DeleteEntryData(entryKey);
            // The pattern repeats for each row: append, take the new index, write the label
            // column, then the explanation column at that index. The first row lands at index 0
            // because the entry was just cleared.
            int entryInd = AddNewRowToEntity(entryKey);
            // Only the label is localized, through ResManager.LoadKDString with the MF subsystem
            // and a LocaleValue for the user's LCID, then converted to a string. The explanation
            // is set as a literal.
            string FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("收银员编码", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银员编码", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("收银员名称", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银员名称", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // The business date is explained as the start date of the till clearing, apart from
            // the checkout time listed later.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("市段", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "就餐时段，如午市、晚市等", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("结账时间", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结账时间", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("工作站", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银工作站", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // The checkout amount text gives the identity food + service + room charge − discount
            // = settlement-method total. For example, 80 + 8 + 20 − 8 = 100, matching the total in
            // the final row.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单金额之和（账单金额=食品费+服务费+房费-优惠金额=结算方式合计）", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("客付金额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // The customer-paid amount is described as the sum over bills of what the customer
            // handed over, before change is taken off in the next row.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单客付金额之和", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单找赎金额之和", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单开票金额之和", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("收入净额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // The net income text gives received minus change. For example, 120 paid with 20 in
            // change gives 100.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收入净额=实收金额-找赎", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("现金净额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // Cash net sums only settlement methods whose category is cash, so bills paid partly
            // by other methods contribute only their cash part.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "现金净额等于所有现金支付方式金额之和（现金支付方式参考结算方式页面，结算方式类别为现金则是现金支付）", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单结算方式", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("结算方式合计", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各结算方式之和", entryInd);

            // Initialisation is closed after the last row, and only this entry is refreshed on the
            // view so the rebuilt list appears.
            this.View.Model.EndIniti();
            this.View.UpdateView(entryKey);
        }

        /// <summary>
        /// 增加新的行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // The index returned is row count minus one, the position of the row just appended
            // when it goes at the end. For example, with 5 rows present the count becomes 6 and 5
            // is returned.
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 单据页面关闭
        /// </summary>
        /// <param name="e"></param>

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The key is compared to F_BHR_Cancel ignoring case. A match closes the form, and any
            // other button gets only the base handling.
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }

    }
}
