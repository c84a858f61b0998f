/*
 * Fills a grid of field explanations for a room/table business summary report when the form loads,
 * and closes the form on its cancel button. OnLoad calls GetFiledDesc, which empties the entry
 * F_JALMEREN_BaseTable and appends one row per report column. Each row holds a caption in
 * F_JALMEREN_FieldName1 and a fixed Chinese explanation in F_JALMEREN_Desc1. These are the same
 * column keys the food sales description form writes; only the entry key differs.
 * AddNewRowToEntity supplies each row's index, and the rebuild runs between BeginIniti and
 * EndIniti before one UpdateView.
 */
using System;
using System.ComponentModel;

using Kingdee.BOS.Util;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 房台营业汇总报表字段说明表
    /// </summary>
    [Description("房台营业汇总报表字段说明（新）")]
    public class RoomBusinessSummaryDesc_New : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 重载OnLoad事件
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            // The base load finishes before the description rows are written into the model.
            base.OnLoad(e);
            //加载报表字段说明
            GetFiledDesc();
        }

        /// <summary>
        /// 获取字段说明
        /// </summary>
        private void GetFiledDesc()
        {
            // Rebuilds the grid from scratch on each call. Deleting the entry data first keeps a
            // repeated call at twenty rows instead of appending another set. To add or reorder
            // explanations, add or move whole blocks; row order follows block order.
            string entryEntityKey = "";

            entryEntityKey = "F_JALMEREN_BaseTable";
            // All row creation and value writes below happen inside this bracket, which is closed
            // only after the last row.
            this.View.Model.BeginIniti();

            //清空报表的字段描述
            this.View.Model.DeleteEntryData(entryEntityKey);

            // [OrgName]Field: 组织
            int insertRow = this.AddNewRowToEntity(entryEntityKey);
            // The caption is looked up through the resource manager, wrapped in a LocaleValue for
            // the user's locale id and cast back to string. The Desc column, by contrast, gets an
            // untranslated literal.
            string fieldName = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            // insertRow is zero-based; after the entry was emptied, this first block writes row 0
            // and the last block writes row 19.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", insertRow);

            // [RoomNo]Field: 房台编码
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", insertRow);

            // [RoomName]Field: 房台名称
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // The explanation calls this the name of the room area the guest uses, not a code.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", insertRow);

            // [RoomType]Field: 房台类型
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("房台类型", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台所属类型", insertRow);

            // [Floor]Field: 楼层/区域
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("楼层/区域", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // The explanation covers both floor and area, matching the slash in the caption.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台所属楼层/区域", insertRow);

            // [SeatNum]Field: 座位数
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("座位数", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台的座位数", insertRow);

            // [Times]Field: 开台次数
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("开台次数", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Several explanations, such as this one and the amounts further down, simply repeat
            // the caption text.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "开台次数", insertRow);

            // [PeopleNum]Field: 人数
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // People count is explained as the number of diners.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", insertRow);

            // [NetFoodAmount]Field: 食品净售金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品净售金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品净售金额", insertRow);

            // [SellFoodAmount]Field: 食品销售金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品销售金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售金额", insertRow);

            // [Servicechargeinclusive]Field: 服务费
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Service charge is explained as the sum of service charges on the matching bills.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单服务费之和", insertRow);

            // [Roomcharge]Field: 房费
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("房费", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Room charge is likewise explained as the sum over the matching bills.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单房费之和", insertRow);

            // [FooddiscountAmout]Field: 食品优惠金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品优惠金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", insertRow);

            // [DueAmount]Field: 结账金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结账金额", insertRow);

            // [RealAmount]Field: 客付金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("客付金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "客付金额", insertRow);

            // [Returntheranson]Field: 找赎
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // The caption and explanation both read as change given back to the guest.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "找赎", insertRow);

            // [Invoice]Field: 开票金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "开票金额", insertRow);

            // [PerCapita]Field: 人均消费
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("人均消费", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "人均消费", insertRow);

            // [PerHotel]Field: 单均消费(AC)
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("单均消费(AC)", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // The caption itself carries the "(AC)" suffix, and the explanation repeats it
            // unchanged.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "单均消费(AC)", insertRow);

            // [SeatRatio]Field: 上座率
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("上座率", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Per the explanation, seat ratio is each room's average daily occupancy over the
            // queried date range; the text gives no formula and nothing here computes it.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "每个房台在查询日期内平均每天的上座率", insertRow);

            // Closing the bracket before UpdateView lets the single refresh show all twenty rows
            // together.
            this.View.Model.EndIniti();
            this.View.UpdateView(entryEntityKey);
        }

        /// <summary>
        /// 在表格子增加新行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // Appends a row to the named entry and infers its index from the new row count minus
            // one, relying on the row being added at the end. For example, after nineteen rows
            // exist, the twentieth call makes 20 and returns 19.
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 重载ButtonClick事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The base handler runs first. After that, only F_BHR_Cancel, compared
            // case-insensitively, closes the form; other buttons get no extra handling.
            base.ButtonClick(e);

            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
                return;
            }
        }
    }

}
