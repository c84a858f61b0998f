/*
 * Fills a read-only help grid for a food sales detail report with twenty-nine rows, one per report
 * column. Each row pairs a label localized for the user's locale with a fixed Chinese description.
 * OnLoad calls GetFiledDesc, which opens a model initialization batch and clears the entry. It
 * appends the rows in order through AddNewRowToEntity and writes the label and description into
 * each. It then closes the batch and refreshes the grid. Price, quantity and amount descriptions
 * carry their formulas as text; nothing on this form computes those figures. The cancel button
 * closes the form.
 */
using System;
using System.ComponentModel;

using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("食品销售明细报表字段说明")]
    public class FoodSalesDetailRptDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Integer cast used as the subsystem argument for all twenty-nine label lookups.
        /// </summary>
        private const SubSystemType DescSubSystemType = (SubSystemType)13;

        #region 自动获取描述
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //get filed desc
            this.GetFiledDesc();
        }
        /// <summary>
        /// Every block below follows one pattern: append a row and take its index, then localize
        /// the label. It then sets the label and description cells at that index. Rows appear in
        /// insertion order, so a new help entry goes in as one more block at the place it should
        /// show.
        /// </summary>
        private void GetFiledDesc()
        {
            //查询插件相关    
            String entryKey = "";

            // One key drives clearing, appending, counting and refreshing, so all of them stay on
            // the same entry.
            entryKey = "F_FoodSalesDetailRpt_BaseTable";
            //每行插入

            this.View.Model.BeginIniti();
            // Clearing first keeps reloads from stacking duplicate rows. It also makes
            // AddNewRowToEntity's count-based indexes start at 0.
            this.View.Model.DeleteEntryData(entryKey);

            // Reassigned by every block before use, so the initial 0 is never a write target.
            int entryRow = 0;

            //组织

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // First row, index 0. The label goes through LoadKDString and LocaleValue for the
                // user's LCID and is cast to string. The description is written as a literal
                // without localization.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", entryRow);
            }

            //食品编码

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Indexes 1 to 7 describe the food item itself: code, name, unit, department,
                // major class, the subclass below it, and type. The type description limits that
                // column to ordinary food and set meals.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品编码", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", entryRow);
            }

            //食品名称

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", entryRow);
            }
            //食品单位

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品单位", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品单位", entryRow);
            }

            //食品部门

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品部门", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门", entryRow);
            }

            //食品大类

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品大类", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", entryRow);
            }

            //食品小类

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品小类", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类下级的子类", entryRow);
            }

            //食品类型

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品类型", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品类型有普通食品和套餐两种", entryRow);
            }

            //营业日期

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Index 8 starts the rows for when and where the sale happened. They cover
                // business date, meal period, bill number, and floor and room/table codes and
                // names, through index 14. The business date is described as the start date of the
                // till clearing.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", entryRow);
            }

            //市段

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("市段", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "就餐时段，如早市、晚市等", entryRow);
            }

            //账单编号

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // The sample bill number is part of the help text only and is not checked against
                // anything.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", entryRow);
            }

            //楼层编码

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", entryRow);
            }

            //楼层名称

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", entryRow);
            }
            //房台编码

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", entryRow);
            }

            //房台名称

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", entryRow);
            }

            //下单员工编码

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Indexes 15 to 17 cover the ordering employee's code and name and the order time.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("下单员工编码", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "下单员工编码", entryRow);
            }
            //下单员工名称

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("下单员工名称", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "下单员工名称", entryRow);
            }

            //下单时间

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("下单时间", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单时间", entryRow);
            }
            //食品销售均价

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Index 18. Average price is described as order amount over order quantity. For
                // example, 10 ordered for 250 would show 25 in the report.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品销售均价", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=下单金额/下单数量", entryRow);
            }

            //下单数量

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Indexes 19 to 22 are the quantity columns, and their descriptions chain. Sales
                // quantity is order minus cancel quantity, and net quantity further subtracts the
                // hospitality quantity. With 10 ordered, 2 cancelled and 1 served as hospitality,
                // the help implies 8 sold and 7 net.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", entryRow);
            }

            //取消数量

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品的取消数量", entryRow);
            }

            //销售数量

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", entryRow);
            }

            //净售数量

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("净售数量", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-招待数量", entryRow);
            }

            //下单金额

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Indexes 23 to 27 are the amount columns, described in the same chain as the
                // quantities. Sales amount is order minus cancelled amount, equal to the
                // original-price amount. Net amount further subtracts hospitality and discount
                // amounts, equal to the after-discount amount.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额之和", entryRow);
            }
            //取消金额

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量之和", entryRow);
            }

            //销售金额

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额=原价食品金额", entryRow);
            }

            //优惠金额

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // The discount row sits just before the net amount row whose formula subtracts it.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", entryRow);
            }

            //净售金额

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("净售金额", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-招待金额-优惠金额=折后食品金额", entryRow);
            }

            //取消理由

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Last row, index 28; after it the entry holds 29 rows.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("取消理由", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消理由", entryRow);
            }

            // The batch is closed before refreshing so the redraw sees all 29 rows at once.
            this.View.Model.EndIniti();
            this.View.UpdateView(entryKey);

        }
        /// <summary>
        /// Appends an empty row and returns count minus one as its index. After the clear, the
        /// first call returns 0 and the twenty-ninth returns 28. This holds only while rows are
        /// added at the end and nothing changes the entry between the create and the count.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }
        #endregion

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            // A case-insensitive match on the cancel key closes the form. Other buttons get only
            // the base handling.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }
}
