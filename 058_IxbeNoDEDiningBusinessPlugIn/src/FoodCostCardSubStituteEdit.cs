/*
 * Drives a bill whose main rows (FEntityMainItems) each own substitute rows (FSubEntity), and
 * keeps an order-goods flag on exactly one of a main row and its substitutes. Ticks and unticks of
 * that flag in DataChanged clear or restore the competing flag. BeforeUpdateValue blocks changes
 * that would leave no owner or that sit on a substitute without material, and BeforeSave rejects
 * any main row whose flag count is not one. Substitute material pickers hide materials already
 * used under the same main row, toolbar items open a batch form after permission and status
 * checks, and a registered rule copies a changed main priority to the other main rows.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DependencyRules;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.MFG;
using IxbeNo.Core.MFG.EntityHelper;
using IxbeNo.Core.MFG.Utils;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.TALNOVEL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// The framework calls these overrides as the bill raises its events; the class keeps no fields
    /// of its own, so all shared state lives in the bill model and view.
    /// </summary>
    public class FoodCostCardSubStituteEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 界面初始化事件
        /// </summary>
        /// <param name="e"></param>
        [Description("成本卡替代方案单据插件")]
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Reads the id list the parent form stored in its session under FormInputParam and
            // gives it to the open parameter; when the parameter is not a BillOpenParameter, the
            // list is read but not applied.
            IDList parentForm = MFGBillUtil.GetParentFormSession<IDList>(base.View, "FormInputParam");
            if (e.Paramter is BillOpenParameter)
            {
                (e.Paramter as BillOpenParameter).IdList = parentForm;
            }
            //优先级联动
            this.View.RuleContainer.AddPluginRule("FEntityMainItems", RaiseEventType.OnPropertyChanged, new Action<DynamicObject, object>(this.PriorityChanged), new string[]
            {
                "FMainPriority"
            });
        }
        /// <summary>
        /// 创建新的数据实体
        /// </summary>
        /// <param name="e"></param>
        public override void CreateNewData(BizDataEventArgs e)
        {
            base.CreateNewData(e);
            object NewDataObject = null;
            // A parent form may hand over a prepared data object under NewDataObject; without a
            // parent view, or with an empty slot, the framework's default new data stays.
            if (base.View.ParentFormView != null)
            {
                base.View.ParentFormView.Session.TryGetValue("NewDataObject", out NewDataObject);
            }
            if (NewDataObject != null)
            {
                e.BizDataObject = (NewDataObject as DynamicObject);
                // The slot is set to null right after use, so the same handed-over object is not
                // picked up by a later new bill.
                base.View.ParentFormView.Session["NewDataObject"] = null;
            }
        }
        /// <summary>
        /// 工具栏菜单点击
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            string barItemKey;
            // tbBatchCancel opens the batch form in Cancel mode, tbBatchSet falls through to
            // Replace mode, and every other key returns without action.
            if ((barItemKey = e.BarItemKey) != null)
            {
                if (!(barItemKey == "tbBatchCancel"))
                {
                    if (!(barItemKey == "tbBatchSet"))
                    {
                        return;
                    }
                }
                else
                {
                    this.ShowBatchSubStitueForm(FCCSubType.Cancel);
                    return;
                }
                this.ShowBatchSubStitueForm(FCCSubType.Replace);
            }
        }
        /// <summary>
        /// 单击明细工具栏事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            string barItemKey;
            // Only tbDeleteSubEntry on the substitute grid's toolbar is handled here; other entry
            // toolbar keys are left to the base class.
            if ((barItemKey = e.BarItemKey) != null && barItemKey == "tbDeleteSubEntry")
            {
                this.DeleteSubEntry();
            }
        }
        /// <summary>
        /// 校验当前界面权限
        /// </summary>
        /// <param name="formId">表单id</param>
        /// <param name="permission">权限id</param>
        /// <returns></returns>
        private bool ValidatePermission(string formId, string permission)
        {
            Context ctx = this.Context;
            // Asks the permission service whether the current user holds the given permission item
            // on formId, within the subsystem of this bill's model; only Passed is returned, so
            // any message in the result is dropped.
            PermissionAuthResult result = PermissionServiceHelper.FuncPermissionAuth(ctx, new BusinessObject
            {
                Id = formId,
                SubSystemId = this.View.Model.SubSytemId
            }, permission);
            return result.Passed;
        }
        /// <summary>
        /// 显示批量替代方案表单
        /// </summary>
        /// <param name="subType"></param>
        public void ShowBatchSubStitueForm(FCCSubType subType = FCCSubType.Replace)
        {
            // The permission checks run in order and the first failure shows its message and
            // stops: first the mode-specific right on the substitution form, then the edit right
            // on the food material list, which both modes need.
            if (subType == FCCSubType.Cancel && !this.ValidatePermission("JALMEREN_Substitution", "5b9b576b0acfb1"))
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("没有“成本卡替代方案”的“批量取消替代”权限！", "016072000018126", SubSystemType.MFG, new object[0]), "", MessageBoxType.Notice);
                return;
            }
            if (subType == FCCSubType.Replace && !this.ValidatePermission("JALMEREN_Substitution", "5b9b573e0acfaf"))
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("没有“成本卡替代方案”的“批量设置替代”权限！", "016072000018127", SubSystemType.MFG, new object[0]), "", MessageBoxType.Notice);
                return;
            }
            if (!this.ValidatePermission("DE_TALNOVEL_FoodMaterialList", "f323992d896745fbaab4a2717c79ce2e"))
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("没有“食品成本卡”的修改权限！", "016072000018128", SubSystemType.MFG, new object[0]), "", MessageBoxType.Notice);
                return;
            }
            DynamicObject dataObject = this.Model.DataObject;
            // Only a bill in status C passes; any other status, or a missing value read as null,
            // is refused.
            if ("C" != dataObject.GetDynamicValue<string>("DocumentStatus", null))
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("成本卡替代方案未审核不允许进行批量设置！", "015072000018129", SubSystemType.MFG, new object[0]), "", MessageBoxType.Notice);
                return;
            }
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FEntityMainItems");
            DynamicObjectCollection mainRows = this.Model.GetEntityDataObject(entryEntity);
            FCCBatchSubStitueOption fCCBatchSubStitueOption = new FCCBatchSubStitueOption();
            fCCBatchSubStitueOption.SubType = subType;
            // The option carries the bill id as a string, the use organisation id (0 when absent),
            // the live main-row collection and one material id per main row in row order, with 0
            // for rows that have no material.
            fCCBatchSubStitueOption.ReplaceID = dataObject.GetDynamicValue<string>("ID", null);
            fCCBatchSubStitueOption.UseOrgId = dataObject.GetDynamicValue("UseOrgId_Id", 0L);
            fCCBatchSubStitueOption.MainReplaceMaterialRows = mainRows;
            fCCBatchSubStitueOption.mainMaterialIdList = (from p in mainRows
                                                          select p.GetDynamicValue("MaterialID_Id", 0L)).ToList<long>();
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Default;
            dynamicFormShowParameter.FormId = "JALMEREN_SubBatchSet";
            // The batch form receives the option through CustomComplexParams under the key
            // FCCBatchSubStitueOption.
            dynamicFormShowParameter.CustomComplexParams.Add("FCCBatchSubStitueOption", fCCBatchSubStitueOption);
            this.View.ShowForm(dynamicFormShowParameter);
        }
        /// <summary>
        /// 自定义事件
        /// </summary>
        /// <param name="e"></param>
        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);
            if (e.EventName == "BatchReplaceEventName")
            {
                // The event arguments carry a page id; the view with that id is closed when
                // GetView finds it, and nothing happens when it returns null.
                IDynamicFormView view = base.View.GetView(e.EventArgs.ToString());
                view?.Close();
            }
        }
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            string key;
            if ((key = e.Key) != null)
            {
                if (!(key == "FOrderGoods"))
                {
                    if (!(key == "FSubOrderGoods"))
                    {
                        return;
                    }
                }
                else
                {
                    // A main-row flag may be ticked but never unticked by the user; clearing it is
                    // left to DataChanged, which writes the data object directly.
                    if (!Convert.ToBoolean(e.Value))
                    {
                        e.Cancel = true;
                    }
                    return;
                }
                // Ticking or unticking FSubOrderGoods is refused on a substitute row that has no
                // substitute material, with a prompt to pick one first.
                object subMaterial = base.Model.GetValue("FSubMaterialID", e.Row);
                if (ObjectUtils.IsNullOrEmpty(subMaterial))
                {
                    e.Cancel = true;
                    base.View.ShowErrMessage("请先选择替代物料！", "", MessageBoxType.Notice);
                }
            }
        }
        /// <summary>
        /// 数据变化事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string key;
            if ((key = e.Field.Key) != null)
            {
                if (!(key == "FOrderGoods"))
                {
                    if (!(key == "FSubOrderGoods"))
                    {
                        return;
                    }
                }
                else
                {
                    // Only a tick goes further, because an untick of the main flag is already
                    // cancelled in BeforeUpdateValue.
                    if (!Convert.ToBoolean(e.NewValue))
                    {
                        return;
                    }
                    // e.Row is the main row just ticked, and its own substitute collection is read
                    // through the sub-entry property rather than from the grid currently shown.
                    DynamicObjectCollection mainItems = base.View.Model.DataObject["EntityMainItems"] as DynamicObjectCollection;
                    DynamicObject mainItem = mainItems[e.Row];
                    EntryEntity subEntryEntity = base.View.BusinessInfo.GetEntryEntity("FSubEntity");
                    DynamicObjectCollection subRows = subEntryEntity.DynamicProperty.GetValue(mainItem) as DynamicObjectCollection;
                    // When no substitute of this row has a material, there is no substitute flag
                    // to take over and the tick stands alone.
                    if (!subRows.Any((DynamicObject p) => p.GetDynamicValue("SubMaterialID_Id", 0L) != 0L))
                    {
                        return;
                    }
                    // Only reached when some substitute row has a material; the flagged substitute,
                    // if any, is cleared, and nothing is done when none carries the flag. Seq is 1-based,
                    // so seq 3 clears row index 2.
                    DynamicObject flaggedSub = subRows.FirstOrDefault((DynamicObject p) => p.GetDynamicValue("SubOrderGoods", false));
                    if (flaggedSub == null)
                    {
                        return;
                    }
                    int flaggedRow = flaggedSub.GetDynamicValue("seq", 0) - 1;
                    // Unlike the substitute branch below, which writes the data object and redraws
                    // the grid itself, this clear goes through Model.SetValue.
                    this.Model.SetValue("FSubOrderGoods", false, flaggedRow);
                    return;
                }
                // For a substitute change, the owning main row is taken as the current row of the
                // main grid, whose substitutes the substitute grid shows.
                DynamicObjectCollection mainRows = base.View.Model.DataObject["EntityMainItems"] as DynamicObjectCollection;
                int entryCurrentRowIndex = this.Model.GetEntryCurrentRowIndex("FEntityMainItems");
                // Ticking a substitute takes the flag from the main row if it holds it, otherwise
                // from another flagged substitute; unticking hands it back to the main row.
                // Example: main ticked, then substitute 2 ticked, so main OrderGoods becomes
                // false.
                if (Convert.ToBoolean(e.NewValue))
                {
                    bool mainOrderGoods = Convert.ToBoolean(this.Model.GetValue("FOrderGoods", entryCurrentRowIndex));
                    if (mainOrderGoods)
                    {
                        // Written straight into the data object, bypassing Model.SetValue, so the
                        // untick rule for FOrderGoods in BeforeUpdateValue does not stop it; the
                        // row is redrawn at the end.
                        mainRows[entryCurrentRowIndex]["OrderGoods"] = false;
                    }
                    else
                    {
                        EntryEntity subEntryEntity = base.View.BusinessInfo.GetEntryEntity("FSubEntity");
                        DynamicObjectCollection subRows = this.Model.GetEntityDataObject(subEntryEntity);
                        // Picks the other substitute that still holds the flag, skipping the row
                        // just ticked; nothing is cleared when no other substitute is flagged and
                        // the main ingredient is not either.
                        DynamicObject flaggedSub = subRows.Where((DynamicObject p) => p.GetDynamicValue("SubOrderGoods", false) && p.GetDynamicValue("seq", 0) - 1 != e.Row).FirstOrDefault<DynamicObject>();
                        if (flaggedSub != null)
                        {
                            // seq 2 maps to index 1 of the same collection; the grid row is
                            // redrawn because the value was written directly rather than through
                            // the model.
                            int flaggedRow = flaggedSub.GetDynamicValue("seq", 0) - 1;
                            subRows[flaggedRow]["SubOrderGoods"] = false;
                            base.View.UpdateView("FSubEntity", flaggedRow);
                        }
                    }
                }
                else
                {
                    // Unticking a substitute flag returns the flag to the main row, so the row
                    // still has one owner.
                    mainRows[entryCurrentRowIndex]["OrderGoods"] = true;
                }
                // Runs for every substitute change, so directly written OrderGoods values show up
                // in the main grid.
                base.View.UpdateView("FEntityMainItems", entryCurrentRowIndex);
            }
        }
        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            StringBuilder errorMsg = new StringBuilder();
            // CheckData appends one line per failing main row, so all offending rows are reported
            // in one message before the save is cancelled.
            if (!this.CheckData(ref errorMsg))
            {
                this.View.ShowErrMessage(errorMsg.ToString(), "", MessageBoxType.Notice);
                e.Cancel = true;
                return;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Only FSubMaterialID gets an exclusion filter; for any other field the string stays
            // empty and the lookup is left unchanged.
            string exclusionFilter = string.Empty;
            string fieldKey;
            if ((fieldKey = e.FieldKey) != null)
            {
                if (fieldKey == "FSubMaterialID")
                {
                    exclusionFilter = this.BeforeSubMaterialF7();
                }
            }
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(exclusionFilter))
            {
                return;
            }
            // With no existing filter the exclusion is used alone; otherwise it is joined with AND
            // so both conditions must hold.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
            {
                e.ListFilterParameter.Filter = exclusionFilter;
                return;
            }
            IRegularFilterParameter listFilterParameter = e.ListFilterParameter;
            listFilterParameter.Filter = listFilterParameter.Filter + " AND " + exclusionFilter;
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // The same exclusion applies when a material is entered by number, so typing a code
            // cannot bring in a material that the picker would hide.
            string exclusionFilter = string.Empty;
            string baseDataFieldKey;
            if ((baseDataFieldKey = e.BaseDataFieldKey) != null)
            {
                if (baseDataFieldKey == "FSubMaterialID")
                {
                    exclusionFilter = this.BeforeSubMaterialF7();
                }
            }
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(exclusionFilter))
            {
                return;
            }
            // Mirrors the picker: use the exclusion alone on an empty filter, else join it with
            // AND.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.Filter))
            {
                e.Filter = exclusionFilter;
                return;
            }
            e.Filter = e.Filter + " AND " + exclusionFilter;
        }

        private string BeforeSubMaterialF7()
        {
            EntryEntity entryEntity = base.View.BusinessInfo.GetEntryEntity("FSubEntity");
            DynamicObjectCollection subRows = this.Model.GetEntityDataObject(entryEntity);
            // The substitute collection belongs to the current main row, reached through Parent,
            // so the excluded set covers only that row's main material and its own substitutes.
            DynamicObject mainRow = subRows.Parent as DynamicObject;
            long mainMaterialId = mainRow.GetDynamicValue("MaterialID_Id", 0L);
            // Rows without a material add 0 to the list. Example: substitutes 101 and an empty row
            // under main material 55 give " FMaterialId not in (101,0,55) ".
            List<long> materialIds = (from p in subRows
                               select p.GetDynamicValue("SubMaterialID_Id", 0L)).ToList<long>();
            materialIds.Add(mainMaterialId);
            return string.Format(" FMaterialId not in ({0}) ", string.Join<long>(",", materialIds));
        }


        private void SetMainDefKeyItem()
        {
            DynamicObjectCollection mainRows = (DynamicObjectCollection)this.View.Model.DataObject["EntityMainItems"];
            bool hasKeyItem = mainRows.Any((DynamicObject w) => w.GetDynamicObjectItemValue<bool>("IsKeyItem", false));
            if (!hasKeyItem)
            {
                this.View.Model.SetValue("FIsKeyItem", true, 0);
                this.View.UpdateView("FEntityMainItems");
            }
        }
        private void SetSubsDefKeyItem(int row = 0)
        {
            DynamicObjectCollection subRows = (DynamicObjectCollection)this.View.Model.DataObject["SubEntity"];
            bool hasKeyItem = subRows.Any((DynamicObject w) => w.GetDynamicObjectItemValue<bool>("SubIsKeyItem", false));
            if (!hasKeyItem)
            {
                this.View.Model.SetValue("FSubIsKeyItem", true, row);
                this.View.UpdateView("FSubEntity");
                return;
            }
            IEnumerable<long> otherPriorities = from x in subRows.Where((DynamicObject x) => subRows.IndexOf(x) != row)
                                           select OtherExtend.ConvertTo<long>(x["Priority"], 0L);
            if (otherPriorities.Count<long>() == 0)
            {
                return;
            }
            object subMaterial = this.Model.GetValue("FSubMaterialID", row);
            if (subMaterial == null)
            {
                this.Model.SetValue("FPriority", otherPriorities.Max() + 1L, row);
            }
            this.Model.SetValue("FSubIsKeyItem", true, row);
        }

        /// <summary>
        /// 主料是否是关键料字段变更
        /// </summary>
        /// <param name="row"></param>
        private void SetMainItemKey(int row)
        {
            int entryRowCount = this.Model.GetEntryRowCount("FEntityMainItems");
            if (entryRowCount <= 1)
            {
                return;
            }
            bool isKeyItem = MFGBillUtil.GetValue<bool>(this.Model, "FIsKeyItem", row, false, null);
            if (!isKeyItem)
            {
                return;
            }
            for (int i = 0; i < entryRowCount; i++)
            {
                if (i != row)
                {
                    this.View.Model.SetValue("FIsKeyItem", false, i);
                }
            }
        }

        /// <summary>
        /// 替代料是否置为关键料变更
        /// </summary>
        /// <param name="row"></param>
        /// <param name="newValue"></param>
        private void SetSubsItemKey(int row, object newValue)
        {
            bool isCleared = !(bool)newValue;
            if (!isCleared)
            {
                int priority = MFGBillUtil.GetValue<int>(this.Model, "FPriority", row, 0, null);
                Entity entity = this.View.Model.BusinessInfo.GetEntryEntity("FSubEntity");
                DynamicObjectCollection subRows = this.Model.GetEntityDataObject(entity);
                IEnumerable<DynamicObject> samePriorityRows = (from w in subRows
                                                         where w.GetDynamicObjectItemValue<int>("Priority", 0) == priority
                                                         select w).ToList<DynamicObject>();
                foreach (DynamicObject subRow in samePriorityRows)
                {
                    int rowIndex = this.View.Model.GetRowIndex(entity, subRow);
                    if (rowIndex != row)
                    {
                        this.View.Model.SetValue("FSubIsKeyItem", false, rowIndex);
                    }
                }
            }
        }
        /// <summary>
        /// 优先级联动其他行填充相同数据
        /// </summary>
        /// <param name="dyObj"></param>
        /// <param name="obj"></param>
        private void PriorityChanged(DynamicObject dyObj, object obj)
        {
            Entity entity = this.View.Model.BusinessInfo.GetEntryEntity("FEntityMainItems");
            DynamicObjectCollection mainRows = this.View.Model.GetEntityDataObject(entity);
            int priority = dyObj.GetDynamicObjectItemValue<int>("MainPriority", 0);
            int seq = dyObj.GetDynamicObjectItemValue<int>("Seq", 0);
            // dyObj is the main row whose FMainPriority changed; its value is written to every
            // other row, with Seq 1-based so Seq 3 skips index 2. Example: setting 5 on row 1 of
            // three sets rows 2 and 3 to 5.
            for (int i = 0; i < mainRows.Count; i++)
            {
                if (i != dyObj.GetDynamicObjectItemValue<int>("Seq", 0) - 1)
                {
                    this.View.Model.SetValue("FMainPriority", priority, i);
                }
            }
        }
        private void DeleteSubEntry()
        {
            EntryEntity entryEntity = base.View.BusinessInfo.GetEntryEntity("FSubEntity");
            DynamicObjectCollection subRows = this.Model.GetEntityDataObject(entryEntity);
            // With no substitute rows there is no selection that could hold the flag.
            if (subRows.Count == 0)
            {
                return;
            }
            // Selected substitute indexes are sorted ascending and scanned only until the first
            // one carrying SubOrderGoods.
            List<int> selectedRows = (from i in base.View.GetControl<EntryGrid>(entryEntity.Key).GetSelectedRows()
                              orderby i
                              select i).ToList<int>();
            foreach (int selectedRow in selectedRows)
            {
                if (subRows[selectedRow].GetDynamicValue("SubOrderGoods", false))
                {
                    EntryEntity mainEntryEntity = base.View.BusinessInfo.GetEntryEntity("FEntityMainItems");
                    DynamicObjectCollection mainRows = this.Model.GetEntityDataObject(mainEntryEntity);
                    int entryCurrentRowIndex = this.Model.GetEntryCurrentRowIndex("FEntityMainItems");
                    // The current main row takes the flag back, written directly and then redrawn,
                    // so it holds the single order flag that CheckData requires without that
                    // substitute.
                    mainRows[entryCurrentRowIndex]["OrderGoods"] = true;
                    base.View.UpdateView("FEntityMainItems", entryCurrentRowIndex);
                    break;
                }
            }
        }
        /// <summary>
        /// 检查食品替代方案有且仅有一个订货标签
        /// </summary>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        private bool CheckData(ref StringBuilder sMsg)
        {
            bool result = true;
            EntryEntity entryEntity = base.View.BusinessInfo.GetEntryEntity("FEntityMainItems");
            DynamicObjectCollection mainRows = this.Model.GetEntityDataObject(entryEntity);
            EntryEntity subEntryEntity = base.View.BusinessInfo.GetEntryEntity("FSubEntity") as SubEntryEntity;
            foreach (DynamicObject mainRow in mainRows)
            {
                // Main rows with no material are skipped, so blank rows never fail the check.
                if (mainRow.GetDynamicValue("MaterialID_Id", 0L) != 0L)
                {
                    bool mainOrderGoods = mainRow.GetDynamicValue("OrderGoods", false);
                    DynamicObjectCollection subRows = subEntryEntity.DynamicProperty.GetValue(mainRow) as DynamicObjectCollection;
                    int subOrderGoodsCount = subRows.Where((DynamicObject p) => p.GetDynamicValue("SubOrderGoods", false)).Count<DynamicObject>();
                    // The main flag counts as one more beside the substitutes. Example: main
                    // ticked plus one ticked substitute gives 2 and no ticks gives 0; both fail,
                    // and only a total of 1 passes.
                    int orderGoodsCount = mainOrderGoods ? (subOrderGoodsCount + 1) : subOrderGoodsCount;
                    if (orderGoodsCount != 1)
                    {
                        DynamicObject material = mainRow.GetDynamicValue<DynamicObject>("MaterialID", null);
                        // The message names the main material by its Name value.
                        string materialName = material["Name"].ToString();
                        sMsg.AppendLine(string.Format("替代方案主料{0}及其所属替代料不满足订货标签有且仅有一条限制!", materialName));
                        result = false;
                    }
                }
            }
            // True only when every main row with a material had exactly one flag.
            return result;
        }
    }
}
