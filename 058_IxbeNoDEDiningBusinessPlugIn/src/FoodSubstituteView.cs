/*
 * Lets the user edit substitute-material plans for the items of a cost card and then hand the
 * result back to the cost card that opened this form. The parent puts its selected cost-card rows
 * in its session under SelBomChItems. OnInitialize takes them, and BeforeBindData lays them out as
 * main rows, each with child substitute rows, grouped by ReplaceGroup. The user can add more
 * cost-card rows through the FMaterialID picker, or copy the substitutes of an existing plan onto
 * the selected main rows by choosing FReplaceNO. mat_replaceIdDic tracks which plan each main
 * material came from. The Return button validates the grid and returns both the data object and
 * that dictionary to the parent.
 */
#region
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.DE.Common;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using CommonServiceHelper = IxbeNo.DE.ServiceHelper.CommonServiceHelper;
#endregion
namespace IxbeNo.DE.Dining.Business.PlugIn
 {
    /// <summary>
    /// 成本卡替代方案设置视图插件
    /// </summary>
    [Description("成本卡替代方案设置视图插件")]
    public class FoodSubstituteView : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Cost-card entry rows handed over by the parent form. Each row's Parent is read as the
        /// cost-card header, which supplies the use organisation and the bill Id.
        /// </summary>
        protected IEnumerable<DynamicObject> BomChItems;
        /// <summary>
        /// DataChanged reacts to FReplaceNO edits only while this is true.
        /// </summary>
        protected bool dataChange = true;
        /// <summary>
        /// Maps a main material Id to the Id of the substitute plan its child rows were last copied
        /// from. A value of 0 means no plan. Entries are written by SetMat_ReplaceIdDic and
        /// ClearReplaceId, read by EntityRowClick, and returned to the parent.
        /// </summary>
        protected Dictionary<long, long> mat_replaceIdDic = new Dictionary<long, long>();
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            if (this.View.ParentFormView != null)
            {
                object paramObject;
                // The parent's session is the hand-over channel for the selected rows. Nothing is
                // loaded when there is no parent view or no entry.
                this.View.ParentFormView.Session.TryGetValue("SelBomChItems", out paramObject);
                if (paramObject != null)
                {
                    this.BomChItems = paramObject as IEnumerable<DynamicObject>;
                    // The session entry is cleared once it has been taken, so a later opening of
                    // this form does not pick up the same rows again.
                    this.View.ParentFormView.Session["SelBomChItems"] = null;
                }
            }
            // The title comes from a localized resource string shown in the user's locale.
            this.View.SetFormTitle(new LocaleValue(
                ResManager.LoadKDString("成本卡替代设置", "016061000001058", SubSystemType.MOB), this.View.Context.UserLocale.LCID));
        }

        /// <summary>
        /// Runs before the model is shown. It fills the grid from BomChItems and leaves an empty
        /// grid when nothing was handed over.
        /// </summary>
        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);
            if (BomChItems == null || BomChItems.Count() <= 0) return;
            // The use organisation is read from the header of the first item, so all handed-over
            // items are treated as belonging to one cost card.
            View.Model.SetValue("FUseOrgId", CommonExpand.GetDynamicValue<long>(BomChItems.First().Parent as DynamicObject, "UseOrgId_Id", 0));
            // DeleteNullRows must run after this, because BindBomChItems can leave rows that have
            // no material.
            this.BindBomChItems();
            // 删除空白行
            this.DeleteNullRows("FEntityMainItems", "MaterialID_Id");
        }

        /// <summary>
        /// Combines a per-field filter with any filter the list already has. FMaterialID gets no
        /// filter here, because its handler cancels the standard picker and leaves filterStr empty.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            var filterStr = string.Empty;
            switch (e.FieldKey)
            {
                case "FMaterialID":       // 物料按钮处理
                    // 主物料明细集合
                    this.BeforeMainMaterialF7(e);
                    break;
                case "FReplaceNO":
                    filterStr = this.BeforeReplaceNoF7(e);
                    break;
            }

            // An empty filter string means there is nothing to add, including after the
            // FMaterialID branch.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(filterStr)) return;

            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
            {
                e.ListFilterParameter.Filter = filterStr;
            }
            else
            {
                // Conditions are joined with AND, so the existing list filter still applies.
                e.ListFilterParameter.Filter = e.ListFilterParameter.Filter + " AND " + filterStr;
            }

        }

        /// <summary>
        /// Only FReplaceNO is handled. A non-empty value copies that plan onto the selected main
        /// rows. Clearing it resets the plan Id of the selected materials to 0.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            if (!this.dataChange)
            {
                return;
            }

            switch (e.Field.Key)
            {
                case "FReplaceNO":
                    if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.NewValue))
                    {
                        // 设置子BOM值
                        SetRepInfo(Convert.ToString(e.NewValue));
                    }
                    else
                    {
                        ClearReplaceId();
                    }
                    break;

            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            switch (e.BaseDataFieldKey)
            {
                case "FMaterialID":
                    // Typing a material number into FMaterialID is cancelled. Main materials
                    // therefore only come from the bound cost-card rows or the custom picker in
                    // BeforeMainMaterialF7.
                    e.Cancel = true;
                    break;
            }
        }

        /// <summary>
        /// tbReturnBom validates, trims blank rows and returns to the parent. tbSaveAs opens a new
        /// substitution bill with a copy of the data. tbClose only clears the changed flag.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                // If validation fails, the click is cancelled, the form stays open and nothing is
                // returned.
                case "tbReturnBom":
                    // 保存，返回到父窗体（成本卡）
                    #region
                    if (this.ValidateData())
                    {
                        // 删除空白行
                        this.DeleteNullRows("FEntityMainItems", "MaterialID_Id");
                        // Blank rows are removed before the data object is returned, so the parent
                        // does not receive rows without a material.
                        this.DeleteNullRows("FSubEntity", "SubMaterialID_Id");
                        // UI显示器（主物料及子替代）
                        var returnData = new Dictionary<string, object>();
                        // The parent gets the live model object under returnData and the
                        // material-to-plan map under mat_replaceIdDic.
                        returnData.Add("returnData", this.View.Model.DataObject);
                        returnData.Add("mat_replaceIdDic", mat_replaceIdDic);
                        this.View.ReturnToParentWindow(returnData);
                        this.View.Close();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                    #endregion
                    break;
                // 另存为
                case "tbSaveAs":
                    this.SaveAs(); //另存为
                    break;
                case "tbClose":

                    // Clearing the changed flag means the model no longer counts as modified when
                    // the form closes.
                    this.View.Model.DataChanged = false;
                    break;
            }
        }

        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);
            // The changed flag is cleared on every close path, not only through tbClose.
            View.Model.DataChanged = false;
        }

        /// <summary>
        /// When main rows are clicked, the FReplaceNO box is synced to the plan shared by all
        /// selected materials.
        /// </summary>
        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
            // 物料分录行聚焦事件
            if (StringUtils.EqualsIgnoreCase(e.Key, "FEntityMainItems"))
            {
                // 处理替代No联动
                List<long> idList = this.GetSelValidMainMaterialList();
                // Stays 0 when the selection has no valid material, or when the selected materials
                // come from different plans.
                long replaceId = 0;
                if (idList.Count == 1)
                {
                    // With one selected material, its mapped plan is shown directly.
                    replaceId = this.mat_replaceIdDic[idList.First()];
                }
                else if (idList.Count > 1)
                {
                    var replaceIdList = new List<long>();
                    idList.ForEach(p => replaceIdList.Add(this.mat_replaceIdDic[p]));

                    // Example: materials 101 and 102 both map to plan 7, so 7 is shown. If they
                    // map to 7 and 9, replaceId stays 0 and the box is cleared.
                    if (replaceIdList.Distinct().Count() == 1)
                    {
                        replaceId = replaceIdList.First();
                    }
                }
                // 设置替代No值
                this.View.Model.BeginIniti();
                // The value is written between BeginIniti and EndIniti, the model's initialization
                // bracket, rather than as an ordinary user edit.
                this.Model.SetValue("FReplaceNO", replaceId);
                this.View.UpdateView("FReplaceNO");
                this.View.Model.EndIniti();
            }
        }

        /// <summary>
        /// Rebuilds the main grid from BomChItems. Each ReplaceGroup becomes one main row, and
        /// every member of that group with a ParentRowId becomes one of its child substitute rows.
        /// </summary>
        private void BindBomChItems()
        {
            var mainEntry = this.View.BusinessInfo.GetEntryEntity("FEntityMainItems");
            var mainItems = this.View.Model.GetEntityDataObject(mainEntry) as DynamicObjectCollection;
            var subEntry = this.View.BusinessInfo.GetEntryEntity("FSubEntity") as SubEntryEntity;
            // Groups are ordered by ascending ReplaceGroup, so main rows appear in group order.
            // Example: groups 3, 1, 2 become rows for 1, 2, 3.
            var bomDic = BomChItems.GroupBy(g => CommonExpand.GetDynamicObjectItemValue<int>(g, "ReplaceGroup", 0)).OrderBy(p => p.Key).ToList();
            mainItems.Clear();
            // Creates group-count rows, and each loop pass below creates one more. Only rows 0 to
            // count−1 get filled, and the rest stay blank until BeforeBindData's DeleteNullRows
            // removes them.
            this.View.Model.BatchCreateNewEntryRow("FEntityMainItems", bomDic.Count);

            var index = 0;
            foreach (var j in bomDic)
            {
                //主物料
                var mainBom = j.Where(x => ObjectUtils.IsNullOrEmptyOrWhiteSpace(CommonExpand.GetDynamicValue<string>(x, "ParentRowId", null))).First();
                // The group's main item is the member with an empty ParentRowId.
                this.View.Model.CreateNewEntryRow("FEntityMainItems");
                var mainItem = mainItems[index];
                SetMainItem(mainBom, mainItem);
                //复制子物料
                var subItems = subEntry.DynamicProperty.GetValue(mainItem) as DynamicObjectCollection;
                // Child rows are cleared before filling, so each main row holds only the
                // substitutes of its own group.
                subItems.Clear();
                var sItems = j.Where(x => !ObjectUtils.IsNullOrEmptyOrWhiteSpace(CommonExpand.GetDynamicValue<string>(x, "ParentRowId", null))).ToList();

                int subRow = 0;
                foreach (var sitem in sItems)
                {
                    // 增加新行
                    this.Model.CreateNewEntryRow(mainItem, subEntry, subRow);
                    var item = subItems[subRow];
                    SetSubItem(sitem, item);
                    subRow++;
                }
                index++;
                // Records which plan this main material came from, so that EntityRowClick can show
                // it.
                var mainId = CommonExpand.GetDynamicValue<long>(mainBom, "MATERIALID_ID", 0);
                var replaceId = CommonExpand.GetDynamicValue<long>(mainBom, "ReplaceNo_Id", 0);
                SetMat_ReplaceIdDic(mainId, replaceId);
            }

            // Both grids are refreshed once, after all rows are written.
            View.UpdateView("FEntityMainItems");
            View.UpdateView("FSubEntity");
        }

#region private method
        /// <summary>
        /// 设置主物料过滤
        /// </summary>    
        protected virtual void BeforeMainMaterialF7(BeforeF7SelectEventArgs e)
        {
            // The standard picker is cancelled, and a cost-card row list is opened instead.
            e.Cancel = true;
            var currRow = Model.GetValue("FMaterialID", e.Row) as DynamicObject;
            var currId = CommonExpand.GetDynamicValue<long>(currRow, "Id", 0);

            // Without handed-over items there is no cost card to list rows from, so nothing opens.
            if (this.BomChItems == null || !this.BomChItems.Any()) return;
            // The cost-card Id comes from the header of the first handed-over item, so the picker
            // lists rows of that same cost card.
            var bomId = CommonExpand.GetDynamicValue<long>((this.BomChItems.First().Parent as DynamicObject), "Id", 0);
            // 主物料明细集合
            var mainEntry = this.View.BusinessInfo.GetEntryEntity("FEntityMainItems");
            var mainItems = this.View.Model.GetEntityDataObject(mainEntry) as DynamicObjectCollection;
            // Cost-card row ids already on the grid are collected so the picker leaves them out
            // and the same row cannot be added twice.
            var shouldNotContaintRowIdList = mainItems.Where(w => !ObjectUtils.IsNullOrEmptyOrWhiteSpace(CommonExpand.GetDynamicValue<string>(w, "BOMRowId", null))).Select(s => CommonExpand.GetDynamicValue<string>(s, "BOMRowId", null)).ToList();

            var bomSelParam = GetFoodBomBillSelShowParam(this.Context, shouldNotContaintRowIdList, bomId, this.View.PageId);
            // The picker uses the organisation currently in FUseOrgId.
            bomSelParam.UseOrgId = Convert.ToInt64((View.Model.GetValue("FUseOrgId") as DynamicObject)["Id"]);

            this.View.ShowForm(bomSelParam, (result) =>
            {
                // A cancelled picker or an empty selection changes nothing.
                if (result != null && result.ReturnData != null && (result.ReturnData as ListSelectedRowCollection).Count > 0)
                {
                    var selRows = (ListSelectedRowCollection)result.ReturnData;
                    // 获取bomEntryIds
                    var bomEntryIds = selRows.Select(s => Convert.ToInt64(s.EntryPrimaryKeyValue)).ToList();

                    // 根据bomentryid 获取单据体分录数据（用于更新主物料或子物料）
                    var bomOtherChs = this.GetBomOtherChs(bomEntryIds);
                    //当前分录行
                    var currMainEntryRowIndex = this.View.Model.GetEntryCurrentRowIndex("FEntityMainItems");
                    var existsRowsCount = mainItems.Where(m => (CommonExpand.GetDynamicValue<long>(m, "MaterialID_Id", 0) != 0)).Count();
                    // Filling starts at the focused main row. The first group overwrites that row,
                    // and each later group gets a new row inserted right after it. Example: focus
                    // on row 2 with three groups overwrites row 2 and inserts rows 3 and 4.
                    var index = currMainEntryRowIndex;

                    var subEntry = this.View.BusinessInfo.GetEntryEntity("FSubEntity") as SubEntryEntity;

                    var bomDic = bomOtherChs.GroupBy(g => CommonExpand.GetDynamicObjectItemValue<int>(g, "ReplaceGroup", 0)).OrderBy(p => p.Key).ToList();
                    int subRow;
                    foreach (var j in bomDic)
                    {
                        if (index != currMainEntryRowIndex)
                        {
                            this.Model.CreateNewEntryRow(mainEntry, index);
                        }
                        //主物料
                        var mainBom = j.Where(x => ObjectUtils.IsNullOrEmptyOrWhiteSpace(CommonExpand.GetDynamicValue<string>(x, "ParentRowId", null))).First();
                        // The overwritten row keeps its position, but its child rows are cleared
                        // and rebuilt from the picked data.
                        var mainItem = mainItems[index];
                        SetMainItem(mainBom, mainItem);
                        //复制子物料
                        var subItems = subEntry.DynamicProperty.GetValue(mainItem) as DynamicObjectCollection;
                        subItems.Clear();
                        var sItems = j.Where(x => !ObjectUtils.IsNullOrEmptyOrWhiteSpace(CommonExpand.GetDynamicValue<string>(x, "ParentRowId", null))).ToList();

                        subRow = 0;
                        foreach (var sitem in sItems)
                        {
                            // 增加新行
                            this.Model.CreateNewEntryRow(mainItem, subEntry, subRow);
                            var item = subItems[subRow];
                            SetSubItem(sitem, item);
                            subRow++;
                        }
                        index++;
                        var mainId = CommonExpand.GetDynamicValue<long>(mainBom, "MATERIALID_ID", 0);
                        var replaceId = CommonExpand.GetDynamicValue<long>(mainBom, "ReplaceNo_Id", 0);
                        SetMat_ReplaceIdDic(mainId, replaceId);
                    }

                    // 删除空白行
                    this.DeleteNullRows("FEntityMainItems", "MaterialID_Id");
                    // Blank rows are removed first, so the refreshed grids show only rows that
                    // have a material.
                    this.View.UpdateView("FEntityMainItems");
                    this.View.UpdateView("FSubEntity");
                }
            });
        }

        /// <summary>
        /// 设置替代No过滤
        /// </summary>
        private string BeforeReplaceNoF7(BeforeF7SelectEventArgs e)
        {
            // Choosing a plan needs at least one selected main row with a material. Otherwise an
            // error is shown and the picker is cancelled.
            var mainMaterialIds = this.GetSelValidMainMaterialList();
            if (mainMaterialIds.Count == 0)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("主物料明细至少选择一个物料！", "016061000002186", SubSystemType.MOB));
                e.Cancel = true;
                return string.Empty;
            }

            // The filter text is built by the service helper from the current data object and the
            // selected material Ids.
            return FCCSubStitueServiceHelper.GetSubStituteFilter(this.Context, this.View.Model.DataObject, mainMaterialIds);
        }

        /// <summary>
        /// 获取主物料表选中且有效的物料ID集合
        /// </summary>
        private List<long> GetSelValidMainMaterialList()
        {
            var mainEntry = this.View.BusinessInfo.GetEntryEntity("FEntityMainItems");
            var  mainRows = this.View.Model.GetEntityDataObject(mainEntry);
            // Selected row indexes are sorted, so the result follows grid order. Each row's
            // material Id is returned, not its index.
            var selRowIndex = View.GetControl<EntryGrid>(mainEntry.Key).GetSelectedRows().OrderBy(i => i).ToList();
            var vaildMainRowsIndexList = new List<long>();

            selRowIndex.ForEach(p =>
            {
                var matId = CommonExpand.GetDynamicValue<long>(mainRows[p], "MaterialID_Id", 0);
                // Selected rows without a material are skipped. If two selected rows share a
                // material, the list holds that Id twice.
                if (matId > 0)
                {
                    vaildMainRowsIndexList.Add(matId);
                }
            });

            return vaildMainRowsIndexList;
        }

        /// <summary>
        /// 根据成本卡分录内码获取成本卡替代物料表的相关数据
        /// </summary>

        private DynamicObjectCollection GetBomOtherChs(List<long> bomEntryId)
        {
            // The aliases match the keys that SetMainItem and the first SetSubItem overload read,
            // such as MATERIALID_ID and UnitWoolQty.
            string bomOtherChFields = "FRowId as RowId,FReplaceGroup as ReplaceGroup,FReplacePolicy as ReplacePolicy,"
                + "FReplacePriority as ReplacePriority,FReplaceNo as ReplaceNo_Id,FMATERIALID as MATERIALID_ID,FBASEUNITID as BaseUnitID_ID,"
                + "FUNITID as UNITID_ID,FQty as Qty,FUnitWoolQty as UnitWoolQty,FRATE as RATE,FNetQty as NetQty,FUnitNetQty as UnitNetQty,"
                + "FOrderGoods as OrderGoods,FNOTE as NOTE,FParentRowId as ParentRowId";
            // The CTE takes the header Id and row id of each picked entry. The join then returns,
            // from the same cost card, both the picked rows and every row whose FPARENTROWID
            // points at one of them. That is each main row together with its substitutes. The
            // localized table is joined for the user's locale.
            var outSql = string.Format(@"/*dialect*/WITH T AS(SELECT FID,FROWID FROM t_TALNOVEL_MaterialList WHERE FEntryID IN ({0}))
                SELECT TDM.{1} 
                FROM t_TALNOVEL_MaterialList TDM
                Left Join t_TALNOVEL_MaterialList_L TDML on TDML.FEntryId = TDM.FEntryId AND TDML.FLocaleId = {2}
                INNER JOIN T ON T.FID = TDM.FID AND (T.FROWID = TDM.FROWID OR T.FROWID = TDM.FPARENTROWID)", string.Join(",", bomEntryId), bomOtherChFields, Context.UserLocale.LCID);

            // Rows come back as plain dynamic objects keyed by the aliases above.
            return DBUtils.ExecuteDynamicObject(this.Context, outSql, null, null, CommandType.Text);


        }

        /// <summary>
        /// Loads the chosen plan as a bill of this form's own type. For each selected main row, it
        /// copies the plan's substitutes for the same material, scaling the quantities to the row's
        /// net base quantity.
        /// </summary>
        private void SetRepInfo(string replaceNo)
        {
            var billObj = BusinessDataServiceHelper.LoadSingle(this.Context, replaceNo, this.View.BusinessInfo.GetDynamicObjectType());
            DynamicObjectCollection entity = CommonExpand.GetDynamicValue<DynamicObjectCollection>(billObj, "EntityMainItems", null);
            var mainEntry = this.View.BusinessInfo.GetEntryEntity("FEntityMainItems");
            var mainRows = this.View.Model.GetEntityDataObject(mainEntry);
            var subEntry = this.View.BusinessInfo.GetEntryEntity("FSubEntity") as SubEntryEntity;
            List<long> selValidMainIdList = this.GetSelValidMainMaterialList();
            var replaceId = CommonExpand.GetDynamicValue<long>(billObj, "ID", 0);
            foreach (var mainRow in mainRows)
            {
                // 获取每行物料ID
                var find_materialId = CommonExpand.GetDynamicValue<long>(mainRow, "MaterialID_Id", 0);
                // Only main rows whose material is in the current selection are changed.
                if (!selValidMainIdList.Contains(find_materialId))
                {
                    continue;
                }
                foreach (var entityItem in entity)
                {
                    // 获取每行物料ID
                    var materialID = CommonExpand.GetDynamicValue<long>(entityItem, "MaterialID_Id", 0);
                    if (materialID == find_materialId)
                    {
                        // The plan's order flag is carried over onto the matching main row.
                        mainRow["OrderGoods"] = CommonExpand.GetDynamicValue<bool>(entityItem, "OrderGoods", false);
                        var childItems = subEntry.DynamicProperty.GetValue(mainRow) as DynamicObjectCollection;
                        var childChItems = subEntry.DynamicProperty.GetValue(entityItem) as DynamicObjectCollection;
                        var mainNetBaseQty = CommonExpand.GetDynamicValue<decimal>(entityItem, "NetBaseQty", 0.0M);
                        var findmainNetBaseQty = CommonExpand.GetDynamicValue<decimal>(mainRow, "NetBaseQty", 0.0M);
                        // Scale factor is this row's net base quantity divided by the plan's.
                        // Example: plan 2, row 5 gives 2.5, so a substitute quantity of 0.4
                        // becomes 1.0. When the plan's value is 0, the factor is 1, which also
                        // avoids dividing by zero.
                        var multi = mainNetBaseQty == 0 ? 1M : findmainNetBaseQty / mainNetBaseQty;
                        // Old child rows are dropped, so the plan's substitutes replace them
                        // rather than being added to them.
                        childItems.Clear();// 清空旧分录行
                        int subRow = 0;
                        foreach (var childChItem in childChItems)
                        {
                            // 增加新行
                            this.Model.CreateNewEntryRow(mainRow, subEntry, subRow);
                            var item = childItems[subRow];
                            SetSubItem(childChItem, item, multi);
                            subRow++;
                        }
                        // Records the plan Id for this material, so EntityRowClick and the parent
                        // can see which plan was applied.
                        SetMat_ReplaceIdDic(materialID, replaceId);
                    }
                }
            }

            // The grids are refreshed once, after every matching row has been updated.
            this.View.UpdateView("FEntityMainItems");
            this.View.UpdateView("FSubEntity");
        }

        /// <summary>
        /// Copies one cost-card row from GetBomOtherChs into a main grid row. Each reference field
        /// gets both its resolved object and its raw Id.
        /// </summary>
        private void SetMainItem(DynamicObject mainBom, DynamicObject mainItem)
        {
            // 优先级
            mainItem["MainPriority"] = CommonExpand.GetDynamicValue<int>(mainBom, "ReplacePriority", 0);
            // BomRowID
            mainItem["BOMRowId"] = CommonExpand.GetDynamicValue<string>(mainBom, "RowId", null);

            // 物料
            var materialId = CommonExpand.GetDynamicValue<long>(mainBom, "MATERIALID_ID", 0);
            // The material Id is resolved into the reference object that the FMaterialID field
            // expects.
            var matResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FMaterialID", materialId.ToString(), this.View.BusinessInfo);
            mainItem["MaterialID"] = matResult;
            mainItem["MaterialID_Id"] = materialId;
            // 单位
            var baseUnitId = CommonExpand.GetDynamicValue<long>(mainBom, "BaseUnitID_ID", 0);
            var uResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FBaseUnitID", baseUnitId.ToString(), this.View.BusinessInfo);
            mainItem["BaseUnitid"] = uResult;
            mainItem["BaseUnitid_Id"] = baseUnitId;
            // 单位
            var unitId = CommonExpand.GetDynamicValue<long>(mainBom, "UNITID_ID", 0);
            var unitResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FUnitID", unitId.ToString(), this.View.BusinessInfo);
            mainItem["UnitID"] = unitResult;
            mainItem["UnitID_Id"] = unitId;
            // 数值
            mainItem["Numerator"] = CommonExpand.GetDynamicValue<decimal>(mainBom, "Qty", 0);
            // 基本单位数量
            mainItem["BaseNumerator"] = CommonExpand.GetDynamicValue<decimal>(mainBom, "UnitWoolQty", 0);
            // 换算率
            mainItem["Rate"] = CommonExpand.GetDynamicValue<decimal>(mainBom, "RATE", 0);
            // 净重
            mainItem["NetQty"] = CommonExpand.GetDynamicValue<decimal>(mainBom, "NetQty", 0);
            // 基本单位净重
            mainItem["NetBaseQty"] = CommonExpand.GetDynamicValue<decimal>(mainBom, "UnitNetQty", 0);
            // 点菜
            mainItem["OrderGoods"] = CommonExpand.GetDynamicValue<string>(mainBom, "OrderGoods", null) == "0" ? false : (CommonExpand.GetDynamicValue<string>(mainBom, "OrderGoods", null) == "1" ? true : CommonExpand.GetDynamicValue<bool>(mainBom, "OrderGoods", false));
        }

        /// <summary>
        /// Same mapping as SetMainItem, applied to a child substitute row and its Sub-prefixed
        /// fields, reading the SQL aliases from GetBomOtherChs.
        /// </summary>
        private void SetSubItem(DynamicObject subBom, DynamicObject subItem)
        {
            // 优先级
            subItem["Priority"] = CommonExpand.GetDynamicValue<int>(subBom, "ReplacePriority", 0);
            // BomRowID
            subItem["SubBOMRowId"] = CommonExpand.GetDynamicValue<string>(subBom, "RowId", null);
            // 物料
            var materialId = CommonExpand.GetDynamicValue<long>(subBom, "MATERIALID_ID", 0);
            var subMatResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubMaterialID", materialId.ToString(), this.View.BusinessInfo);
            subItem["SubMaterialID"] = subMatResult;
            subItem["SubMaterialID_Id"] = materialId;
            // 备注
            subItem["MEMO"] = CommonExpand.GetDynamicValue<LocaleValue>(subBom, "NOTE", null);
            // 单位
            var baseUnitId = CommonExpand.GetDynamicValue<long>(subBom, "BaseUnitID_ID", 0);
            var subUResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubBaseUnitID", baseUnitId.ToString(), this.View.BusinessInfo);
            subItem["SubBaseUnitID"] = subUResult;
            subItem["SubBaseUnitID_Id"] = baseUnitId;
            // 单位
            var unitId = CommonExpand.GetDynamicValue<long>(subBom, "UNITID_ID", 0);
            var subUnitResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubUnitID", unitId.ToString(), this.View.BusinessInfo);
            subItem["SubUnitID"] = subUnitResult;
            subItem["SubUnitID_Id"] = unitId;
            // 数值
            subItem["SubNumerator"] = CommonExpand.GetDynamicValue<decimal>(subBom, "Qty", 0);
            // 基本单位数量
            subItem["SubBaseNumerator"] = CommonExpand.GetDynamicValue<decimal>(subBom, "UnitWoolQty", 0);
            // 换算率
            subItem["SubRate"] = CommonExpand.GetDynamicValue<decimal>(subBom, "RATE", 0);
            // 净重
            subItem["SubNetQty"] = CommonExpand.GetDynamicValue<decimal>(subBom, "NetQty", 0);
            // 基本单位净重
            subItem["SubNetBaseQty"] = CommonExpand.GetDynamicValue<decimal>(subBom, "UnitNetQty", 0);
            // 点菜
            subItem["SubOrderGoods"] = CommonExpand.GetDynamicValue<string>(subBom, "OrderGoods", null) == "0" ? false : (CommonExpand.GetDynamicValue<string>(subBom, "OrderGoods", null) == "1" ? true : CommonExpand.GetDynamicValue<bool>(subBom, "OrderGoods", false));
        }

        /// <summary>
        /// Copies a child row from a loaded plan, whose fields use this form's own Sub-prefixed
        /// keys. Quantities are multiplied by multi. SubRate is a conversion rate, so it is copied
        /// unscaled.
        /// </summary>
        private void SetSubItem(DynamicObject subBom, DynamicObject subItem, decimal multi)
        {
            // 优先级
            subItem["Priority"] = CommonExpand.GetDynamicValue<int>(subBom, "Priority", 0);
            // BomRowID
            subItem["SubBOMRowId"] = CommonExpand.GetDynamicValue<string>(subBom, "SubBOMRowId", null);
            // 物料
            var materialId = CommonExpand.GetDynamicValue<long>(subBom, "SubMaterialID_Id", 0);
            var subMatResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubMaterialID", materialId.ToString(), this.View.BusinessInfo);
            subItem["SubMaterialID"] = subMatResult;
            subItem["SubMaterialID_Id"] = materialId;
            // 备注
            subItem["MEMO"] = CommonExpand.GetDynamicValue<LocaleValue>(subBom, "MEMO", null);
            // 单位
            var baseUnitId = CommonExpand.GetDynamicValue<long>(subBom, "SubBaseUnitID_Id", 0);
            var subUResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubBaseUnitID", baseUnitId.ToString(), this.View.BusinessInfo);
            subItem["SubBaseUnitID"] = subUResult;
            subItem["SubBaseUnitID_Id"] = baseUnitId;
            // 单位
            var unitId = CommonExpand.GetDynamicValue<long>(subBom, "SubUnitID_Id", 0);
            var subUnitResult = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubUnitID", unitId.ToString(), this.View.BusinessInfo);
            subItem["SubUnitID"] = subUnitResult;
            subItem["SubUnitID_Id"] = unitId;
            // SubNumerator, SubBaseNumerator, SubNetQty and SubNetBaseQty are all multiplied by
            // the same factor.
            var subNumerator = CommonExpand.GetDynamicValue<decimal>(subBom, "SubNumerator", 0) * multi;
            // 数值
            subItem["SubNumerator"] = subNumerator;
            // 基本单位数量
            subItem["SubBaseNumerator"] = CommonExpand.GetDynamicValue<decimal>(subBom, "SubBaseNumerator", 0) * multi;
            // 换算率
            subItem["SubRate"] = CommonExpand.GetDynamicValue<decimal>(subBom, "SubRate", 0);
            // 净重
            subItem["SubNetQty"] = CommonExpand.GetDynamicValue<decimal>(subBom, "SubNetQty", 0) * multi;
            // 基本单位净重
            subItem["SubNetBaseQty"] = CommonExpand.GetDynamicValue<decimal>(subBom, "SubNetBaseQty", 0) * multi;
            // 点菜
            subItem["SubOrderGoods"] = CommonExpand.GetDynamicValue<string>(subBom, "SubOrderGoods", null) == "0" ? false : (CommonExpand.GetDynamicValue<string>(subBom, "SubOrderGoods", null) == "1" ? true : CommonExpand.GetDynamicValue<bool>(subBom, "SubOrderGoods", false));
        }

        /// <summary>
        /// 验证数据合法性
        /// </summary>
        protected virtual bool ValidateData()
        {
            var result = new StringBuilder();
            // Only main rows with a material take part in validation. Blank rows are ignored.
            var mainRows = ((DynamicObjectCollection)this.View.Model.DataObject["EntityMainItems"]).Where(w => CommonExpand.GetDynamicValue<long>(w, "MaterialID_Id", 0) > 0).ToList();
            // Any main row with a gross quantity (Numerator) of 0 or less is an error.
            var findZeroNumeriatorMainRow = mainRows.Where(w => CommonExpand.GetDynamicValue<decimal>(w, "Numerator", 0) <= 0);
            // 主物料判断
            if (mainRows.Count() <= 0)
            {
                // Having no valid main row stops validation at once, with its own message.
                this.View.ShowErrMessage(ResManager.LoadKDString("主物料至少选择一个物料！", "016061000002186", SubSystemType.MOB));
                return false;
            }
            else if (findZeroNumeriatorMainRow.Count() > 0)
            {
                // Errors are gathered in result, so every problem is reported together in one
                // message.
                result.AppendLine(ResManager.LoadKDString("主物料毛料数量必须大于0！", "016061000003212", SubSystemType.MOB));
            }

            // 找出子物料行中存在多条全为0的采购物料，合并提示
            var mains = new List<string>();
            var mainChilds = new Dictionary<string, List<string>>();
            var subEntry = this.View.BusinessInfo.GetEntryEntity("FSubEntity") as SubEntryEntity;

            foreach (var mainRow in mainRows)
            {
                // 查找主物料
                var mainMatVal = CommonExpand.GetDynamicValue<DynamicObject>(mainRow, "MaterialID", null);
                // The material name labels the messages below.
                var mainMatName = mainMatVal["Name"].ToString();
                var childItems = subEntry.DynamicProperty.GetValue(mainRow) as DynamicObjectCollection;
                var validChildRowItems = childItems.Where(w => CommonExpand.GetDynamicValue<long>(w, "SubMaterialID_Id", 0) > 0).ToList();
                // A main row without substitutes only produces a notification. It does not make
                // validation fail.
                if (validChildRowItems.Count() <= 0)
                {
                    mains.Add(mainMatName);
                    continue;
                }

                // Substitutes with a quantity of 0 or less are collected per main material name.
                var findZeroNumeriatorChildRow = validChildRowItems.Where(w => CommonExpand.GetDynamicValue<decimal>(w, "SubNumerator", 0) <= 0).ToList();
                if (findZeroNumeriatorChildRow.Count > 0)
                {
                    var zeroSubMaterialList = new List<string>();
                    findZeroNumeriatorChildRow.ForEach(p =>
                    {
                        var matVal = CommonExpand.GetDynamicValue<DynamicObject>(p, "SubMaterialID", null);
                        var subMatName = matVal["Name"].ToString();
                        zeroSubMaterialList.Add(subMatName);
                    });
                    // Rows that share a main material name are merged into one entry, so they are
                    // reported in one line.
                    if (mainChilds.ContainsKey(mainMatName)) mainChilds[mainMatName].AddRange(zeroSubMaterialList);
                    else mainChilds.Add(mainMatName, zeroSubMaterialList);
                }
            }
            // 主物料不存在子物料
            if (mains.Count > 0)
            {
                // Shown as a notification only, before the error check.
                this.View.ShowNotificationMessage($"主物料{string.Join(",",mains)}未选择任何替代物料！");
            }

            // 主物料存在子物料，且数量均为0
            foreach (var mainChild in mainChilds)
            {
                // One line per main material lists all of its zero-quantity substitutes.
                result.AppendLine($"主物料{mainChild.Key}的替代物料{string.Join(",", mainChild.Value)}毛料数量必须大于0！");
            }

            // 处理错误提示
            if (result.Length > 0)
            {
                this.View.ShowErrMessage(result.ToString());
                return false;
            }

            // On success, the model's changed flag is cleared before returning true.
            this.View.Model.DataChanged = false;
            return true;
        }

        /// <summary>
        /// Deletes the rows of an entity whose Id field is 0 or missing. Rows are located by Seq−1,
        /// so Seq is taken to be 1-based and to match each row's position.
        /// </summary>
        protected void DeleteNullRows(string keyEntity, string nullField)
        {
            var mainEntry = this.View.BusinessInfo.GetEntryEntity(keyEntity);
            var mainRows = this.View.Model.GetEntityDataObject(mainEntry);
            var findZeroRows = mainRows.AsEnumerable().Where(o => CommonExpand.GetDynamicValue<long>(o, nullField, 0) <= 0).ToList();

            // Deleting from last to first keeps the indexes of the rows still waiting to be
            // deleted valid. Example: blanks at Seq 2 and 5 are removed at index 4 first, then at
            // index 1.
            for (int i = findZeroRows.Count - 1; i >= 0; i--)
            {
                int rowIndex = CommonExpand.GetDynamicValue<int>(findZeroRows.ElementAt(i), "Seq", 0) - 1;
                View.Model.DeleteEntryRow(keyEntity, rowIndex);//删除对应行
            }
        }

        #endregion
        /// <summary>
        /// Opens a new substitution bill in a modal window, with a copy of the current data.
        /// </summary>
        private void SaveAs()
        {
            this.DeleteNullRows("FEntityMainItems", "MaterialID_Id");
            var formParam = new BillShowParameter();
            // 以模态窗口的形式显示
            formParam.OpenStyle.ShowType = ShowType.Modal;
            // The bill opens in add-new mode, with this view as its parent.
            formParam.FormId = "JALMEREN_Substitution";
            // 设置状态为新增态
            formParam.Status = OperationStatus.ADDNEW;
            // 设置父页面Id，可识别子窗口返回到哪个父窗口中
            formParam.ParentPageId = this.View.PageId;
            // The clone is stored in this view's session under NewDataObject before ShowForm runs.
            var newDataObject = OrmUtils.Clone(View.Model.DataObject, false, true) as DynamicObject;
            View.Session["NewDataObject"] = newDataObject;
            this.View.ShowForm(formParam);
        }


        /// <summary>
        /// Sets the plan Id to 0 for the material of each selected main row. This is used when
        /// FReplaceNO is emptied.
        /// </summary>
        private void ClearReplaceId()
        {
            var mainEntry = this.View.BusinessInfo.GetEntryEntity("FEntityMainItems");
            var mainRows = this.View.Model.GetEntityDataObject(mainEntry);
            var selRowIndex = View.GetControl<EntryGrid>(mainEntry.Key).GetSelectedRows().OrderBy(i => i).ToList();
            selRowIndex.ForEach(p =>
            {
                var matId = CommonExpand.GetDynamicValue<long>(mainRows[p], "MaterialID_Id", 0);
                // The indexer adds the key if it is missing, so a material that was never mapped
                // also ends up at 0.
                mat_replaceIdDic[matId] = 0;
            });
        }

        /// <summary>
        /// Adds or overwrites the plan Id for a material, so the last write for a material wins.
        /// </summary>
        private void SetMat_ReplaceIdDic(long materialId, long replaceId)
        {
            if (!this.mat_replaceIdDic.ContainsKey(materialId))
            {
                mat_replaceIdDic.Add(materialId, replaceId);
                return;
            }
            mat_replaceIdDic[materialId] = replaceId;
        }

        /// <summary>
        /// 食品成本卡
        /// </summary>
        /// <param name="ctx">Context</param>
        /// <param name="mainItemRowIds">需排除的成本卡行标识</param>
        /// <param name="bomId">成本卡内码</param>
        /// <param name="pageId">父页面Id</param>
        /// <returns></returns>
        public ListSelBillShowParameter GetFoodBomBillSelShowParam(Context ctx, List<string> mainItemRowIds, long bomId, string pageId)
        {
            var excludeFilter = string.Empty;

            // Rows already on the grid are excluded by row id. Single quotes inside ids are
            // doubled. Example: ids a and b'c become FRowId NOT IN('a','b''c').
            if (mainItemRowIds.Count > 0)
            {
                excludeFilter = $" AND FRowId NOT IN('{string.Join("','", mainItemRowIds.Select(s => (s ?? string.Empty).Replace("'", "''")))}') ";
            }

            // Only rows whose material's FERPCLSID is outside the listed codes are shown.
            excludeFilter = excludeFilter + " AND EXISTS(SELECT 1 FROM T_BD_MATERIALBASE TMB WHERE TMB.FMATERIALID=t1.FMATERIALID AND TMB.FERPCLSID NOT IN('4','5','9')) ";
            // 打开食品BOM动态列表
            var param = new ListSelBillShowParameter
            {

                FormId = "DE_TALNOVEL_FoodMaterialList",
                ParentPageId = pageId,
                IsShowApproved = false,
                IsLookUp = true,
                IsIsolationOrg = false,
                ListFilterParameter = new ListRegularFilterParameter { Filter = $"FID={bomId} {excludeFilter} AND FMATERIALTYPE='1' " }
            };

            // The caller sets UseOrgId on the returned parameter before showing the list.
            return param;
        }

        /// <summary>
        /// 物料单位换算
        /// </summary>
        /// <param name="materialId">物料Id</param>
        /// <param name="sourceUnitId">转换前单位Id</param>
        /// <param name="destUnitId">转换后单位Id</param>
        private UnitConvert UnitConvert(Context ctx, long materialId, long sourceUnitId, long destUnitId)
        {
            // Builds the conversion arguments from the material and the two unit Ids, and returns
            // what UnitConvertServiceHelper gives back for them.
            var argsUnitConvert = new GetUnitConvertRateArgs()
            {
                MaterialId = materialId,
                SourceUnitId = sourceUnitId,
                DestUnitId = destUnitId
            };

            return UnitConvertServiceHelper.GetUnitConvertRate(ctx, argsUnitConvert);
        }
    }
}
