/*
 * Fills a help form with tables that explain the columns of a cash-register shift-handover report,
 * then lets the user close the form with a button. On load, up to eight entry tables are handled
 * one after another, and any table the form's metadata does not define is skipped. Each table that
 * exists gets the same steps: enter init mode, delete its rows, append one row per column with a
 * localized caption and a fixed Chinese explanation, leave init mode, and refresh only that grid.
 * The AddNewRowToEntity helper appends a row and returns its zero-based index, which every value
 * write that follows uses.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    ///<summary>
    ///清机交班报表字段说明
    ///</summary> 
    [Description("清机交班报表字段说明")]
    public class ClearMachineFieldDesc : AbstractDynamicFormPlugIn
    {
        //重载OnLoad方法
        public override void OnLoad(EventArgs e)
        {
            // The base handler runs before any rows are added, so the view and its model are ready
            // when GetFiledDesc writes to them.
            base.OnLoad(e);
            // This runs on every load. Each table is cleared before it is filled, so loading the
            // form again rebuilds the same rows and does not add duplicates.
            GetFiledDesc();
        }

        /// <summary>
        /// Fills eight entry tables in a fixed order, each in its own block. A block only touches
        /// its own table and its own column pair, so the blocks do not depend on each other. A
        /// block can be removed or reordered without affecting the others.
        /// </summary>
        private void GetFiledDesc()
        {
            // These three locals are reused by every block. Each block sets strEntryKey, index is
            // overwritten by each appended row, and strFieldName holds only the caption about to
            // be written.
            string strEntryKey = "";
            int index = 0;
            string strFieldName = "";

            // Each table has its own pair of columns: this one uses F_JALMEREN_FieldName1 and
            // F_JALMEREN_Desc1, the next uses suffix 2, and so on up to 8. A row must be written with
            // the suffix that belongs to its table.
            strEntryKey = "F_JALMEREN_BaseTable";
            // GetEntryEntity returns null when the form has no entry with this key. In that case
            // the whole block is skipped, and a layout without this table simply shows no rows for
            // it.
            if (this.View.Model.BusinessInfo.GetEntryEntity(strEntryKey) != null)
            {
                this.View.Model.BeginIniti();//将实体的缓存设置为初始化状态
                // Deleting the existing rows first means the first row appended below gets index
                // 0. Without this, rows from an earlier load would stay and the new ones would
                // follow them.
                this.View.Model.DeleteEntryData(strEntryKey);
                // Right after the delete this returns 0, and each later call in this block returns
                // one more. The ten rows of this table therefore get indexes 0 to 9.
                index = AddNewRowToEntity(strEntryKey);
                // The caption is loaded through the resource manager with the Chinese text as its
                // default, then converted for the current user's locale (UserLocale.LCID) and cast
                // to a string before it is stored.
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("结账时间", "016054000000442", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                // Unlike the caption, the explanation text is a literal and is not passed through
                // the resource manager, so it appears in Chinese for every user.
                this.View.Model.SetValue("F_JALMEREN_Desc1", "统计账单的结账时间范围，如：10:43-20:53", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("账单数", "016054000000444", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "账单数量", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("消单数", "016054000000445", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "消单数量", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000446", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "统计结账时间内的门店消费总人数", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("食品费", "016054000000447", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "统计报表账单的食品费之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000448", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "统计报表账单的服务费之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("房费", "016054000000449", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "统计报表账单的房费之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000450", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                // The explanation states the formula discount amount = relief amount + discount
                // amount. For example, 5 relieved plus 3 discounted gives 8.
                this.View.Model.SetValue("F_JALMEREN_Desc1", "优惠金额=减免金额+折扣金额", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("收入金额", "016054000000451", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                // The explanation text defines income from the rows above: food 100 + service 10 +
                // room 20 − discount 8 gives an income of 122.
                this.View.Model.SetValue("F_JALMEREN_Desc1", "收入金额=食品费+服务费+房费-优惠金额", index);


                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000452", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "报表账单开票金额之和", index);
                
                // Init mode is closed only after all rows of this table are written, so the value
                // writes above happen while the model is still initializing.
                this.View.Model.EndIniti();
                // Only this entry's grid is refreshed. This happens after EndIniti, so the new
                // rows are shown once they are complete.
                this.View.UpdateView(strEntryKey);
            }

            // The settlement-method summary gets five rows. They use the suffix-2 caption and
            // description fields.
            strEntryKey = "F_JALMEREN_SettleSummary";
            if (this.View.Model.BusinessInfo.GetEntryEntity(strEntryKey) != null)
            {
                this.View.Model.BeginIniti();//将实体的缓存设置为初始化状态
                this.View.Model.DeleteEntryData(strEntryKey);
                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName2", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc2", "结算方式名称，如现金、银联POS等", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("笔数", "016054000000454", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName2", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc2", "结算方式发生的笔数", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("客付金额", "016054000000455", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName2", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc2", "报表对应结算方式的客付金额", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000456", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName2", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc2", "报表对应结算方式的找赎金额", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("收款金额", "016054000000457", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName2", strFieldName, index);
                // The explanation gives received = paid − change. For example, a customer pays 100
                // and gets 20 back, so 80 is received.
                this.View.Model.SetValue("F_JALMEREN_Desc2", "报表对应结算方式的收款金额，收款金额=客付金额-找赎", index);

                this.View.Model.EndIniti();
                this.View.UpdateView(strEntryKey);
            }

            // The per-department quantity table gets six rows in the suffix-3 fields. Each caption
            // is loaded with its own default text, which the explanation beside it describes.
            strEntryKey = "F_JALMEREN_DeptSummary1";
            if (this.View.Model.BusinessInfo.GetEntryEntity(strEntryKey) != null)
            {
                this.View.Model.BeginIniti();//将实体的缓存设置为初始化状态
                this.View.Model.DeleteEntryData(strEntryKey);
                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("编码", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName3", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc3", "部门编码", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("名称", "016054000000454", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName3", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc3", "部门名称", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000455", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName3", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc3", "各部门的菜品下单数量之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000456", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName3", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc3", "各部门的菜品取消数量之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("赠送数量", "016054000000457", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName3", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc3", "各部门的菜品赠送数量之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000457", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName3", strFieldName, index);
                // Following the stated formula, 10 ordered − 1 cancelled − 2 given free gives 7
                // sold.
                this.View.Model.SetValue("F_JALMEREN_Desc3", "各部门的菜品销售数量之和，销售数量=下单数量-取消数量-赠送数量", index);

                this.View.Model.EndIniti();
                this.View.UpdateView(strEntryKey);
            }

            // This table has the key DeptSummary3, but it writes the suffix-4 fields. It holds
            // eight rows for per-department amounts.
            strEntryKey = "F_JALMEREN_DeptSummary3";
            if (this.View.Model.BusinessInfo.GetEntryEntity(strEntryKey) != null)
            {
                this.View.Model.BeginIniti();//将实体的缓存设置为初始化状态
                this.View.Model.DeleteEntryData(strEntryKey);
                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("编码", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName4", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc4", "部门编码", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("名称", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName4", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc4", "部门名称", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName4", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc4", "各部门的菜品下单金额之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName4", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc4", "各部门的菜品取消金额之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("赠送金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName4", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc4", "各部门的菜品赠送金额之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName4", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc4", "各部门的菜品优惠金额之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName4", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc4", "各部门的菜品服务费之和", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("销售收入", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName4", strFieldName, index);
                // Following the stated formula, 200 ordered − 20 cancelled − 10 free − 15 discount
                // + 5 service fee gives 160 of sales income.
                this.View.Model.SetValue("F_JALMEREN_Desc4", "各部门的菜品销售收入之和，销售收入=下单金额-取消金额-赠送金额-优惠金额+服务费", index);

                this.View.Model.EndIniti();
                this.View.UpdateView(strEntryKey);
            }

            // The member-deposit table gets four rows in the suffix-5 fields, ending with a total
            // row.
            strEntryKey = "F_JALMEREN_FEntityGuestData";
            if (this.View.Model.BusinessInfo.GetEntryEntity(strEntryKey) != null)
            {
                this.View.Model.BeginIniti();//将实体的缓存设置为初始化状态
                this.View.Model.DeleteEntryData(strEntryKey);
                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName5", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc5", "结算方式名称", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("本金存款", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName5", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc5", "会员的存款本金", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("赠送存款", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName5", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc5", "会员存款的赠送金额，例如充500送100，那么500元为本金存款，100元为赠送存款", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("总金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName5", strFieldName, index);
                // The total row adds the two deposit rows above it. With the 500 principal and 100
                // bonus from the previous explanation, the total is 600.
                this.View.Model.SetValue("F_JALMEREN_Desc5", "总金额=本金存款+赠送存款", index);

                this.View.Model.EndIniti();
                this.View.UpdateView(strEntryKey);
            }

            // The member-spending table gets three rows in the suffix-6 fields. It mirrors the
            // deposit table: principal, bonus and their total.
            strEntryKey = "F_JALMEREN_FEntityGuestData1";
            if (this.View.Model.BusinessInfo.GetEntryEntity(strEntryKey) != null)
            {
                this.View.Model.BeginIniti();//将实体的缓存设置为初始化状态
                this.View.Model.DeleteEntryData(strEntryKey);
                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("本金消费", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName6", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc6", "会员消费的本金", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("赠送消费", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName6", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc6", "会员消费的赠送金额", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("总金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName6", strFieldName, index);
                // For example, spending 80 of principal and 20 of bonus gives a total of 100.
                this.View.Model.SetValue("F_JALMEREN_Desc6", "总金额=本金消费+赠送消费", index);

                this.View.Model.EndIniti();
                this.View.UpdateView(strEntryKey);
            }

            // The blind-handover table gets three rows in the suffix-7 fields. They compare the
            // cashier's own count with the amount the system records.
            strEntryKey = "F_JALMEREN_FEntityGuestData2";
            if (this.View.Model.BusinessInfo.GetEntryEntity(strEntryKey) != null)
            {
                this.View.Model.BeginIniti();//将实体的缓存设置为初始化状态
                this.View.Model.DeleteEntryData(strEntryKey);
                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("盲交金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName7", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc7", "指对账前，收银员清点所收金额", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("系统金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName7", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc7", "系统金额", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("盲交差额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName7", strFieldName, index);
                // The difference is counted minus system. A cashier who counts 495 against a
                // system figure of 500 shows −5, and a positive value means more was counted than
                // recorded.
                this.View.Model.SetValue("F_JALMEREN_Desc7", "盲交差额=盲交金额-系统金额", index);

                this.View.Model.EndIniti();
                this.View.UpdateView(strEntryKey);
            }

            // The advance-payment table is the last one and gets only two rows, in the suffix-8
            // fields.
            strEntryKey = "F_JALMEREN_FEntityGuestData3";
            if (this.View.Model.BusinessInfo.GetEntryEntity(strEntryKey) != null)
            {
                this.View.Model.BeginIniti();//将实体的缓存设置为初始化状态
                this.View.Model.DeleteEntryData(strEntryKey);
                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName8", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc8", "结算方式名称", index);

                index = AddNewRowToEntity(strEntryKey);
                strFieldName = (string)new LocaleValue(ResManager.LoadKDString("预付金额", "016054000000453", SubSystemType.BOT), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName8", strFieldName, index);
                this.View.Model.SetValue("F_JALMEREN_Desc8", "所付订金金额", index);

                this.View.Model.EndIniti();
                this.View.UpdateView(strEntryKey);
            }

        }


        /// <summary>
        /// 增加新行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // The new row is appended to the named entry. The returned index is only correct
            // because the row goes at the end.
            this.View.Model.CreateNewEntryRow(entryKey);
            // The index is the row count after appending, minus one. For example, the third row
            // appended after a delete gives a count of 3 and an index of 2. The caller must use
            // this value before appending another row to the same entry.
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }
        
        //重载button点击事件方法
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The base handler runs first. Only then is the button key checked.
            base.ButtonClick(e);
            // The key comparison ignores case, so "f_bhr_cancel" and "F_BHR_CANCEL" also close the
            // form. Any other button key does nothing here beyond the base handler.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {  //按钮的标识,不区分大小写来判断
                // Closing the view ends the help form. The rows filled on load are not saved
                // anywhere by this plug-in.
                this.View.Close();
            }

        }

    }
}
