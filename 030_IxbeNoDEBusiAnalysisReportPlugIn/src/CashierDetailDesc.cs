/*
 * Fills a field-description form for the cashier detail report. When the form loads, a two-column
 * entry is emptied and refilled with 22 rows, each pairing a localized column label with a fixed
 * Chinese explanation of that report column. OnLoad hands off to GetFiledDesc, which wraps the
 * whole rebuild in BeginIniti/EndIniti. For each row it takes the row's index from
 * AddNewRowToEntity and writes both columns at that index, then refreshes only that entry on the
 * view. The one other handler closes the form when the cancel button is clicked.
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
    /// The plug-in keeps no fields of its own, so every load rebuilds the list purely from the
    /// literals in GetFiledDesc.
    /// </summary>
    [Description("收银员明细报表字段说明")]
    public class CashierDetailDesc : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 表单加载，重新加载数据，如果是在界面插件生命周期，事件顺序在[初始化表单（OnInitialize）]后
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            // The base load handling runs first, and only then is the description entry rebuilt.
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// Rebuilds the F_JALMEREN_BaseTable entry from scratch on every load. Row order here is the
        /// order shown to the user, so insert new columns where they should appear.
        /// </summary>
        private void GetFiledDesc()
        {

            // The delete, every row append and the final UpdateView all use this key. The two
            // value fields F_JALMEREN_FieldName1 and F_JALMEREN_Desc1 are written by row index on
            // rows of this same entry.
            string entryKey = "";
            entryKey = "F_JALMEREN_BaseTable";
            // New rows have to be added before the EndIniti and UpdateView calls at the end,
            // because those calls come only once and close the rebuild.
            this.View.Model.BeginIniti();
            // Clears whatever rows the entry already holds, so the 22 rows added below form the
            // whole list instead of being appended after older ones.
            this.View.Model.DeleteEntryData(entryKey);
            // Each row uses the same three steps: append a row and take its index, set the label,
            // then set the explanation at that same index. On the cleared entry the first append
            // yields index 0.
            int entryInd = AddNewRowToEntity(entryKey);
            // The label goes through ResManager.LoadKDString under the MF subsystem and is wrapped
            // in a LocaleValue for the current user's LCID before becoming a string. The
            // explanation on the following line is a plain literal and is not looked up.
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
            // The business date is explained as the start date of the till clearing, which keeps
            // it apart from the checkout time that has its own row further down.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("时段", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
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
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("工作站编号", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银工作站", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("账单金额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // The bill amount text states the identity food + service + room charge − discount,
            // which also equals the settlement-method total in the last row. For example, 80 + 8 +
            // 20 − 8 gives 100 in both places.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单金额之和（账单金额=食品费+服务费+房费-优惠金额=结算方式合计）", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("实收金额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单实收金额之和", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单找赎金额之和", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("收入净额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // Net income is explained as received minus change. For example, 120 received with 20
            // in change gives 100 net, using the two rows just above as its terms.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收入净额=实收金额-找赎", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("现金净额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // Cash net counts only settlement methods whose category is cash, so with card or
            // coupon payments in a bill it can be lower than net income.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "现金净额等于所有现金支付方式金额之和（现金支付方式参考结算方式页面，结算方式类别为现金则是现金支付）", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("发票金额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单发票金额之和", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("营收金额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            // The revenue and non-revenue rows split the settlement methods by whether they count
            // as revenue. Bank POS and cash are given as revenue examples, and the coupon types as
            // non-revenue ones.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "为营收结算方式的金额相加，如银联POS、现金支付等", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("非营收金额", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "为非营收结算方式的金额相加，如优惠券、微信券等", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单结算方式", entryInd);

            entryInd = AddNewRowToEntity(entryKey);
            FieldName = Convert.ToString(new LocaleValue(ResManager.LoadKDString("结算方式合计", "016054000000442", SubSystemType.MF), base.Context.UserLocale.LCID));
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, entryInd);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各结算方式之和", entryInd);

            // Initialisation ends only after the last row is filled. The view refresh is then
            // limited to this one entry so the rebuilt rows are shown.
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
            // The new row's index is taken as the row count minus one, so it is treated as the
            // last row. With 3 rows already present, the count becomes 4 and 3 is returned.
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 单据页面关闭
        /// </summary>
        /// <param name="e"></param>

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // Only the button keyed F_BHR_Cancel, compared without regard to case, closes the
            // form. Any other button key gets just the base handling.
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }

    }
}
