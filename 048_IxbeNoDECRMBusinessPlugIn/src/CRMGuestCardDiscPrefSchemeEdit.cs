/*
 * Form plug-in for the member discount scheme that keeps each row's discount style in step with
 * its discount kind, shows the random-discount tab only while some row has kind 4, and checks the
 * rows before saving. The map of kinds to allowed styles feeds a row's style dropdown whenever
 * that row's kind changes. On save, rows are grouped by customer level and card kind, and each
 * group's kinds are checked for mixes that are not allowed. If any group uses kind 4, the
 * probability rows are checked by VerifyRandomTabEntity. The disable menu item can be cancelled
 * through ValidateSchemaInBill.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;
namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("会员折扣优惠方案表单插件")]
    public class CRMGuestCardDiscPrefSchemeEdit : AbstractCYBillPlugIn
    {

        /// <summary>
        /// Maps each discount kind (FDiscKind) to the discount styles (FDiscStyle) it may use, as
        /// value and caption: kinds 1 and 3 allow only style 1, kind 2 allows styles 1 and 2, and
        /// kind 4 allows only style 3. DataChanged builds the style dropdown from this, and a kind
        /// missing from the map makes that lookup throw KeyNotFoundException.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> dic_Discount_Type = new Dictionary<int, Dictionary<int, string>>()
        {
            { 1,new Dictionary<int, string>(){{1,"折扣比率"}}},
            { 2,new Dictionary<int, string>(){{1,"折扣比率"},{2,"折扣价"}}},
            { 3,new Dictionary<int, string>(){{1,"折扣比率"}}},
            { 4,new Dictionary<int, string>(){{3,"随机折"}}}
        };

        /// <summary>
        ///打开界面后触发
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // 是否存在 随机折扣
            HideOrShowRandomDiscTab();
            base.AfterBindData(e);
        }

        /// <summary>
        ///保存前事件 
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            bool hasRandomDiscTab = false; // 是否存在  折扣类别=‘随机折扣’
            // These two are reset for each row, so a row with an empty card kind or customer level
            // uses an empty id when its key is built.
            string cardKindIdStr = string.Empty;
            string cardLevelIdStr = string.Empty;
            // 客户级别_卡类别  规则集合
            Dictionary<string, HashSet<string>> discTypeDic = new Dictionary<string, HashSet<string>>();
            Entity entity = this.Model.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection rows = this.Model.GetEntityDataObject(entity);
            for (int i = 0; i < rows.Count; i++)
            {
                cardKindIdStr = string.Empty;
                cardLevelIdStr = string.Empty;
                DynamicObject cks = View.Model.GetValue("FCARDKIND", i) as DynamicObject;
                if (cks != null)
                {
                    cardKindIdStr = cks["Id"].ToString();
                }

                DynamicObject cls = View.Model.GetValue("FCUSTLEVEL", i) as DynamicObject;
                if (cls != null)
                {
                    cardLevelIdStr = cls["Id"].ToString();
                }
                // The group key is the level id, an underscore, then the card kind id: level 5
                // with card kind 12 gives "5_12", and a row with neither set gives "_".
                string clckIdStr = cardLevelIdStr + "_" + cardKindIdStr;
                string discKindStr = rows[i]["FDiscKind"].ToString();
                string discTypeStr = rows[i]["FDiscStyle"].ToString();

                // A row with style 3 must have kind 4. The first row that breaks this cancels the
                // save at once, so later rows and the grouping checks below are not reached.
                if (discTypeStr == "3")
                { // 折扣方式  只能选择随机折
                    if (discKindStr != "4")
                    { // 折扣类别  需要选择随机折
                        View.ShowErrMessage("只有当折扣类别=随机折扣时，才能选择随机折的折扣方式。");
                        e.Cancel = true;
                        return;
                    }
                }

                HashSet<string> discTypeSet;
                // The set holds each kind once, so two rows of kind 1 in one group still leave a
                // Count of 1.
                if (discTypeDic.ContainsKey(clckIdStr))
                {
                    discTypeSet = discTypeDic[clckIdStr];
                    discTypeSet.Add(discKindStr);
                    discTypeDic[clckIdStr] = discTypeSet;
                }
                else
                {
                    discTypeDic[clckIdStr] = new HashSet<string>(){
                        discKindStr
                    };
                }
            }
            // 折扣类别  有以下关系
            // 1、同一客户级别、卡类别规则中，不能同时出现(食品|食品类别)、整单折扣和随机折扣。
            foreach (HashSet<string> discTypeSet in discTypeDic.Values)
            {
                // A group that mixes different kinds fails only when kind 3 or 4 is among them:
                // {1,2} passes, while {1,3} or {2,4} fails. This check does not return, so later
                // groups are still checked and the random tab can still be verified in the same
                // save.
                if (discTypeSet.Count > 1)
                {
                    if (discTypeSet.Contains("3") || discTypeSet.Contains("4"))
                    {
                        View.ShowErrMessage("同一客户级别、卡类别规则中，不能同时出现(食品|食品类别)、整单折扣和随机折扣。");
                        e.Cancel = true;
                    }
                }
                // Any group with kind 4, including a group that just failed above, causes the
                // probability rows to be checked too.
                if (discTypeSet.Contains("4"))
                {
                    hasRandomDiscTab = true;
                }
            }

            if (hasRandomDiscTab)
            {
                if (!VerifyRandomTabEntity())
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 监听值改变事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            string key = e.Field.Key.ToUpper();
            switch (key)
            {
                case "FDISCKIND": // 折扣类别
                    // 设置 随机折扣 Tab是否显示
                    HideOrShowRandomDiscTab();
                    int updateRow = e.Row;
                    // The edited row's new kind picks its style list from dic_Discount_Type. For
                    // kind 2, the dropdown gets two items, style 1 and style 2.
                    int discKindId = int.Parse(View.Model.GetValue("FDiscKind", updateRow).ToString());
                    // 动态刷新  方式的值   折扣的值
                    ComboFieldEditor combofield = View.GetFieldEditor<ComboFieldEditor>("FDiscStyle", updateRow);
                    List<EnumItem> enumList = new List<EnumItem>();
                    foreach (KeyValuePair<int, string> pair in dic_Discount_Type[discKindId])
                    {
                        EnumItem enumItem = new EnumItem();
                        enumItem.Value = pair.Key.ToString();
                        enumItem.Caption = new LocaleValue(pair.Value);
                        enumList.Add(enumItem);
                    }
                    // The editor was fetched for updateRow, so only that row's dropdown gets these
                    // items.
                    combofield.SetComboItems(enumList);
                    View.UpdateView("FDiscKind", updateRow);
                    break;
                default:
                    break;
            }
            base.DataChanged(e);
        }

        /// <summary>
        /// 随机折扣 Tab  显示或隐藏
        /// </summary>
        private void HideOrShowRandomDiscTab()
        {
            bool hasRandomDiscTab = false; // 是否存在  折扣类别=‘随机折扣’
            Entity entity = this.Model.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection rows = this.Model.GetEntityDataObject(entity);
            for (int i = 0; i < rows.Count; i++)
            {
                // The first row of kind 4 is enough to show the tab, and an empty grid hides it.
                if (Convert.ToInt16(rows[i]["FDiscKind"]) == 4)
                {
                    hasRandomDiscTab = true;
                    break;
                }
            }
            // This runs after binding and on every kind change, so the tab follows the rows as
            // they are edited.
            View.GetControl("FTab_Random").Visible = hasRandomDiscTab;
        }

        /// <summary>
        /// 检查 折扣比率、概率  字段值
        /// </summary>
        private bool VerifyRandomTabEntity()
        {
            // Each FEntityProbability row is a discount interval from FDiscRateLow to FDiscRateUp
            // with probability FRandomRate. The rules are: up is not below low, no low or up
            // repeats across rows, the probabilities sum to exactly 100, and no two intervals
            // overlap once sorted by low.
            List<DisRate> ratelist = new List<DisRate>();
            try
            {
                decimal rateTotal = new decimal(0);
                Entity entity = this.Model.BusinessInfo.GetEntity("FEntityProbability");
                DynamicObjectCollection rows = this.Model.GetEntityDataObject(entity);
                for (int i = 0; i < rows.Count; i++)
                {
                    // Rates are summed across all rows before the total is compared, so an empty
                    // grid gives 0 and fails the total check.
                    rateTotal = rateTotal + decimal.Parse(rows[i]["FRandomRate"].ToString());
                    decimal low = decimal.Parse(rows[i]["FDiscRateLow"].ToString());
                    decimal up = decimal.Parse(rows[i]["FDiscRateUp"].ToString());
                    if (up < low)
                    {
                        View.ShowErrMessage("折扣上限不能小于折扣下限。");
                        return false;
                    }
                    // Each new row is compared only with the rows already accepted, so every pair
                    // is checked once.
                    foreach (DisRate item in ratelist)
                    {
                        if (item.low == low)
                        {
                            View.ShowErrMessage("折扣下限不能重复。");
                            return false;
                        }
                        if (item.up == up)
                        {
                            View.ShowErrMessage("折扣上限不能重复。");
                            return false;
                        }
                    }

                    ratelist.Add(new DisRate(low, up));
                }
                // The total must equal 100 exactly: 30, 30 and 40 pass, while three rows of 33.3
                // give 99.9 and fail.
                if (rateTotal != 100)
                {
                    View.ShowErrMessage("随机概率总和必须为100。");
                    return false;
                }
                // 对集合按折扣下限进行升序排序
                ratelist.Sort(DisRate.Compare);
                for (int i = 0; i < ratelist.Count; i++)
                {
                    // The last interval has no next one to compare with.
                    if (i != ratelist.Count - 1)
                    {
                        // After sorting, only neighbours need comparing. An interval may end where
                        // the next begins: [0,50] then [50,80] passes, while [0,60] then [50,80]
                        // fails because 60 > 50.
                        if (ratelist[i].up > ratelist[i + 1].low)
                        {
                            View.ShowErrMessage("折扣区间不允许重叠。");
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure inside the check, such as a value decimal.Parse cannot read, is
                // shown as its message and counts as a failed check.
                View.ShowErrMessage(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 单据界面条形菜单点击事件（ 菜单、快捷栏菜单以及按钮栏菜单）
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":  //禁用
                    // Whatever ValidateSchemaInBill returns becomes e.Cancel, so a true result
                    // stops the disable action for this scheme (table T_CRM_DiscPrefScheme, field
                    // FDISCOUNTSCHEME).
                    e.Cancel = this.ValidateSchemaInBill("T_CRM_DiscPrefScheme", "FDISCOUNTSCHEME", "会员折扣优惠方案");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 折扣比率上下限
    /// </summary>
    struct DisRate
    {
        public decimal low;

        public decimal up;

        public DisRate(decimal low, decimal up)
        {
            this.low = low;
            this.up = up;
        }

        /// <summary>
        /// Orders intervals by low only. Ties cannot reach the sort, because VerifyRandomTabEntity
        /// rejects a repeated low before sorting.
        /// </summary>
        public static int Compare(DisRate left, DisRate right)
        {
            return left.low.CompareTo(right.low);
        }
    }
}
