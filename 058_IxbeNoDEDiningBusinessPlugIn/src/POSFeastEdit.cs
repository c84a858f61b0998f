/*
 * Maintains a feast set-menu bill in which the main entry FENTITY lists foods with an in-feast
 * price and a quantity, and the sub-entry FSubEntity holds replacement foods for one main food.
 * Two binding descriptors in dict tie the FFOOD and FCHANGEFOOD fields to their host entries. Row
 * clicks and FFOOD changes store the current main food in the FCHANGEFOOD descriptor's MutexValue,
 * and BeforeUpdateValue checks that value before a replacement food can be entered. F7 lookups on
 * either field get an extra filter built from its descriptor, and the bill total FPrice is
 * recomputed from the main entry whenever a price, a quantity or the row set changes.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 酒席套餐维护插件
    /// </summary>
    [Description("餐饮酒席套餐维护表单插件")]
    public class POSFeastEdit : Kingdee.BOS.Core.Bill.PlugIn.AbstractBillPlugIn
    {
        // 绑定关系
        private Dictionary<string, NestedEntryEventArgs> dict;

        /// <summary>
        /// The constructor runs once per plug-in instance, so the two binding entries in dict belong
        /// to this feast form only.
        /// </summary>
        public POSFeastEdit()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, NestedEntryEventArgs>();
                // Binding for the main food field, hosted in FENTITY and keyed by FoodID;
                // EntityRowClick reads its CurrentRowKey after a main-entry row is clicked.
                dict.Add("FFOOD", new NestedEntryEventArgs
                {
                    Name = "FFOOD",
                    PrimaryKey = "FoodID",
                    ForeignKey = string.Empty,
                    MapObjKey = "Food",
                    HostEntry = "FENTITY",
                });
                // Binding for the replacement food field, hosted in FSubEntity; its MutexValue
                // carries the main food the replacements belong to and is set from FENTITY clicks
                // and FFOOD changes.
                dict.Add("FCHANGEFOOD", new NestedEntryEventArgs
                {
                    Name = "FCHANGEFOOD",
                    PrimaryKey = "FoodID",
                    MapObjKey = "ChangeFood",
                    HostEntry = "FSubEntity"
                });
            }
        }

        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
            string key = e.Key.ToUpper();
            switch (key)
            {
                // Clicking a sub-entry row leaves currMainEntryKey and MutexValue unchanged, so
                // the main food selected before stays the parent.
                case "FSUBENTITY":
                    break;
                case "FENTITY":
                    // 记录主酒席食品
                    this.SetCurrentRowKey(e, dict["FFOOD"]);
                    // The key recorded into the FFOOD descriptor becomes both the current main
                    // food and the FCHANGEFOOD MutexValue that BeforeUpdateValue checks.
                    this.currMainEntryKey = dict["FFOOD"].CurrentRowKey;
                    dict["FCHANGEFOOD"].MutexValue = this.currMainEntryKey;
                    break;
                default:
                    // For any other entity only currMainEntryKey is cleared; the FCHANGEFOOD
                    // MutexValue keeps its last value.
                    this.currMainEntryKey = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// F7打开前主键过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeF7SelectEventArgs e)
        {
            string key = e.FieldKey.ToUpper();
            if (dict.ContainsKey(key))
            {
                // Only FFOOD and FCHANGEFOOD lookups get a descriptor filter, built for the row
                // being edited.
                string filter = this.GetSubEntityFilter(dict[key], e.Row);
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter += filter;
                }
                else
                {
                    // An existing list filter is kept and narrowed, e.g. "A" becomes "A AND "
                    // followed by the descriptor filter.
                    e.ListFilterParameter.Filter += " AND " + filter;
                }
            }
        }

        /// <summary>
        /// 更新值前忽略插件逻辑
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeUpdateValue(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeUpdateValueEventArgs e)
        {
            string key = e.Key.ToUpper();
            if (dict.ContainsKey(key))
            {
                if (key == "FCHANGEFOOD")
                {
                    // 指定的食品为空
                    if (string.IsNullOrEmpty(dict["FCHANGEFOOD"].MutexValue) || dict["FCHANGEFOOD"].MutexValue == "0")
                    {
                        // A replacement food needs a main food, so an empty or "0" MutexValue
                        // cancels the update with a message.
                        this.View.ShowMessage(ResManager.LoadKDString("请先指定酒席食品", "016035000000014", SubSystemType.POS));
                        e.Cancel = true;
                        // The base handler still runs on the cancel path, so it sees e.Cancel
                        // already set.
                        base.BeforeUpdateValue(e);
                        return;
                    }
                }
                // For both bound fields the descriptor's change handling is applied before the
                // base handler runs.
                this.IgnoreChange(e, dict[key]);
            }
            base.BeforeUpdateValue(e);
        }

        /// <summary>
        /// 数据更改事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string key = e.Field.Key.ToUpper();
            // 更新可更换命键的指定时，要清空子单据体
            if (key == "FFOOD")
            {
                var subEntity = this.View.BillBusinessInfo.GetEntity("FSubEntity");
                DynamicObjectCollection entities = this.View.Model.GetEntityDataObject(subEntity);
                // The sub-entry rows are replacements for the old main food, so they are cleared
                // when the value changes.
                if (!ReferenceEquals(e.NewValue, e.OldValue))
                {
                    entities.Clear();
                }
                // A null new value gives an empty key, which BeforeUpdateValue then treats as no
                // main food chosen.
                this.currMainEntryKey = e.NewValue != null ? e.NewValue.ToString() : string.Empty;
                dict["FCHANGEFOOD"].MutexValue = this.currMainEntryKey;
                this.View.UpdateView("FSubEntity");
            }
            if (key == "FINFEASTPRICE" || key == "FFOODQTY")
            {
                UpdatePrice();
            }
        }
        
        /// <summary>
        /// 更新套餐总价
        /// </summary>
        private void UpdatePrice()
        {
            // Sums InFeastPrice × FoodQty over every FENTITY row; e.g. rows (12.5, 2) and (30, 1)
            // give 55, and an empty entry gives 0.
            var entity = this.View.BillBusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection entities = this.View.Model.GetEntityDataObject(entity);
            decimal actPrice = new decimal(0);
            foreach (DynamicObject item in entities)
            {
                actPrice+=(decimal)item["InFeastPrice"] * (decimal)item["FoodQty"];
            }
            this.Model.SetValue("FPrice", actPrice);
            this.View.UpdateView("FPrice");
        }

        public override void AfterEntryBarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            if (string.Equals(e.ParentKey, "FENTITY", StringComparison.OrdinalIgnoreCase))
            {
                // Copying or deleting a row changes the row set without an edit to price or
                // quantity, so the total is recomputed here as well as in DataChanged.
                if (e.BarItemKey == "tbCopyline" || e.BarItemKey == "tbDeleteline")
                {
                    UpdatePrice();
                }
            }
        }

        /// <summary>
        /// 当前行的酒席食品
        /// </summary>
        private string currMainEntryKey = string.Empty;
    }
}
