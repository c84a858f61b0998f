/*
 * Fills a read-only help grid for a food sales ranking report with twelve rows, one per report
 * column. Each row pairs a localized column name with a fixed Chinese description. Several
 * descriptions state how a value is formed, such as average price as sales amount over sales
 * quantity. OnLoad calls GetFiledDesc, which clears the entry inside a model initialization batch.
 * It appends the rows in display order through AddNewRowToEntity, closes the batch and refreshes
 * the grid. The cancel button closes the form.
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
    [Description("食品销售排行报表字段说明（新）")]
    public class FoodSaleRankingDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Integer cast used as the subsystem argument for every label lookup in this class.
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
        /// Runs on each load. Because the entry is emptied first, reopening never stacks a second
        /// set of twelve rows.
        /// </summary>
        private void GetFiledDesc()
        {
            //查询插件相关    
            String entryKey = "";

            // The same key is used for clearing, appending, counting and refreshing, so changing
            // it here moves all four steps together.
            entryKey = "F_JALMEREN_BaseTable";
            //每行插入

            this.View.Model.BeginIniti();
            // Needed before appending, since AddNewRowToEntity takes the row count minus one as
            // the new index. Leftover rows would shift every index written below.
            this.View.Model.DeleteEntryData(entryKey);

            int entryRow = 0;

            //组织

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // The label goes through LoadKDString and LocaleValue for the user's LCID and is
                // cast to string. The description beside it is written as a literal without
                // localization.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", entryRow);
            }

            //部门编码

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("部门编码", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门编码", entryRow);
            }

            //部门名称
            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("部门名称", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门名称", entryRow);
            }

            //食品编码

            entryRow = this.AddNewRowToEntity(entryKey);
            {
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
            //食品大类

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品大类", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", entryRow);
            }
            //食品销售均价

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Seventh row, index 6. The description only documents the formula; no price is
                // calculated on this form.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品销售均价", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=销售金额/销售数量", entryRow);
            }

            //销售数量

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Indexes 7 to 11 carry formula text for quantities and amounts. Net quantity
                // further subtracts complimentary quantity from sales quantity, and net amount
                // subtracts the food discount. The figures themselves come from the report.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", entryRow);
            }

            //净售数量

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("净售数量", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-赠送数量", entryRow);
            }

            //销售金额

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", entryRow);
            }

            //净售金额

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("净售金额", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-食品优惠金额", entryRow);
            }

            //优惠金额

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                // Last row, index 11. Its description defines the discount amount that the net
                // sales amount row above subtracts.
                this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额=赠送金额+折扣金额", entryRow);
            }

            // The batch is closed before UpdateView so the refresh sees the finished set of rows.
            this.View.Model.EndIniti();
            this.View.UpdateView(entryKey);

        }
        /// <summary>
        /// Appends an empty row and returns count minus one as its index. After the clear, the
        /// first call returns 0 and the twelfth returns 11. This relies on rows being appended at
        /// the end with no other change to the entry between the create and the count.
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

            // Case-insensitive match on the cancel key. Other buttons only get the base behaviour.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }
}
