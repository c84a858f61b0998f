/*
 * Fills a help form that explains the columns of the room business summary report. On load,
 * GetFiledDesc clears the entry F_JALMEREN_BaseTable and adds 26 rows. Each row holds a column
 * caption in F_JALMEREN_FieldName1 and a fixed Chinese description in F_JALMEREN_Desc1, with
 * AddNewRowToEntity supplying the index of each new row. The filling happens between BeginIniti
 * and EndIniti, after which the entry grid is refreshed. The F_BHR_Cancel button closes the form.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 房台营业汇总报表字段说明
    /// </summary>
    [Description("房台营业汇总报表字段说明")]
    public class RoomBusinessSummaryDesc : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            // Base loading runs first; the description rows are built right after it, on every
            // load.
            base.OnLoad(e);

            //初始界面数据，字段解释
            GetFiledDesc();
        }

        /// <summary>
        /// 字段内容描述
        /// </summary>
        private void GetFiledDesc()
        {
            // Every model call below targets this one entry key.
            string entryKey = "";
            entryKey = "F_JALMEREN_BaseTable";
            // All row creation and SetValue calls sit between BeginIniti and EndIniti, so the
            // model stays in its initialisation mode while the 26 rows are written.
            this.View.Model.BeginIniti();
            //清除所有原始数据
            this.View.Model.DeleteEntryData(entryKey);
            // Clearing first means each load starts from an empty entry. The first new row
            // therefore gets index 0, and the rows are not doubled if the form loads again.
            var rowNum = AddNewRowToEntity(entryKey); //第一行数据
            // The caption is wrapped in a LocaleValue for the user's locale ID and cast to string
            // before it is written; every row below follows the same pattern.
            var fieldValue = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            // Each block adds a row and then sets the caption and description on the returned
            // index. The order of the blocks is the order the rows take in the entry.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowNum);
            rowNum = AddNewRowToEntity(entryKey); //第二行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第三行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第四行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("房台类型", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台所属类型", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第五行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("楼层", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台所属楼层", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第六行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("座位数", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台的座位数", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第七行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("开台次数", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "开台次数", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第八行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第九行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("食品净售金额", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品净售金额", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("食品进位差", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            // The food rounding difference is described as food charge minus net food sales. For
            // example, a food charge of 100.00 and net food sales of 99.70 give 0.30.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品费进位差=食品费-食品净售金额", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十一行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("食品费", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品费", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十二行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单服务费之和", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十三行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("房费", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单房费之和", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十四行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("折扣价", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "打折折扣", rowNum);           

            rowNum = AddNewRowToEntity(entryKey); //第十五行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("账单进位差", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            // The bill rounding difference closes the gap between the bill amount and its parts.
            // With food 100, service 10, room 20, discount 5 and no order discount or coupon, the
            // parts sum to 125, so a bill of 125.30 gives a difference of 0.30.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单进位差=账单金额-（食品费+服务费+房费-折扣价-单折扣-优惠券使用金额）", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十六行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("账单金额", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            // This text restates the same identity from the bill side, so the fifteenth and
            // sixteenth descriptions must stay consistent if either formula changes.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "客户实际消费的账单金额，账单金额=食品费+服务费+房费-折扣价-单折扣-优惠券使用金额+账单进位差", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十七行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("实收金额", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "实际收款金额", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十八行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            // Change is the received amount minus the bill amount. For example, 200 received on a
            // bill of 185 gives 15.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "找零，默认找赎=实收金额-账单金额", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第十九行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("收入净额", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            // Continuing that example, net income is 200 minus 15, which is 185 and equals the
            // bill amount, as the description says is usual.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收入净额=实收金额-找赎，通常收入净额等于账单金额", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第二十行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("现金净额", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "现金净额等于所有现金支付方式金额之和", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第二十一行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("发票金额", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "发票开具金额", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第二十二行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("营收金额", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            // The revenue and non-revenue rows split settlement methods into two groups. The
            // examples in the two descriptions show which group a method falls in.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "为营收结算方式的金额相加，如银联POS、现金支付等", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第二十三行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("非营收金额", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "为非营收结算方式的金额相加，如优惠券、微信券等", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第二十四行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("人均消费", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "人均消费", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第二十五行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("单消费", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的单均消费", rowNum);

            rowNum = AddNewRowToEntity(entryKey); //第二十六行数据
            fieldValue = (string)new LocaleValue(ResManager.LoadKDString("上座率", "016054000000442", SubSystemType.BD), base.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldValue, rowNum);
            // This is the last of the 26 rows. Further description rows belong here, before
            // EndIniti.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "每个房台在查询日期内平均每天的上座率", rowNum);

            this.View.Model.EndIniti();
            // UpdateView refreshes only this entry, after initialisation has ended, so the grid
            // shows the rows written above.
            this.View.UpdateView(entryKey);
        }

        /// <summary>
        /// 添加空行
        /// </summary>
        /// <param name="entryKey">分录标识</param>
        /// <returns>分录新行的索引</returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // The new row's index is taken as the row count minus one, which relies on
            // CreateNewEntryRow appending at the end. On an empty entry the first call returns 0.
            this.View.Model.CreateNewEntryRow(entryKey); //创建新分录行
            return this.View.Model.GetEntryRowCount(entryKey) - 1; //获取新行的索引
        }

        /// <summary>
        /// 按钮单击处理
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The key is compared without regard to case; any other button gets only the base
            // handling.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                View.Close();
            }
        }
    }
}
