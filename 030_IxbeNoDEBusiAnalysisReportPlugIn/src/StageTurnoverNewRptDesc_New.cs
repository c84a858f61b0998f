/*
 * Fills a read-only description form's entry grid with one row per report column, pairing a
 * localized column caption with a fixed explanatory text, often a formula. OnLoad calls
 * GetFiledDesc. That method clears the entry, appends each row through AddNewRowToEntity and
 * writes the two fields into the returned index, all between BeginIniti and EndIniti, and then
 * refreshes the grid. ButtonClick closes the form when the cancel button is pressed.
 */
using System;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System.Data.SqlClient;
using Kingdee.BOS.Orm;
using IxbeNo.SCM.Stock.Report.PlugIn;
using Kingdee.BOS;
using System.ComponentModel;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("时段营业额报告字段说明")]
    public class StageTurnoverNewRptDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            // The base load runs first, so the model exists before rows are written into it.
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// 取得字段说明
        /// </summary>
        private void GetFiledDesc()
        {
            // The grid key is used for clearing, appending rows and the final refresh, so all
            // three always act on the same entry.
            string entryKey = "";
            entryKey = "F_JALMEREN_StaTurNewRptDescNew";
            // Every row write sits between this call and EndIniti below; keep any added rows
            // inside that span.
            View.Model.BeginIniti();
            // Clearing first means each load rebuilds exactly the 21 rows below instead of adding
            // to rows already present.
            View.Model.DeleteEntryData(entryKey);
            // After the clear, the first returned index is 0, and each later call returns the next
            // index.
            int rowIndex = AddNewRowToEntity(entryKey);
            // The default caption text is passed to LoadKDString with a resource id, resolved for
            // the current user's locale through LocaleValue, and cast to String for the field
            // value.
            String fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("门店编码", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            // FieldName1 holds the column caption and Desc1 holds its explanation. The explanation
            // texts are plain literals and are not localized like the captions.
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "门店编码", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("门店名称", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "门店名称", rowIndex);

            // From here on the same three steps repeat for each column: append a row, resolve the
            // caption and set the description. Row order in the grid follows this code order.
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("时段", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "统计时段", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "各时段账单交易额之和", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("账单数", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "时段内的账单数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("累计账单数", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "累积账单数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("平均结账金额", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            // Only the formula text is stored; nothing is computed here. For example, 1000 in
            // amount over 40 bills gives an average of 25.
            View.Model.SetValue("F_JALMEREN_Desc1", "平均结账金额=结账金额/账单数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("累计结账金额", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "累积交易金额", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("累计平均结账金额", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            // Cumulative counterpart of the average: cumulative amount divided by cumulative bill
            // count, for example 5000 / 200 = 25.
            View.Model.SetValue("F_JALMEREN_Desc1", "累计平均结账金额=累计结账金额/累积账单数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("时段营业占比", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            // Shown as a percentage: a period amount of 300 against a total of 1200 gives 300 /
            // 1200 * 100 = 25.
            View.Model.SetValue("F_JALMEREN_Desc1", "时段结账金额占总金额比例，时段营业占比=时段内结账金额/总结账额*100", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("TC百分比", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            // Unlike the amount share above, this ratio text has no *100, so a period with 30 of
            // 120 bills reads as 0.25.
            View.Model.SetValue("F_JALMEREN_Desc1", "时段内账单次数/总账单数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("人数", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("累积人数", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "累积人数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("人均消费", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "人均消费=结账金额/人数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("堂食TC", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            // The dine-in count is derived by subtraction. For example, 100 bills minus 20
            // delivery and 10 takeaway gives 70.
            View.Model.SetValue("F_JALMEREN_Desc1", "堂食TC=账单数-外卖TC-外带TC", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("堂食结账金额", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            // Same subtraction for amounts: 1000 minus 200 delivery minus 100 takeaway gives 700
            // dine-in.
            View.Model.SetValue("F_JALMEREN_Desc1", "堂食结账金额=结账金额-外卖结账金额-外带结账金额", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("外卖TC", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "外卖账单数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("外卖结账金额", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "外卖结账金额", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("外带TC", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "外带账单数", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("外带结账金额", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "外带结账金额", rowIndex);
            rowIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (String)new LocaleValue(ResManager.LoadKDString("累计人均消费", "016054000000442", SubSystemType.FP), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, rowIndex);
            // This is the last row, so the entry ends with 21 rows.
            View.Model.SetValue("F_JALMEREN_Desc1", "累积人均消费=累积结账金额/累积人数", rowIndex);
            // Closes the initialization span opened before the clear.
            View.Model.EndIniti();
            // Refreshes only this entry so the client shows the rebuilt rows.
            this.View.UpdateView(entryKey);
        }
        // 添加新行到实体
        protected int AddNewRowToEntity(String entryKey)
        {
            // The new row is expected to be appended at the end, because the next line reports its
            // index as the last position.
            this.View.Model.CreateNewEntryRow(entryKey);
            // The index is the row count minus one. For example, after the third append the count
            // is 3 and the returned index is 2.
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The base handler runs for every button; only the cancel key adds behaviour here.
            base.ButtonClick(e);
            String sKey = e.Key;
            // The key comparison ignores case, and any other button key falls through with no
            // extra action.
            if (StringUtils.EqualsIgnoreCase(sKey, "F_BHR_Cancel"))
            {
                // 关闭当前窗口
                View.Close();
            }
        }
    }
}
