/*
 * Fills a help form with a two-column table that explains each column of the business detail
 * report: one column holds the report column's label, the other a fixed description. When the form
 * loads, OnLoad calls GetFiledDesc. GetFiledDesc clears the entry grid named by entityKey, appends
 * 31 rows one at a time through AddNewRowToEntity, and writes a label and a description into each
 * new row before refreshing the grid. All model writes sit between BeginIniti and EndIniti, and
 * the grid is redrawn only after EndIniti. ButtonClick closes the form when the cancel button is
 * pressed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.SCM.Stock.Report.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 营业明细报表说明
    /// </summary>
    [Description("营业明细报表字段说明")]
    public class BizDetailRptDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Runs when the form loads. The base handler runs first, then the table is rebuilt, so
        /// each load of this form shows the full list built from scratch.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// Builds the whole description table in one pass, and each block follows the same three
        /// steps. It appends a row and takes its index, writes the localized label into
        /// F_JALMEREN_FieldName1 at that index, then writes the description literal into
        /// F_JALMEREN_Desc1 at the same index. Rows appear in the order the blocks run, so moving a
        /// block moves its row in the grid.
        /// </summary>
        private void GetFiledDesc()
        {
            string entityKey = "", colName = "", contentTest = "";
            // Starts at -1 as a placeholder. Each SetValue call uses a value returned by
            // AddNewRowToEntity, never this initial one.
            int row = -1;
            // Key of the entry grid that DeleteEntryData, AddNewRowToEntity and UpdateView all act
            // on. The two field keys used by SetValue are written out at each call instead of
            // being held in a variable.
            entityKey = "F_JALMEREN_BizDetailRptDesc_BaseTable";
            // Opens the initialization bracket that EndIniti closes once all 31 rows are written.
            // Any new block must be added before that EndIniti call.
            View.Model.BeginIniti();
            // Clears existing rows before appending, so the indices start again at 0. Without it,
            // a grid that already held the 31 rows would end up with 62, and the new labels would
            // land at indices 31 to 61.
            View.Model.DeleteEntryData(entityKey);
            //组织
            row = AddNewRowToEntity(entityKey);
            // The label text goes through ResManager.LoadKDString, is wrapped in a LocaleValue for
            // the current user's LCID, and is cast to string before being stored. The description
            // set on the next lines is a plain literal and is stored as written for every locale.
            colName = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "组织名称";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //营业日期
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "营业日期（清机起始日期）";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //星期
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("星期", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "营业日期对应的星期";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //时段 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("时段", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "就餐时段，如午市、下午和晚市等";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //账单编号"Z_AZDD", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "账单编号，如00028";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //楼层编码"CODE", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "楼层编码";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //楼层名称"NAME",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "楼层名称";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //房台编码"A.CODE",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "房台编码";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //房台名称"A.NAME",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "用户使用房间区域名称";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //房台类型"F_OBDE_TABLETYPE",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("房台类型", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "餐台类型，如前厅大堂区、包房区等";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //厨师"CHEFNAME",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("厨师", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "厨师姓名";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //人数"RSHU"
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "消费人数";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);

            //开台日期"KTDATETIME", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("开台日期", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "就餐日期";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //开台时间"KTTIME", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("开台时间", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "开台时间";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //结账时间"REJZTIME",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("结帐时间", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "结账时间";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //收银员编号"F_OBDE_MENBERID", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("收银员编号", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "收银员编号";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //收银员名称"F_OBDE_MENBER", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("收银员名称", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "收银员姓名";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //原价食品金额"YUANJIA",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("原价食品金额", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "对应账单原价食品费之和";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //服务费"SERVICE", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "对应账单服务费之和";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //房费"FANGF", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("房费", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "对应账单房费之和";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //优惠金额"JIANM",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            // Descriptions such as this one state how a report amount is made up. The text is only
            // displayed, and nothing in this form computes or checks the formula.
            contentTest = "优惠金额=减免金额+折扣金额";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //结账金额"SJYSZE",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "结账金额=食品费+服务费+房费-优惠金额，或结账金额=客付金额-找赎";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //客付金额"KFJE", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("客付金额", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "对应账单客付金额之和";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //找赎"ZHAOSHU",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "对应账单找赎金额之和";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //开票金额"F_OBDE_BILLPRICE", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "发票开具金额";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //营收金额"YINGSZE",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("营收金额", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "对应账单为“营收”的收入金额之和";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //非营收金额"FYSE",
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("非营收金额", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "对应账单为“非营收”的收入金额之和";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //人均消费"RENJUNXIAOFEI", 
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("人均消费", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            // The text states that average spend is 0 when the head count is 0. This form only
            // shows that sentence and performs no division.
            contentTest = "对应营业日期的人均消费，人均消费=收入金额/人数，人数为0时人均消费等于0";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //上座率"F_OBDE_UPPERRATE"
            row = AddNewRowToEntity(entityKey);
            colName = (string)new LocaleValue(ResManager.LoadKDString("上座率", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "上座率=人数/座位总数*100%";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //结算方式(动态列)
            row = AddNewRowToEntity(entityKey);
            // By their own description text, the last two rows describe columns whose names come
            // from the payment-method filter. Here they are two fixed rows like the rest.
            colName = (string)new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "结算方式名称，由过滤弹出框的付款方式条件动态生成，如银联POS、现金、微信支付等";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);
            //结算方式合计(动态列)
            row = AddNewRowToEntity(entityKey);
            // Final row, which gets index 30 when the table starts empty: 31 blocks yield indices
            // 0 through 30.
            colName = (string)new LocaleValue(ResManager.LoadKDString("结算方式合计", "016054000000442", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", colName, row);
            contentTest = "对应营业日期的各结算方式的收入金额之和";
            View.Model.SetValue("F_JALMEREN_Desc1", contentTest, row);



            // Closes the bracket opened by BeginIniti. It must run after the last SetValue so
            // every row write falls inside it.
            View.Model.EndIniti();
            // Redraws only the grid named by entityKey so the rows written to the model become
            // visible. It is called after EndIniti so the refresh sees the finished table.
            View.UpdateView(entityKey);
        }

        /// <summary>
        /// Appends one row to the named entry grid and returns its zero-based index, taken as row
        /// count minus one. For example, on an empty grid the first call makes the count 1 and
        /// returns 0, and the second call returns 1. The result points at the new row only when the
        /// new row is added at the end of the grid.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Handles button clicks on this form. The base handler runs first, then the cancel button
        /// closes the form, and any other key gets no extra handling here.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The key comparison ignores case, so F_BHR_CANCEL or f_bhr_cancel also match.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }

    }
}
