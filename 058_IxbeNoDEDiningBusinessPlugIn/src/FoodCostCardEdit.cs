/*
 * Drives the food cost card form, whose material entry list (FEntityList, stored as
 * TALNOVEL_MaterialList) is split into numbered replace groups of one main row plus sub rows
 * linked by ParentRowId, with one ordered row per group checked on save. Edit events keep ordered
 * flags, group numbers and GM portion quantities in step. Toolbar handlers set the default card,
 * run substitution through a floating form whose callback rebuilds rows, move groups and search
 * rows. bGMParam, read in AfterBindData, gates the GM fields and sums; bMoveUpOrDown mutes row-id
 * creation and regrouping during moves; selBomRows and bomRowIdGroup carry substitution state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DependencyRules;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

using IxbeNo.DE.Common;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Core;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.DE.GM.ServiceHelper;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Bill plug-in for the cost card form. Almost every handler works on the FEntityList entry.
    /// Group numbers are recomputed by SetReplaceGroup after most structural edits: bind, delete,
    /// batch select, substitution and removal.
    /// </summary>
    [Description("成本卡替代设置服务")]
    public class FoodCostCardEdit : AbstractBillPlugIn{

        /// <summary>
        /// True only between EntryBarItemClick and AfterEntryBarItemClick for tbMoveUp/tbMoveDown.
        /// While it is set, AfterCreateNewEntryRow keeps the RowId of re-inserted rows, so
        /// ParentRowId links between main and sub rows survive the move. AfterDeleteRow also skips
        /// SetReplaceGroup, so the group numbers that ExchangeEntryRow assigns by hand are not
        /// renumbered halfway through the move.
        /// </summary>
        private bool bMoveUpOrDown;

        /// <summary>
        /// Result of GetGmParame for the card's use organisation, set in AfterBindData. It stays
        /// false until then. It decides whether the GM fields are shown and whether cost, profit
        /// rate and portion quantities are computed.
        /// </summary>
        private bool bGMParam;

        /// <summary>
        /// Prefill values read in AfterBindData. Being a struct, its fields are zero until
        /// assigned, so the prefill there needs SourceCaller to equal 1.
        /// </summary>
        private T_NewBomFromIntegrityCheckParam param;
    
        #region 业务处理
        /// <summary>
        /// Registers entry rules that run when FMATERIALID changes on a row. The
        /// supply-organisation rule is added only in a single-organisation context; the
        /// replace-group rule is added in every context.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            if (!base.View.Context.IsMultiOrg)
            {
                // SetSupplyorg copies the use organisation into the row's FDELIVERORG, or clears
                // it when the material is cleared.
                base.View.RuleContainer.AddPluginRule("FEntityList", RaiseEventType.FieldChanged, new Action<DynamicObject, object>(SetSupplyorg), new string[]
                {
                    "FMATERIALID"
                });
            }

            // SetReplaceGroupByMaterial gives a freshly filled row a group number when it has none
            // yet.
            base.View.RuleContainer.AddPluginRule("FEntityList", RaiseEventType.FieldChanged, new Action<DynamicObject, object>(SetReplaceGroupByMaterial), new string[]
            {
                "FMATERIALID"
            });
        }

        public override void VerifyImportData(VerifyImportDataArgs e)
        {
            base.VerifyImportData(e);
        }


        /// <summary>
        /// Runs after the data is on screen. It first prefills the food and creating organisation,
        /// then renumbers the groups of the loaded rows, then reads the GM switch. The GM switch
        /// must be read before the ratio sum, because GetRatioSum runs only when it is on.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // Prefills only when the caller flag is 1 and the card has no food yet (food Id 0), so
            // an existing card keeps its own food and organisation.
            if (param.SourceCaller == 1 && Convert.ToInt64((this.View.Model.GetValue("FFoodId") as DynamicObject)["Id"]) == 0)
            {
                this.View.Model.SetValue("FCreateOrgId", param.OrgId);
                this.View.Model.SetValue("FFoodId", param.FoodId);
            }

            // Loaded rows are renumbered 1..N in collection order, which ExchangeEntryRow relies
            // on when it bounds moves by the group count.
            SetReplaceGroup();

            //是否启用GM启用 判断是否启用GM菜谱 ，如果启用则需要根据实际份量去重新计算单品（原料）的计算份量
            bGMParam = this.GetGmParame();
            // The same flag hides or shows all twelve GM fields, so the fields never show while
            // the calculations are off.
            this.SetGMFieldVisible(bGMParam);

            if (bGMParam)
            {
                // Fills FRatioSum from the rows as loaded. Later edits to FRatio or FCanCalc do
                // not call it again in this class.
                GetRatioSum(this.View.Model.DataObject["TALNOVEL_MaterialList"] as DynamicObjectCollection);

            }

        }

        /// <summary>
        /// Toggles twelve GM-related header and entry fields together. Passing false hides cost,
        /// price, profit and ratio data for organisations without the GM parameter.
        /// </summary>
        private void SetGMFieldVisible(bool bVisible)
        {
            this.View.StyleManager.SetVisible("FFoodWeight", "", bVisible);
            this.View.StyleManager.SetVisible("FWeightUnit", "", bVisible);
            this.View.StyleManager.SetVisible("FFoodCost", "", bVisible);
            this.View.StyleManager.SetVisible("FFoodAmount", "", bVisible);
            this.View.StyleManager.SetVisible("FProfitRate", "", bVisible);
            this.View.StyleManager.SetVisible("FRatioSum", "", bVisible);
            this.View.StyleManager.SetVisible("FProfitRate_Per", "", bVisible);
            this.View.StyleManager.SetVisible("FRatioSum_Per", "", bVisible);
            this.View.StyleManager.SetVisible("FCanCalc", "", bVisible);
            this.View.StyleManager.SetVisible("FRatio", "", bVisible);
            this.View.StyleManager.SetVisible("FPrice", "", bVisible);
            this.View.StyleManager.SetVisible("FCostPrice", "", bVisible);
            
        }

        #region 保存

        /// <summary>
        /// Order matters. Empty rows are removed first, so they do not form group 0 and fail the
        /// one-ordered-row check. Validation then cancels the save with the collected message.
        /// SetCostPriceAndProfitRate runs after the validation whether or not the save was
        /// cancelled.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // Deletes FEntityList rows whose MATERIALID_ID is zero or missing, reading them from
            // the TALNOVEL_MaterialList collection.
            this.DeleteNullRows("FEntityList", "TALNOVEL_MaterialList", "MATERIALID_ID");
            string empty = string.Empty;
            // The message is built up through the ref argument, one line per failing group or
            // duplicate allocated material.
            if (!this.CheckMaterialAllocateData(ref empty))
            {
                this.View.ShowErrMessage(empty, "");
                e.Cancel = true;
            }
            SetCostPriceAndProfitRate();
        }

        /// <summary>
        /// With GM on and a use organisation set, prices every row for that organisation, material
        /// and unit and writes the row's FPrice and FCostPrice. It sums the cost of ordered rows
        /// into FFoodCost and derives FProfitRate from the sale amount. Without a use organisation
        /// nothing is written.
        /// </summary>
        private void SetCostPriceAndProfitRate()
        {
            if (bGMParam)
            {
                if(this.View.Model.GetValue("FUseOrgId") == null)
                {
                    return;
                }
                long orgId = Convert.ToInt64((this.View.Model.GetValue("FUseOrgId") as DynamicObject)["Id"]);
                decimal saleAmt = Convert.ToDecimal(this.View.Model.GetValue("FFoodAmount"));
                DynamicObjectCollection entityCollection = this.View.Model.DataObject["TALNOVEL_MaterialList"] as DynamicObjectCollection;


                // Only ordered rows add to foodCost. Substitutes that are not ordered in their
                // group still get a price but do not raise the dish cost.
                Decimal foodCost = 0;
                int cnt = 0;
                // cnt follows the collection order, so the Nth data object is written to grid row
                // N. This relies on the model's row order matching the collection.
                foreach (DynamicObject item in entityCollection)
                {
                    long materialId = Convert.ToInt64(item["Materialid_Id"]);
                    long unitId = Convert.ToInt64(item["UnitID_Id"]);
                    decimal price = IxbeNo.DE.GM.ServiceHelper.CateringMealServiceHelper.GetPrice(Context, orgId, materialId, unitId);
                    // Cost price is unit price times row quantity; for example 12.5 per unit × 0.4
                    // gives 5.
                    decimal costPrice = price * Convert.ToDecimal(item["Qty"]);
                    if (Convert.ToBoolean(item["OrderGoods"]))
                    {
                        foodCost += costPrice;
                    }
                    this.Model.SetValue("FPrice", price, cnt);//价格
                    this.Model.SetValue("FCostPrice", costPrice, cnt);//成本价
                    cnt++;



                }

                // FFoodCost is written even when it is 0, for example when no row is ordered.
                this.View.Model.SetValue("FFoodCost", foodCost);
                // A zero sale amount skips the rate to avoid dividing by zero; the previous
                // FProfitRate stays.
                if(saleAmt != 0)
                {
                    // Margin as a percentage of the sale amount: sale 50 and cost 20 give
                    // (50−20)×100/50 = 60.
                    this.View.Model.SetValue("FProfitRate", ((saleAmt - foodCost)*100) / saleAmt);
                }
            }
        }

        #endregion

        #region 设置供应组织
        /// <summary>
        /// 设置供应组织
        /// </summary>
        /// <param name="dyObj"></param>
        /// <param name="obj"></param>
        private void SetSupplyorg(DynamicObject dyObj, object obj)
        {
            // Reads the header use organisation. The rule is registered only in a
            // single-organisation context, where this value is read straight from the header.
            long orgId = Convert.ToInt64((this.View.Model.GetValue("FUseOrgId") as DynamicObject)["Id"]);
            long materialId = Convert.ToInt64(dyObj["MATERIALID_Id"]);
            // Seq is 1-based, so seq − 1 is the row index SetValue expects.
            int seq = Convert.ToInt32(dyObj["Seq"]);
            // A positive id means the row now has a material; otherwise the supply organisation is
            // reset to 0.
            if (materialId > 0)
            {
                this.View.Model.SetValue("FDELIVERORG", orgId, seq - 1);
            }
            else
            {
                this.View.Model.SetValue("FDELIVERORG", 0, seq - 1);
            }
        }
        #endregion

        #region 根据物料带出替代组
        /// <summary>
        /// Renumbers all groups only when the row has a material but a group number of 0 or less. A
        /// row that already has a group is left alone, so changing a material inside a substitution
        /// group does not reshuffle the numbering.
        /// </summary>
        private void SetReplaceGroupByMaterial(DynamicObject dyObj, object obj)
        {
            int materialId = Convert.ToInt32(dyObj["MATERIALID_Id"]);
            int replaceGroup = Convert.ToInt32(dyObj["ReplaceGroup"]);
            if (materialId > 0 && replaceGroup <= 0)
                SetReplaceGroup();
        }
        #endregion

        #endregion 
        #region 菜单自定义
        /// <summary>
        /// Handles tbSetDefault. The card becomes the default only after four checks pass: the
        /// base-data control policy allows FIsDefault to be altered for the use organisation; the
        /// status pair is "C"/"A"; the card is not already default; and Allotevalid reports no
        /// message. Any failure shows a message and cancels the click.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string barItemKey = e.BarItemKey;
            if (barItemKey != null)
            {
                if (barItemKey == "tbSetDefault")
                {
                    // Assumes FUSEORGID holds a base-data object; its Id keys both the policy
                    // check and setDefault.
                    long useOrgId = Convert.ToInt64(((DynamicObject)this.View.Model.GetValue("FUSEORGID"))["Id"]);//使用组织

                    // Asks the control policy for the DE_TALNOVEL_FoodMaterialList base data
                    // whether FIsDefault may change for this use organisation.
                    bool ifcanAlterDefault = IxbeNo.DE.TALNOVEL.ServiceHelper.FoodCostCardServiceHelper.ifCanAlterInformation(Context, "DE_TALNOVEL_FoodMaterialList", "FIsDefault", useOrgId);

                    if (!ifcanAlterDefault)
                    {
                        base.View.ShowErrMessage(string.Format(ResManager.LoadKDString("根据食品成本卡基础资料控制策略，当前使用组织的成本卡不允许修改默认成本卡字段！", "016061000001170", SubSystemType.TALNOVEL, new object[0])), "");
                        e.Cancel = true;
                    }
                    else
                    {
                        string documentStatus = this.View.Model.GetValue("FDOCUMENTSTATUS").ToString();//单据状态
                        string forbidStatus = this.View.Model.GetValue("FFORBIDSTATUS").ToString();//禁用状态
                        // Proceeds only when FDOCUMENTSTATUS is exactly "C" and FFORBIDSTATUS is
                        // exactly "A"; any other pair is rejected.
                        if (documentStatus != "C" || forbidStatus != "A")
                        {
                            this.View.ShowErrMessage(string.Format("单据状态为审核且未禁用时，才可设置！"), "", MessageBoxType.Notice);
                            e.Cancel = true;
                        }
                        else
                        {
                            bool isDefault = Convert.ToBoolean(this.View.Model.GetValue("FIsDefault"));//是否启用默认成本卡
                            if (isDefault)
                            {
                                this.View.ShowErrMessage(string.Format("当前成本卡是默认成本卡，无需设置！"), "", MessageBoxType.Notice);
                                e.Cancel = true;
                            }
                            else
                            {
                                // The live data object is passed to Allotevalid and later saved.
                                // Any change Allotevalid makes to its entries goes into that save.
                                DynamicObject dyobj = this.View.Model.DataObject;
                                string sMsg = string.Empty;
                                //校验分配，删明细（为了避免分配成功后，修改了正常状态下的明细，生成新的食品物料弹出的问题）
                                FoodCostCardServiceHelper.Allotevalid<DynamicObject>(this.Context, dyobj, ref sMsg);
                                // A non-empty message from Allotevalid blocks the default setting;
                                // the message is shown as a notice.
                                if (!ObjectUtils.IsNullOrEmpty(sMsg))
                                {
                                    this.View.ShowErrMessage(sMsg, "", MessageBoxType.Notice);
                                    e.Cancel = true;
                                }
                                else {
                                    // The food, the use organisation and this card's Id identify
                                    // which card setDefault marks for that food.
                                    long foodId = Convert.ToInt64(((DynamicObject)this.View.Model.GetValue("FFOODID"))["Id"]);//食品名称
                                    long FId = Convert.ToInt64(this.View.Model.DataObject["Id"]);//成本卡

                                    // setDefault is called before the in-memory card is saved, so
                                    // the save and the refresh of FIsDefault come after the
                                    // server-side change.
                                    IxbeNo.DE.TALNOVEL.ServiceHelper.FoodCostCardServiceHelper.setDefault(Context, useOrgId, foodId, FId);

                                    // Persists the current data object through the business data
                                    // service with the form's business info.
                                    BusinessDataServiceHelper.Save(Context, this.View.BusinessInfo, dyobj);

                                    // Refreshes only the FIsDefault control from the model before
                                    // the success notice.
                                    this.View.UpdateView("FIsDefault");
                                    this.View.ShowNotificationMessage("设置成功");

                                }
                            }
                        }
                    }
                }
            }

            // The base handler runs after the custom branch on every path, including cancelled
            // ones.
            base.BarItemClick(e);

        }
        #endregion


        #region 替代相关操作

        /// <summary>
        /// Dispatches entry toolbar buttons. Setup and removal open or alter substitution groups,
        /// tbDeleteEntry is vetoed while a selected row is in a substitution, the move buttons swap
        /// whole groups, and tbSearchRow opens the search dialog.
        /// </summary>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);

            switch (e.BarItemKey)
            {
                case "tbSetupRep":
                    this.RepaceSetup();
                    break;
                case "tbRemoveRep":
                    this.ReplaceDelte();
                    break;
                case "tbDeleteEntry":
                    // ValidateRemoveRep returns false when nothing valid is selected or any
                    // selected row has a ReplacePolicy, which cancels the delete.
                    e.Cancel = !ValidateRemoveRep();
                    break;
                case "tbMoveUp":
                    // The flag is raised before ExchangeEntryRow deletes and re-creates rows, so
                    // the row events fired by those calls see it; AfterEntryBarItemClick lowers
                    // it.
                    bMoveUpOrDown = true;
                    this.ExchangeEntryRow(true);
                    break;
                case "tbMoveDown":
                    bMoveUpOrDown = true;
                    this.ExchangeEntryRow(false);
                    break;
                case "tbSearchRow":
                    this.ShowBomSearchRowView();
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Clears bMoveUpOrDown once a move button has finished, so later row creation and deletion
        /// regain their normal row-id and regroup handling.
        /// </summary>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbMoveUp":
                case "tbMoveDown":
                    bMoveUpOrDown = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Swaps the replace group of the first selected row with the neighbouring group. The
        /// source rows are removed, the target rows take the source number, and the source rows are
        /// inserted back beside the target block with the target number. Example with groups 1
        /// (rows 0–1) and 2 (rows 2–3), moving group 2 up: rows 2–3 are deleted, the old group 1
        /// rows become group 2, and the moved rows are inserted at index 0 as group 1.
        /// </summary>
        private void ExchangeEntryRow(bool isMoveUp)
        {
            #region 计算上下移位数
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FEntityList");
            DynamicObjectCollection allRows = this.View.Model.GetEntityDataObject(entryEntity);
            // Groups rows by ReplaceGroup and leaves out group 0, the number SetReplaceGroup gives
            // rows without a material. The dictionary key is the group number.
            var dicRepGroups = allRows.Where(r => r.GetDynamicObjectItemValue("ReplaceGroup", 0) > 0).GroupBy(e => e.GetDynamicObjectItemValue("ReplaceGroup", 0)).ToDictionary(g => g.Key);
            if (dicRepGroups.IsEmpty())
            {
                return;
            }
            // Uses only the first selected row; its group number is the source.
            int sourceIdx = this.View.GetSelectedRowDatas(entryEntity.Key).FirstOrDefault().GetDynamicObjectItemValue("ReplaceGroup", 0);
            int targetIdx = isMoveUp ? sourceIdx - 1 : sourceIdx + 1;
            // Treats group numbers as 1..Count without gaps, as SetReplaceGroup produces, so the
            // first group cannot move up and the last cannot move down.
            if (targetIdx < 1 || targetIdx > dicRepGroups.Count)
            {
                return;
            }
            dicRepGroups.TryGetValue(sourceIdx, out var srcGroup);
            dicRepGroups.TryGetValue(targetIdx, out var tarGroup);
            // Both groups must exist in the dictionary and hold rows before anything is changed.
            if (srcGroup.IsEmpty() || tarGroup.IsEmpty())
            {
                return;
            }
            #endregion

            #region 移位

            DynamicObjectCollection entityRows = this.View.Model.GetEntityDataObject(entryEntity);

            foreach (var row in srcGroup)
            {
                // IndexOf is evaluated again for each row after the previous deletion, so shifting
                // indices do not make a wrong row be deleted.
                this.View.Model.DeleteEntryRow(entryEntity.Key, entityRows.IndexOf(row));
            }
            // Insertion point: for a move up, the smallest index of the target rows; for a move
            // down, one past the largest. The indices are measured after the source rows are gone.
            int tarSeq = 0;
            for (int i = 0, cnt = tarGroup.Count(); i < cnt; i++)
            {
                var tarItem = tarGroup.ElementAt(i);
                // Target rows are renumbered directly on the data objects, which is why their
                // cells are refreshed one by one at the end.
                tarItem.SetDynamicObjectItemValue("ReplaceGroup", sourceIdx);
                int rowSeq = entityRows.IndexOf(tarItem);
                if (i == 0)
                {
                    tarSeq = rowSeq;
                }
                else if (isMoveUp)
                {
                    if (rowSeq < tarSeq)
                    {
                        tarSeq = rowSeq;
                    }
                }
                else if (rowSeq > tarSeq)
                {
                    tarSeq = rowSeq;
                }
            }
            tarSeq = isMoveUp ? tarSeq : tarSeq + 1;
            // The main row is the source row with no ParentRowId and IskeyItem set; it may be
            // absent.
            var mainFoodMaterial = srcGroup.FirstOrDefault(w => string.IsNullOrWhiteSpace(w.GetDynamicObjectItemValue("ParentRowId", (string)null)) && w.GetDynamicObjectItemValue("IskeyItem", false));
            foreach (var item in srcGroup)
            {
                item.SetDynamicObjectItemValue("ReplaceGroup", targetIdx);
                if (mainFoodMaterial == item)
                {
                    continue;
                }
                // Every row goes to the same index, tarSeq. With bMoveUpOrDown set, these
                // re-created rows keep their RowId.
                this.View.Model.CreateNewEntryRow(entryEntity, tarSeq, item);
            }

            if (mainFoodMaterial != null)
            {
                // The main row is inserted last at tarSeq, so it takes that position ahead of the
                // sub rows inserted there before it.
                this.View.Model.CreateNewEntryRow(entryEntity, tarSeq, mainFoodMaterial);
            }

            // Only the target rows need an explicit refresh; the re-created source rows are
            // rendered on insert.
            foreach (var tarItem in tarGroup)
            {
                int tarRowSeq = entityRows.IndexOf(tarItem);
                this.View.UpdateView("FReplaceGroup", tarRowSeq);
            }
            TreeEntryGrid treeEntryGrid =this.View.GetControl<TreeEntryGrid>("FEntityList");
            // Collapses the tree node at the new position of the moved group.
            treeEntryGrid.CollapsedRow(tarSeq);
            #endregion
        }

        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            // Rebuilds bomRowIdGroup from the saved main rows. This is the only call that passes
            // isForce as true, so the map is refreshed only after a save.
            InitBomRowIdGroup(true);
        }

        /// <summary>
        /// Before an FEntityList row is deleted, its RowId is dropped from bomRowIdGroup, so a
        /// later group number is not matched to a row that no longer exists.
        /// </summary>
        public override void BeforeDeleteRow(BeforeDeleteRowEventArgs e)
        {
            base.BeforeDeleteRow(e);
            switch (e.EntityKey)
            {
                case "FEntityList":
                    ResetRepGroup(e.Row);
                    break;
            }
        }
        #region 编辑控制


        /// <summary>
        /// 数据变化事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Reacts to entry and header edits. A material change resets BOM data and looks up a
            // reference cost. An ordered-flag change keeps a single ordered row per group. GM
            // fields recompute portion quantities.
            base.DataChanged(e);
            DynamicObjectCollection entityCollection = this.View.Model.DataObject["TALNOVEL_MaterialList"] as DynamicObjectCollection;

            switch (e.Field.Key)
            {
                case "FMaterialid":
                        // Clears FBOMID and FAuxPropId first, because both belong to the previous
                        // material.
                        this.MatefialChildIdDataChanged(e);

                        // A cleared material ends here, leaving FBaseRefCost as it was.
                        DynamicObject materialId = (entityCollection[e.Row]["materialId"] as DynamicObject);
                        if (materialId == null)
                        {
                            return;
                        }
                        long iMaterialId = Convert.ToInt64(materialId["Id"]);
                        // Takes the BOM unit of the first produce record of the material; the
                        // reference cost is priced in that unit.
                        long iUnitId = Convert.ToInt64((materialId["materialProduce"] as DynamicObjectCollection)[0]["BomUnitid_id"]);
                        Decimal price = IxbeNo.DE.TALNOVEL.ServiceHelper.FoodCostCardServiceHelper.GetPrice(this.Context, iMaterialId, iUnitId);
                        this.Model.SetValue("FBaseRefCost", price, e.Row);//基本参考成本
                    break;
                // Group 0 holds rows without a material, so those rows are ignored. The group's
                // first row is taken in collection order, which SetReplaceGroup and BomChItemsSort
                // keep grouped.
                case "FOrderGoods":
                    // 订货字段被修改后，查询其所属替代组，
                    // 勾选时取消组内其他物料的订货，
                    // 取消时由组内第一条物料订货。
                    var group = entityCollection[e.Row].GetDynamicValue<int>("ReplaceGroup");
                    if (group == 0)
                    {
                        return;
                    }

                    // Only rows with a material count as group members, so blank rows never
                    // receive the fallback ordered flag.
                    var mainGroup = entityCollection.Where(p => p.GetDynamicValue<long>("MATERIALID_ID") > 0 && (p.GetDynamicValue<int>("ReplaceGroup") == group)).ToList();
                    
                    var haveGroupFirst = mainGroup.FirstOrDefault();
                    // firstRowIndex is the 0-based index of the group's first row, which is the fallback
                    // ordered row and the row that gets expanded.
                    int firstRowIndex = Convert.ToInt32(haveGroupFirst["Seq"]) - 1;
                    int changeRowIndex = -1;
                    // Example: group 3 on rows Seq 4–6 with Seq 5 ordered. Ticking Seq 6 clears
                    // Seq 5 and records index 4 for refresh. Unticking Seq 6 sets Seq 4 back to
                    // ordered.
                    if (Convert.ToBoolean(e.NewValue))
                    {
                        // The changed row is excluded by comparing its Seq with e.Row + 1, so the
                        // new tick is not undone.
                        var haveGroups = mainGroup.Where(p => (p.GetDynamicValue<bool>("OrderGoods") == true) && !(p.GetDynamicValue<int>("Seq") == (e.Row + 1)));
                        foreach (var entity in haveGroups)
                        {
                            // Written on the data object rather than through SetValue, so this
                            // change does not re-enter this handler.
                            entity["OrderGoods"] = false;
                            changeRowIndex = Convert.ToInt32(entity["Seq"]) - 1;
                        }
                    }
                    else
                    {
                        // On untick the first row is forced back to ordered, even when it is the
                        // row just unticked, so the group does not end up with no ordered row.
                        haveGroupFirst["OrderGoods"] = true;
                        changeRowIndex = firstRowIndex;
                    }


                    #region 解决刚选的单品 就取消订货时会报错的问题
                    // Both the edited row and the other changed row are redrawn, since their
                    // values were set directly on the data objects.
                    this.View.UpdateView("FEntityList", e.Row);
                    // changeRowIndex stays −1 when ticking found no other ordered row; that index
                    // is still passed to UpdateView.
                    if (changeRowIndex != e.Row)
                    {
                        this.View.UpdateView("FEntityList", changeRowIndex);
                    }
                    #endregion



                    TreeEntryGrid treeEntityGridControl = this.View.GetControl<TreeEntryGrid>("FEntityList");
                    // Expands the group's first row so the group's rows are shown in the tree
                    // grid.
                    treeEntityGridControl.ExpandedRow(firstRowIndex);

                    break;
                case "FCanCalc":
                case "FRatio":
                        // Both keys are handled only with the GM parameter on; otherwise the edit
                        // passes through untouched.
                        if (bGMParam)
                        {
                            if (e.Field.Key == "FCanCalc")
                            {
                               //当变化时置值状态判断
                                if (!Convert.ToBoolean(entityCollection[e.Row]["FCanCalc"]))
                                {
                                    // Unticking FCanCalc zeroes FRatio. The FRatio change
                                    // re-enters this handler, and CalculateFNetQty then returns 0
                                    // for the row.
                                    this.Model.SetValue("FRatio", 0, e.Row);
                                }

                                //先判断单位是否为空
                                if (this.View.Model.GetValue("FWeightUnit") == null)
                                {
                                    // Without a weight unit no portion can be converted, so the
                                    // old value is written straight back, the row is redrawn and
                                    // focus moves to FWeightUnit.
                                    this.View.ShowWarnningMessage("请选择份量单位！");
                                    entityCollection[e.Row][e.Field.Key] = e.OldValue;
                                    this.View.UpdateView("FEntityList", e.Row);
                                    this.View.GetControl("FWeightUnit").SetFocus();
                                    return;
                                }

                                //只能是旁边订货栏为勾时才可以改变状态
                                if (Convert.ToBoolean(e.NewValue) && !Convert.ToBoolean(this.View.Model.GetValue("FOrderGoods", e.Row)))
                                {
                                    // A row may join the calculation only while it is ordered; the
                                    // tick is reverted the same way as above.
                                    this.View.ShowWarnningMessage("请先勾选订货！");
                                    entityCollection[e.Row][e.Field.Key] = e.OldValue;
                                    this.View.UpdateView("FEntityList", e.Row);
                                    return;
                                }
                            }

                            //重需要去重新计算份量占比
                            Decimal FNetQty = this.CalculateFNetQty(entityCollection[e.Row]);
                            if (FNetQty == 0)//如果计算占比为0直接返回，此时不需要去重新计算总和了，同时可以跳出这次的操作
                            {
                                return;
                            }
                            // Writing FNetQty and invoking its update service lets the field's own
                            // update rules run as if the user had typed the quantity.
                            this.Model.SetValue("FNetQty", FNetQty, e.Row);
                            this.View.InvokeFieldUpdateService("FNetQty", e.Row);

                        }
                    break;
                    case "FFoodWeight":
                        if (bGMParam)
                        {
                            // Same unit guard as for the row flags. Here the header value is
                            // restored in init mode, so the restore is not handled as another
                            // change.
                            if (this.View.Model.GetValue("FWeightUnit") == null)
                            {
                                this.View.ShowWarnningMessage("请选择份量单位！");
                                this.View.Model.BeginIniti();
                                this.View.Model.SetValue("FFoodWeight", e.OldValue);
                                this.View.Model.EndIniti();
                                this.View.UpdateView("FFoodWeight");
                                this.View.GetControl("FWeightUnit").SetFocus();
                                return;
                            }
                            else { 
                                // A new portion weight changes every ordered row's quantity, so
                                // each ordered row is recomputed. A row whose result is 0 keeps
                                // its old FNetQty.
                                for(int i = 0; i < entityCollection.Count();i++)
                                {
                                    if (Convert.ToBoolean(this.View.Model.GetValue("FOrderGoods", i)))
                                    {
                                        Decimal FNetQty = this.CalculateFNetQty(entityCollection[i]);
                                        if (FNetQty == 0)//如果计算占比为0直接返回，此时不需要去重新计算总和了，同时可以跳出这次的操作
                                        {
                                            continue;
                                        }
                                        this.Model.SetValue("FNetQty", FNetQty, i);
                                        this.View.InvokeFieldUpdateService("FNetQty", i);
                                    }
                                }
                            }
                        }
                    break;
            }
        }

        /// <summary>
        /// Vetoes unticking FOrderGoods on a FoodMainMaterial row, so main rows can't be set
        /// unordered by the user.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            switch (e.Key)
            {
                case "FOrderGoods":
                    FCCMaterialType materialType = (FCCMaterialType)Convert.ToInt16(this.View.Model.GetValue("FMATERIALTYPE", e.Row));
                    if (materialType == FCCMaterialType.FoodMainMaterial && !Convert.ToBoolean(e.Value))//如果主件物料强制为订货
                    {
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 计算份量
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private decimal CalculateFNetQty(DynamicObject item)
        {
            #region GetValue

            // Returns the row's share of the dish portion: the header FFoodWeight converted from
            // FWeightUnit into the row's unit, times FRatio percent. It returns 0 when the row is
            // not calculated, has no material or unit, or has a zero ratio; callers treat 0 as
            // "leave FNetQty alone".
            if (!Convert.ToBoolean(item["FCanCalc"]))
            {
                return 0;
            }

            DynamicObject materialID = (item["materialId"] as DynamicObject);
            if (materialID == null)
            {
                return 0;
            }
            long FMATERIALID = Convert.ToInt64(materialID["Id"]);

            DynamicObject unitID = (item["UnitID"] as DynamicObject);
            if (unitID == null)
            {
                return 0;
            }
            long FUNITID = Convert.ToInt64(unitID["Id"]);
            decimal FRatio = Convert.ToDecimal(item["FRatio"]);
            if (FRatio == 0)
            {
                return 0;
            }

            //份量
            decimal fFoodWeight = Convert.ToDecimal(this.View.Model.GetValue("FFoodWeight"));

            //份量单位
            long FWeightUnit = Convert.ToInt64((this.View.Model.GetValue("FWeightUnit") as DynamicObject)["Id"]);
            // Converts with the row's material, so material-specific unit rates apply.
            decimal fFoodQty0 = this.UnitConvertQty(this.Context, FMATERIALID, FWeightUnit, fFoodWeight, FUNITID);
            #endregion

            // Example with the row in the weight unit itself: weight 500 and ratio 20 give 500 ×
            // 20 / 100 = 100.
            return fFoodQty0 * FRatio / 100;
        }

        /// <summary>
        /// 单位换算
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="materialId">物料</param>
        /// <param name="sourceUnitId">原始单位</param>
        /// <param name="sourceUnitQty">原始数量</param>
        /// <param name="destUnitId">目标单位</param>
        /// <returns>换算数量</returns>
        private decimal UnitConvertQty(Context ctx, long materialId, long sourceUnitId, decimal sourceUnitQty, long destUnitId)
        {
            ///换算率
            if (sourceUnitId == destUnitId)
            {
                // Identical units need no rate lookup and the quantity is returned unchanged.
                return sourceUnitQty;
            }

            // Asks the unit-conversion service for the rate from the source to the destination
            // unit of this material.
            UnitConvert unitConvert = UnitConvertServiceHelper.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs()
            {
                MaterialId = materialId,
                SourceUnitId = sourceUnitId,
                DestUnitId = destUnitId
            });

            // Applies the rate to the source quantity; the empty string is passed as the second
            // argument of ConvertQty.
            return unitConvert.ConvertQty(sourceUnitQty, "");
        }

        /// <summary>
        /// Returns false when the card has no use organisation. Otherwise it reads
        /// FFoodCostCardRateAndProfitIsCalc from the JALMEREN_GroupMealSystemParameter of that
        /// organisation and converts it to bool.
        /// </summary>
        private bool GetGmParame()
        {
            if (this.View.Model.GetValue("FUseOrgId") == null)
            {
                return false;
            }

            long orgId = Convert.ToInt64((this.View.Model.GetValue("FUseOrgId") as DynamicObject)["Id"]);
            bool bfff = Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(this.Context, orgId, 0, "JALMEREN_GroupMealSystemParameter",
                 "FFoodCostCardRateAndProfitIsCalc", 0));
            return bfff;
        }


        /// <summary>
        /// 计算订货且参与计算的明细物料份量占比之和
        /// </summary>
        /// <param name="entryEntity"></param>
        private void GetRatioSum(DynamicObjectCollection entryEntity)
        {
            // An empty list returns without writing, so FRatioSum keeps its current value.
            if(entryEntity.Count == 0)
            {
                return;
            }
            // Adds FRatio of rows that are both ordered and calculated. Example: ordered and
            // calculated rows at 30 and 50 plus an unordered row at 20 give 80.
            Decimal sum = entryEntity.Where
                (p => Convert.ToBoolean(p["OrderGoods"]) && Convert.ToBoolean(p["FCanCalc"])).Sum(p => Convert.ToDecimal(p["FRatio"]));
           
            this.View.Model.SetValue("FRatioSum", sum);
        }
        #endregion



        #region 基础资料F7引用过滤

        /// <summary>
        /// For the material lookup, appends a NOT IN clause on material ids to the list filter, so
        /// the picker hides materials the current row should not repeat.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FMATERIALID":
                    e.ListFilterParameter.Filter = SqlAppendAnd(e.ListFilterParameter.Filter, GetChildMaterialIdFilter(e.Row));
                    break;
            }
        }
        /// <summary>
        ///  继续拼接新的过滤条件
        /// </summary>
        private string GetFilterBaseData(string key, string filter, int row)
        {
            string strFilterString = "";
            string lowKey = key.ToUpper();
            switch (lowKey)
            {
                case "FUnitID":
                    DynamicObject objUnit = this.Model.GetValue("FBaseUnitID", row) as DynamicObject;
                    if (objUnit != null)
                    {
                        long baseUnitId = Convert.ToInt64(objUnit["Id"]);
                        long FUNITGROUPID = Convert.ToInt64(objUnit["UnitGroupId_Id"]);
                        long FMATERIALID = Convert.ToInt64((this.Model.GetValue("FMATERIALID", row) as DynamicObject)["Id"]);
                        if (baseUnitId > 0)
                        {
                            strFilterString = string.Format("FUNITGROUPID = {1} OR FUNITGROUPID IN (SELECT distinct tu2.FUNITGROUPID FROM T_BD_UNITCONVERTRATE tuv2 INNER JOIN T_BD_UNIT tu2 ON tuv2.FCURRENTUNITID=tu2.FUNITID WHERE  FDESTUNITID={0} AND FMATERIALID = {2})", baseUnitId, FUNITGROUPID, FMATERIALID);
                        }
                    }
                    break;
            }
            filter = (string.IsNullOrEmpty(filter) || string.IsNullOrEmpty(strFilterString) ? "" : " AND ") + strFilterString;
            return filter;
        }


        /// <summary>
        /// 通过FNumber查询基础资料Item时触发
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            // Applies the same exclusion when a material is entered by number, so typing a code
            // cannot bypass the picker filter.
            base.BeforeSetItemValueByNumber(e);

            switch (e.BaseDataFieldKey.ToUpper())
            {
                case "FMATERIALID":
                    e.Filter = SqlAppendAnd(e.Filter, GetChildMaterialIdFilter(e.Row));
                    break;
            }
        }

        /// <summary>
        /// Handles a multi-row material pick. The batch helper fills rows from the current row
        /// onward, and tmpRow comes back as the last row it filled. The finally block then
        /// regroups, marks each filled row as ordered, redraws it and focuses the last one, even
        /// when the batch call throws.
        /// </summary>
        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {
            base.AfterF7Select(e);

            if (e.FieldKey.Equals("FMATERIALID", StringComparison.OrdinalIgnoreCase) && e.SelectRows.Count > 1)
            {
                int row = this.Model.GetEntryCurrentRowIndex("FEntityList");
                // tmpRow is passed by ref; row keeps the start index for the loop below.
                int tmpRow = row;
                try
                {
                    IxbeNo.DE.ServiceHelper.CommonServiceHelper.DoDataLookUpSetValueBatch(Context, this.View, e.FieldKey, "", ref tmpRow, e.SelectRows);
                }
                finally
                {
                    // Each newly filled row has no ParentRowId, so SetReplaceGroup gives it its
                    // own group. That is why each one is then ticked as that group's ordered row.
                    SetReplaceGroup();
                    for (; row <= tmpRow; row++)
                    {
                        if (!Convert.ToBoolean(this.Model.GetValue("FOrderGoods", row)))
                        {
                            this.Model.SetValue("FOrderGoods", true, row);
                        }
                        this.View.UpdateView("FEntityList", row);
                    }
                    // Makes the last filled row current and focused in the grid.
                    this.Model.SetEntryCurrentRowIndex("FEntityList", tmpRow);
                    this.View.SetEntityFocusRow("FEntityList", tmpRow);
                }

            }
        }

        #endregion

        #region 复制行

        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            // New FEntityList rows get a fresh EntryRowId and RowId, except rows re-created by a
            // group move, which must keep the identity their sub rows point to.
            if (StringUtils.EqualsIgnoreCase(e.Entity.Key, "FEntityList") && !bMoveUpOrDown)
            {
                CreateEntryRowIdFieldValue(e.Row);
            }
        }


        public override void AfterDeleteRow(AfterDeleteRowEventArgs e)
        {
            base.AfterDeleteRow(e);
            switch (e.EntityKey)
            {
                case "FEntityList":
                    // During a move the groups were renumbered by hand, so the automatic
                    // renumbering is skipped.
                    if (!bMoveUpOrDown)
                    {
                        SetReplaceGroup();
                    }
                    break;
            }
        }

        public override void AfterCopyRow(AfterCopyRowEventArgs e)
        {
            // Compares entity keys in upper case, so casing of the key does not matter.
            if (e.EntityKey.ToString().ToUpper().Equals("FEntityList".ToUpper()))
            {
                // The copy is detached from any substitution: new last group number, main type, no
                // parent and cleared replace fields.
                this.RemoveRowRepInfo(e.NewRow);
                // Without a fresh RowId the copy would share its source's RowId, and ParentRowId
                // lookups could match the wrong row.
                this.CreateEntryRowIdFieldValue(e.NewRow);
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Stamps a row with the next EntryRowId, a new sequential-GUID FRowId and FRowExpandType
        /// 0.
        /// </summary>
        private void CreateEntryRowIdFieldValue(int iRow)
        {
            DynamicObjectCollection entityCollection = this.Model.GetEntityDataObject(this.View.BillBusinessInfo.GetEntity("FEntityList"));

            if (entityCollection == null || entityCollection.Count == 0)
            {
                return;
            }

            var sEntryRowIdStrV = String.Format("{0:00000}", 1);

            if (entityCollection != null)
            {
                // Takes the highest numeric EntryRowId in the entry, with unparsable or empty
                // values counted as 0, and adds 1. Example: "00003" and "00007" give 8.
                int entryRowCount = entityCollection.Max(o =>
                {
                    int result = 0;
                    int.TryParse(o.GetDynamicObjectItemValue<string>("EntryRowId", "0"), out result);
                    return result;
                }) + 1;
                // Formats as five digits, so 8 becomes "00008". This always replaces the "00001"
                // default above, since the entry is not empty here.
                sEntryRowIdStrV = entryRowCount.ToString("D5");
            }
            ((this.Model.DataObject["TALNOVEL_MaterialList"] as DynamicObjectCollection)[iRow])["EntryRowId"] = sEntryRowIdStrV;
            // The sequential GUID becomes the row's RowId, the key that sub rows and bomRowIdGroup
            // refer to.
            this.Model.SetValue("FRowId", SequentialGuid.NewGuid().ToString(), iRow);
            this.Model.SetValue("FRowExpandType", 0, iRow);
        }
        /// <summary>
        /// 配方基础资料变化同时影响BOMID与辅助属性ID
        /// </summary>
        private void MatefialChildIdDataChanged(DataChangedEventArgs e)
        {
            // Both values depend on the material, so they are reset to 0 whenever the material
            // changes.
            this.Model.SetValue("FBOMID", 0, e.Row);
            this.Model.SetValue("FAuxPropId", 0, e.Row);
        }

        
        #endregion

        #endregion

        /// <summary>
        /// 后端数据校验，删除为空的行
        /// </summary>
        protected void DeleteNullRows(string keyEntity, string ormEntity, string nullField)
        {
            // 删除无物料的物料清单行
            var datas = (DynamicObjectCollection)this.View.Model.DataObject[ormEntity];
            // Collects every row whose nullField value is 0 or below, meaning no material.
            List<DynamicObject> lstItems = datas.AsEnumerable()
                .Where(o => o.GetDynamicValue<long>(nullField) <= 0).ToList();
            // Deletes from the last match to the first, so each deletion leaves the Seq of the
            // rows still to delete pointing at the right index.
            for (int j = lstItems.Count - 1; j >= 0; j--)
            {
                int iSeq = lstItems.ElementAt(j).GetDynamicValue<int>("Seq") - 1;
                this.View.Model.DeleteEntryRow(keyEntity, iSeq);
            }
        }

        /// <summary>
        /// 校验每个替代组仅有一条订货物料，以及分配组织下明细标准件物料是否重复
        /// </summary>
        public bool CheckMaterialAllocateData(ref string sMsg)
        {
            // Two checks. Every replace group must hold exactly one ordered row. Then, for a card
            // with saved entries, main materials must not already appear on cards allocated from
            // this one to organisations whose control policy covers FMaterialid. Failures are
            // appended to sMsg.
            var entity = View.Model.BillBusinessInfo.GetEntity("FEntityList");
            var rows = View.Model.GetEntityDataObject(entity);
            bool checkReplaceGroup = true;

            // Groups all rows, group 0 included, by ReplaceGroup. Example: a group with two
            // ordered rows, or none, adds a message naming that group number.
            var checkGroups = rows.GroupBy(p => p.GetDynamicValue<int>("ReplaceGroup"));
            foreach (var checkGroup in checkGroups)
            {
                int orderRows = checkGroup.Count(p => p.GetDynamicValue<bool>("OrderGoods")); // 存在于组，并且订货为true
                if (orderRows != 1)
                {
                    sMsg = sMsg + System.Environment.NewLine + string.Format("项次{0}需选定且仅可选订一条订货物料，请设置!", checkGroup.Key);
                    checkReplaceGroup = false;
                }
            }

            // A group-ordering failure fails the check at once; the allocation duplicate check
            // runs only when every group is valid and there are rows.
            if (!checkReplaceGroup || rows.Count() == 0)
            {
                // Returns false for a group failure, or true for an empty entry, before any
                // database work.
                return checkReplaceGroup;
            }

            // 成本卡物料不允许在分配架构内重复存在
            long karrowid = Convert.ToInt64(this.View.Model.DataObject["Id"]);  
            // Lists the saved entry ids and materials of this card. The query is guarded by a
            // column-existence check on FMasterId.
            string sqlOldEntries = string.Format(@"/*dialect*/ if exists(select 1 from SysColumns where name='FMasterId' and ID=Object_ID('t_TALNOVEL_MaterialList'))
                BEGIN SELECT FEntryId,FMaterialid FROM t_TALNOVEL_MaterialList WHERE FID = {0} END;", karrowid);
            DynamicObjectCollection oldEntries = DBUtils.ExecuteDynamicObject(this.Context, sqlOldEntries);
            // A card with no saved entries, such as a new card, skips the duplicate check. The
            // query returns nothing unless t_TALNOVEL_MaterialList has a FMasterId column.
            if (oldEntries.Count() == 0)
            {
                return true;
            }

            #region 校验编辑的时候被替代的物料在菜谱下有替代行

            // Materials of rows whose MATERIALTYPE reads "1"; these are matched by material master
            // id against allocated cards.
            List<long> materialids = rows.Where(s => s["MATERIALTYPE"].ToString() == "1").Select(x => Convert.ToInt64(x["Materialid_Id"])).ToList(); // 物料对应
            List<long> listOldFEntryId = oldEntries.Select(s => Convert.ToInt64(s["FEntryId"])).ToList(); // 已保存的分录
            // Rows whose entry Id is not among the saved entries, meaning rows added since the
            // last save, again limited to type "1".
            List<long> addmaterials = rows.Where(x=> !listOldFEntryId.Contains(Convert.ToInt64(x["Id"])) && x["MATERIALTYPE"].ToString()=="1").Select(s => Convert.ToInt64(s["Materialid_Id"])).ToList(); // 新增的物料

            // CTE A lists the target organisations of control policies for
            // DE_TALNOVEL_FoodMaterialList that include FMaterialid with control type 1, with
            // their lock flag. The main select finds entries of cards allocated from this card
            // (FSOURCEID) into locked organisations, with FMasterId 0 and type 1, whose material
            // master is among this card's materials. Names come in the user's locale.
            string sqlinfoshow = string.Format(@"/*dialect*/   WITH A AS(
                 SELECT TOBT.FTARGETORGID,FLOCKED  from T_ORG_BDCtrlPolicy TOB
                  INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID 
                  INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID AND FKEY = 'FMaterialid' AND FCONTROLTYPEID = 1 
                  WHERE FBASEDATATYPEID = 'DE_TALNOVEL_FoodMaterialList')
                SELECT PFD.FUSEORGID,TOO_L.FNAME as ORGNAME,PFD.FID,PFD_L.FNAME as FOODNAME,PFC.FMATERIALID,TBM_L.FNAME as FMaterialNAME,TBM_L.FMATERIALID
                 FROM t_TALNOVEL_MaterialList PFC 
                 INNER JOIN POS_FoodMaterialDef PFD ON PFC.FID = PFD.FID  
                 INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = PFC.FMATERIALID 
                 INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON PFD.FID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_FoodMaterialList' AND FSOURCEID = {0}
                 INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND FLOCKED = 1 
                 LEFT JOIN POS_FoodMaterialDef_L PFD_L ON PFD_L.FID = PFD.FID AND PFD_L.FLOCALEID = {2} 
                 LEFT JOIN T_BD_MATERIAL_L TBM_L ON TBM_L.FMATERIALID = TBM.FMATERIALID AND TBM_L.FLOCALEID = {2} 
                 LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON PFD.FUSEORGID = TOO_L.FORGID AND TOO_L.FLOCALEID = {2}
                 WHERE PFC.FMasterId = 0 AND PFC.FMATERIALTYPE = 1 AND TBM.FMASTERID IN ({1})  ", karrowid, string.Join(",", materialids), this.Context.UserLocale.LCID.ToString());



            // Newly added materials are also checked against cards allocated into unlocked
            // organisations, merged in with a UNION.
            if (addmaterials.Count > 0)
            {
                sqlinfoshow = sqlinfoshow + string.Format(@" Union SELECT PFD.FUSEORGID,TOO_L.FNAME as ORGNAME,PFD.FID,PFD_L.FNAME as FOODNAME,PFC.FMATERIALID,TBM_L.FNAME as FMaterialNAME,TBM_L.FMATERIALID
                 FROM t_TALNOVEL_MaterialList PFC 
                 INNER JOIN POS_FoodMaterialDef PFD ON PFC.FID = PFD.FID 
                 INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = PFC.FMATERIALID 
                 INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON PFD.FID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_FoodMaterialList' AND FSOURCEID = {0}
                 INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND FLOCKED = 0
                 LEFT JOIN POS_FoodMaterialDef_L PFD_L ON PFD_L.FID = PFD.FID AND PFD_L.FLOCALEID = {2} 
                 LEFT JOIN T_BD_MATERIAL_L TBM_L ON TBM_L.FMATERIALID = TBM.FMATERIALID AND TBM_L.FLOCALEID = {2} 
                 LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON PFD.FUSEORGID = TOO_L.FORGID AND TOO_L.FLOCALEID = {2}
                 WHERE PFC.FMATERIALTYPE = 1 AND TBM.FMASTERID IN ({1})  ", karrowid, string.Join(",", addmaterials), this.Context.UserLocale.LCID.ToString());

            }

            DynamicObjectCollection objsinfouser = DBUtils.ExecuteDynamicObject(this.Context, sqlinfoshow);

                    // No hit means no allocated card already holds one of these materials.
                    if (objsinfouser.Count == 0)
                    {
                        return true;
                    }

                    else
                    {
                        foreach (var tmp in objsinfouser)
                        {
                            // The format string starts with the current sMsg, so each hit appends
                            // one line and the final message lists every organisation, food and
                            // material found.
                            string mymsg = string.Format(sMsg + System.Environment.NewLine + "分配出错，组织【{0}】下食品成本卡【{1}】明细中已存在标准件物料【{2}】，明细标准件物料不可重复!",
                                 tmp["ORGNAME"], tmp["FOODNAME"], tmp["FMaterialNAME"]);
                            sMsg = mymsg;
                        }
                        return false;
                    }

            #endregion
        }

        #region 替代相关操作

        /// <summary>
        /// Rows of the groups sent to the substitution form, set in RepaceSetup just before the
        /// form opens. BindRepMainData compares the returned main items against it.
        /// </summary>
        private List<DynamicObject> selBomRows {get; set;}

        /// <summary>
        /// BOM替代设置
        /// </summary>
        private void RepaceSetup()
        {
            // Needs the substitution function permission on DE_TALNOVEL_FoodMaterialList; without
            // it ValidatePermission has already shown a message.
            if (!this.ValidatePermission("DE_TALNOVEL_FoodMaterialList", "57a18e457ae716"))
            {
                return;
            }
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FEntityList");
            // Selected grid indexes, sorted ascending, so the first is the lowest.
            var selRowsSeq = this.View.GetControl<EntryGrid>(entryEntity.Key).GetSelectedRows().OrderBy(i => i).ToList();

            DynamicObjectCollection allRows = this.View.Model.GetEntityDataObject(entryEntity);
            // Stops when the lowest selected index lies past the end of the entry.
            if (selRowsSeq.FirstOrDefault() > allRows.Count())
            {
                return;
            }

            // Expands the selection to whole groups; only rows with a material count as selected.
            List<DynamicObject> filterSelItems = ValidateSelRep(selRowsSeq, allRows);
            if (filterSelItems.Count == 0)
            {
                View.ShowErrMessage(ResManager.LoadKDString("未选中有效物料，不能进行替代设置！", "016061000002169", SubSystemType.TALNOVEL));
                return;
            }
            
            // 校验分配
            List<long> ids = filterSelItems.Select(p => DE.Common.CommonExpand.GetDynamicValue<long>(p, "Id")).ToList();
            if (ids.Count != 0 || IxbeNo.DE.TALNOVEL.ServiceHelper.FoodCostCardServiceHelper.hasAlloteEntry(this.Context, ids))
            {
                // Substitution on allocated rows is allowed only in the creating organisation;
                // ValidateIsInCreateOrgId shows the message itself.
                if (ValidateIsInCreateOrgId() == false)
                {
                    return;
                }
            }

            // A new list, so a later selection does not change the rows this setup compares
            // against.
            selBomRows = new List<DynamicObject>() ;
            selBomRows.AddRange(filterSelItems);

            // The form's behaviour comes from FoodSubstituteView, attached at show time as a
            // dynamic plug-in by assembly-qualified class name.
            var plug = new Kingdee.BOS.Core.Metadata.FormElement.PlugIn("SubStituteView");
            plug.Id = SequentialGuid.NewGuid().ToString();
            plug.OrderId = 0;
            plug.IsEnabled = true;
            plug.ClassName = "IxbeNo.DE.Dining.Business.PlugIn.FoodSubstituteView, IxbeNo.DE.Dining.Business.PlugIn";

            // Opens JALMEREN_Substitution floating, with a fixed layout, as a child of this page
            // with showbeforesave set to "1". The selected rows are handed over through the view
            // session under "SelBomChItems".
            var substituteView = new BillShowParameter();
            substituteView.OpenStyle.ShowType = ShowType.Floating;
            substituteView.FormId = "JALMEREN_Substitution";
            substituteView.LayoutId = "c35d2de3-9b24-45d9-b313-f28521e997a9";
            substituteView.ParentPageId = this.View.PageId;
            substituteView.DynamicPlugins.Add(plug);
            substituteView.CustomParams.Add("showbeforesave", "1");

            (this.View.Session as Dictionary<string, object>)["SelBomChItems"] = filterSelItems;

            // The callback runs when the form closes. A result that is not a dictionary, such as a
            // plain cancel, changes nothing.
            this.View.ShowForm(substituteView, (result) =>
            {
                if (result.ReturnData is Dictionary<string, object>)
                {
                    // "returnData" carries the edited main items with their sub entities.
                    // "mat_replaceIdDic" maps each returned main material id to the id written to
                    // FReplaceNo.
                    var repData = (result.ReturnData as Dictionary<string, object>)["returnData"] as DynamicObject;
                    Dictionary<long, long> mat_replaceIdDic = (result.ReturnData as Dictionary<string, object>)["mat_replaceIdDic"] as Dictionary<long,long>;
                    this.BindRepMainData(repData, mat_replaceIdDic);
                }
            });
        }

        /// <summary>
        /// 校验替代设置权限
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="fItemId"></param>
        /// <returns></returns>
        private bool ValidatePermission(string fromId, string fItemId)
        {
            // Checks a function permission item on the business object and closes the service
            // before acting on the result.
            var permissionService = ServiceFactory.GetPermissionService(Context);
            var permissionAuthResult = permissionService.FuncPermissionAuth(Context, new BusinessObject() { Id = fromId }, fItemId);//食品物料替代权限
            ServiceFactory.CloseService(permissionService);
            if (!permissionAuthResult.Passed)
            {
                // Shows the missing-permission message; the result is still returned so callers
                // can stop.
                View.ShowMessage(ResManager.LoadKDString("您没有食品成本卡的“食品物料替代”权限,请联系管理员！", "016061000002174", SubSystemType.TALNOVEL));

            }
            return permissionAuthResult.Passed;
        }

        /// <summary>
        /// Allows substitution only when the card's creating organisation equals its use
        /// organisation; otherwise it shows a message and returns false.
        /// </summary>
        private bool ValidateIsInCreateOrgId() {
            long createOrgId = Convert.ToInt64((this.View.Model.GetValue("FCreateOrgId") as DynamicObject)["Id"]);
            long userOrgId = Convert.ToInt64((this.View.Model.GetValue("FUseOrgId") as DynamicObject)["Id"]);

            if (createOrgId != userOrgId)
            {
                this.View.ShowMessage(ResManager.LoadKDString("暂不支持分配明细在使用组织下进行替代设置，请在创建组织进行替代设置!", "016072000018121", SubSystemType.TALNOVEL));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 过滤掉选中行中没有物料的数据
        /// </summary>
        /// <param name="selRowsSeq"></param>
        /// <param name="allRows"></param>
        /// <returns></returns>
        private List<DynamicObject> ValidateSelRep(List<int> selRowsSeq, DynamicObjectCollection allRows)
        {
            // Keeps the selected rows that have a material. It then returns every row in the
            // groups those rows belong to, in entry order, whether a main or a sub row was picked.
            List<DynamicObject> filterSelRows = new List<DynamicObject>();
            foreach (var item in selRowsSeq)
            {
                if (allRows[item]["MATERIALID"] != null)
                {
                    filterSelRows.Add(allRows[item]);
                }
            }

            //那选中的行中所在组查到全部，不管选中的是子件还是主件。
            var replaceGroupList = filterSelRows.Select(p => DE.Common.CommonExpand.GetDynamicObjectItemValue<int>(p, "ReplaceGroup")).ToList();
            // Example: picking a sub row of group 2 returns the main row and all sub rows of group
            // 2.
            filterSelRows = allRows.Where(p => replaceGroupList.Contains(DE.Common.CommonExpand.GetDynamicValue<int>(p, "ReplaceGroup"))).ToList();
            return filterSelRows;
        }

        /// <summary>
        /// 替代移除
        /// </summary>
        private void ReplaceDelte()
        {

            // Uses the same substitution permission as setup.
            if (!this.ValidatePermission("DE_TALNOVEL_FoodMaterialList", "57a18e457ae716"))
            {
                return;
            }
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FEntityList");
            DynamicObjectCollection allRows = this.View.Model.GetEntityDataObject(entryEntity);
            List<int> selRows = this.View.GetControl<EntryGrid>(entryEntity.Key).GetSelectedRows().OrderBy(o => o).ToList();

            // Nothing selected, or a negative index, means nothing to remove.
            if (selRows.Count==0 || selRows.FirstOrDefault() < 0)
            {
                return;
            }

            #region 固定行

            // singleItems collects the Seq of selected rows without a substitution, for the error
            // message. mainKeyIds collects RowIds of the main rows whose substitution is
            // dissolved.
            List<int> singleItems = new List<int>();
            List<string> mainKeyIds = new List<string>();
            var itemCount = allRows.Count();

            //取明细分录选择了那几个明细 
            foreach (var item in selRows)
            {//不需要关心主件与子件 选中子件，目标就行了，已经删除的不需要重复删除，主要修改替代优先级问题，
                // Indexes are sorted, so the first one past the end ends the loop.
                if (item >= itemCount)
                {
                    break;
                }
                //1. 主件子件做替代删除
                if (!string.IsNullOrWhiteSpace(allRows[item].GetDynamicObjectItemValue<string>("ReplacePolicy")))
                {
                    //主键子件替代删除 
                    var Ids = allRows.Where(w => w.GetDynamicObjectItemValue<int>("ReplaceGroup") == allRows[item].GetDynamicObjectItemValue<int>("ReplaceGroup")
                        && w.GetDynamicObjectItemValue<int>("MATERIALTYPE") == (int)FCCMaterialType.FoodMainMaterial)
                        .Select(e => e.GetDynamicObjectItemValue<string>("RowId")).ToList();

                    // Selecting several rows of one group adds the same main RowIds more than
                    // once; the later Contains checks make that harmless.
                    mainKeyIds.AddRange(Ids);
                }
                else
                {
                    //2. 行物料做单一 删除
                    singleItems.Add(allRows[item].GetDynamicObjectItemValue<int>("Seq"));
                }
            }

            //优先 主件子件 删除
            if(mainKeyIds.Count > 0)
            {
                // Deletes the sub rows of the collected mains, then clears the mains' replace
                // fields and map entries, then renumbers. The mains stay, each as a plain row.
                DelAllSubsItems(mainKeyIds); //删除主件
                RemoveMainRepInfo(mainKeyIds);//替代信息清空
                SetReplaceGroup(); //重置替代组信息
            }
            #endregion
            #region 正常行

            if (singleItems.Count > 0)
            {
                // Rows without a relation are reported after the others have been dissolved, so a
                // mixed selection still removes what it can.
                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("第{0}行不存在替代关系，无法替代删除！", "016061000001058", SubSystemType.TALNOVEL), string.Join(",", singleItems)), "");

            }
            #endregion
            //清除找到那一行将其置空
            if (selRows.FirstOrDefault() + 1 > allRows.Count())
            {
                // When the first selected index now lies beyond the shortened entry, the current
                // row falls back to 0 and the grid is redrawn.
                this.View.Model.SetEntryCurrentRowIndex("FEntityList", 0);
                this.View.UpdateView("FEntityList");
            }

        }

        /// <summary>
        /// BOM相关之 绑定替代数据
        /// </summary>
        /// <param name="repData"></param>
        private void BindRepMainData(DynamicObject repData, Dictionary<long, long> mat_replaceIdDic)
        {//物料明细替代关系
            // Main items returned by the substitution form; each BOMRowId names the RowId of a
            // card row.
            var subsItems = repData.GetDynamicObjectItemValue<DynamicObjectCollection>("EntityMainItems");
            var bomChItems = (DynamicObjectCollection)this.View.Model.DataObject["TALNOVEL_MaterialList"];

            var mainItemRowIds = subsItems.Select(s => DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(s, "BOMRowId")).ToList();

            // Selected main rows (no ParentRowId) that the form did not return lose their replace
            // info, and their sub rows are deleted.
            var nobackMainRowIds = selBomRows.Where(w => !mainItemRowIds.Contains(DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(w, "RowId"))
            && DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(w, "ParentRowId").IsNullOrEmptyOrWhiteSpace()).Select(s => DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(s, "RowId")).ToList();
            //有可能替代后把主件行删除了
            RemoveMainRepInfo(nobackMainRowIds);
            var removeSubRowIds = selBomRows.Where(p => nobackMainRowIds.Contains(DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(p, "ParentRowId")))
            .Select(s => DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(s, "RowId")).ToList();
            DelOldSubsItems(removeSubRowIds);



            // For each returned main, finds its card row by RowId and rewrites it. Existing sub
            // rows are reconciled by SubBOMRowId: subs no longer returned are deleted, new ones
            // are inserted under the main, and matched ones are updated in place.
            foreach (DynamicObject subsItem in subsItems)
            {
                string bomRowId = subsItem.GetDynamicObjectItemValue<string>("BOMRowId");
                for (int index = 0; index < bomChItems.Count; index++)
                {
                    var mainKeyItem = bomChItems[index];
                    var isEqulMaterialId = mainKeyItem.GetDynamicObjectItemValue<string>("RowId") == bomRowId;

                    if (!isEqulMaterialId)
                    {
                        continue;
                    }

                    //选择后的替代项中的物料取对应的实物料
                    long FMasterId_Id = subsItem.GetDynamicObjectItemValue<long>("MaterialID_Id");
                    // Reads the mapping by key; the returned material id must be present in
                    // mat_replaceIdDic.
                    var newMaterialRealId = mat_replaceIdDic[FMasterId_Id];


                    this.View.Model.SetValue("FReplaceNo", newMaterialRealId, index);
                    // Copies priority, rate, net quantity and ordered flag from the returned main
                    // item onto the card row.
                    SetMainInfo(index, subsItem);
                    var selGroupSubItems = bomChItems.Where(p => DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(p, "ParentRowId") == bomRowId);
                    var selGroupSubRowIds = selGroupSubItems.Select(s => DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(s, "RowId")).ToList();

                    var bomSubInfos = subsItem["SubEntity"] as DynamicObjectCollection;
                    // Sub entries without a material (SubMaterialID_Id 0) are ignored throughout.
                    var addSubsItems = bomSubInfos.Where(p => p.GetDynamicValue<long>("SubMaterialID_Id") > 0).ToList();
                    //解决当替代的数据置为没有后，返回到替代信息界面的时候还是显示的以前的主件名称
                    var tmpSubItems = addSubsItems.Select(s => s.GetDynamicObjectItemValue<string>("SubBOMRowId")).ToList();
                    // A FReplacePolicy of "1" marks the main as in a substitution;
                    // ValidateRemoveRep and ReplaceDelte test for a non-blank value.
                    if (tmpSubItems.Count > 0)
                    {
                        this.View.Model.SetValue("FReplacePolicy", "1", index);
                    }
                    else
                    {
                        this.View.Model.SetValue("FReplacePolicy", String.Empty, index);
                    }
                    //把明细的除掉新增替代组的都删除，其他的 修改
                    var removeSubRowIdItems = selGroupSubRowIds.Except(tmpSubItems);
                    // Existing sub rows whose RowId is not among the returned SubBOMRowIds are
                    // deleted.
                    DelOldSubsItems(removeSubRowIdItems.ToList());

                    // Returned subs with no matching card row are new and are inserted directly
                    // below the main.
                    var newsubsItems = addSubsItems.Where(w => !selGroupSubRowIds.Contains(w.GetDynamicObjectItemValue<string>("SubBOMRowId"))).ToList();
                    AddSubsItems(index, mainKeyItem, newsubsItems);

                    var currentBomRowIds = addSubsItems.Where(w => selGroupSubRowIds.Contains(w.GetDynamicObjectItemValue<string>("SubBOMRowId"))).ToList();
                    // The index list is rebuilt here, after the deletions and inserts above, so
                    // matched subs are found at their current positions.
                    EditSubsItems(currentBomRowIds, bomRowId, bomChItems.ToList());
                    // A RowId matches at most one row, so the scan stops at the first hit.
                    break;
                }

                
            }
            // Renumbers groups with the new sub rows attached to their mains, then orders Seq by
            // group, type and priority.
            SetReplaceGroup();
            BomChItemsSort();
        }
        /// <summary>
        /// 获取当前前端的全部子项，比对那些未修改状态的 就不需要再次赋值了， 那些修改过的，全部删除，然后再次赋值
        /// </summary>
        /// <param name="backSubsItems"></param>
        private void EditSubsItems(List<DynamicObject> backSubsItems, string mainKeyRowId, List<DynamicObject> bomChItems)
        {
            // Updates card rows for returned subs that already exist. The main is looked up once
            // by RowId, and SetSubsInfo uses only its RowId to set ParentRowId.
            if (backSubsItems.Count <= 0)
            {
                return;
            }

            var mainKeyItem = bomChItems.Where(w => w.GetDynamicObjectItemValue<string>("RowId") == mainKeyRowId).FirstOrDefault();

            foreach (DynamicObject subsItem in backSubsItems)
            {
                for (int index = 0; index < bomChItems.Count(); index++)
                {
                    // A card row is the target when its RowId equals the sub's SubBOMRowId.
                    var isEqualMaterialId = subsItem.GetDynamicObjectItemValue<string>("SubBOMRowId") == bomChItems[index].GetDynamicObjectItemValue<string>("RowId");
                    if (!isEqualMaterialId)
                    {
                        continue;
                    }

                    SetSubsInfo(index, mainKeyItem, subsItem);
                    break;
                }
            }
        }
        /// <summary>
        /// Deletes rows whose RowId is listed, walking from the bottom so each deletion leaves the
        /// indexes still to visit unchanged. An empty list returns at once.
        /// </summary>
        private void DelOldSubsItems(List<string> subsItemRowIds)
        {
            if (subsItemRowIds.Count <= 0)
            {
                return;
            }

            var bomChItems = (DynamicObjectCollection)this.View.Model.DataObject["TALNOVEL_MaterialList"];

            for (int index = bomChItems.Count-1; index >=0; index--)
            {
                if (subsItemRowIds.Contains(bomChItems[index].GetDynamicObjectItemValue<string>("RowId")))
                {
                    this.View.Model.DeleteEntryRow("FEntityList", index);
                }

            }

        }

        /// <summary>
        /// Deletes every row whose ParentRowId names one of the given main rows; the main rows
        /// themselves are kept. It walks bottom-up for the same reason as DelOldSubsItems.
        /// </summary>
        private void DelAllSubsItems(List<string> mainItemRowIds)
        {
            var bomChItems = (DynamicObjectCollection)this.View.Model.DataObject["TALNOVEL_MaterialList"];

            for (int index = bomChItems.Count - 1; index >= 0; index--)
            {
                if (mainItemRowIds.Contains(bomChItems[index].GetDynamicObjectItemValue<string>("ParentRowId")))
                {
                    this.View.Model.DeleteEntryRow("FEntityList", index);
                }

            }
        }

        /// <summary>
        /// 清空多个替代主件的标识
        /// </summary>
        /// <param name="mainItemRowIds"></param>
        private void RemoveMainRepInfo(List<string> mainItemRowIds)
        {
            // Clears the replace fields of each listed main row and drops it from bomRowIdGroup;
            // its sub rows are left for the caller to delete.
            if (mainItemRowIds.Count <= 0)
            {
                return;
            }

            var bomChItems = (DynamicObjectCollection)this.View.Model.DataObject["TALNOVEL_MaterialList"];

            for (int index = 0; index < bomChItems.Count; index++)
            {
                var rowId = bomChItems[index].GetDynamicObjectItemValue<string>("RowId");
                if (mainItemRowIds.Contains(rowId))
                {
                    RemoveRowRep(index);
                    if (bomRowIdGroup.Keys.Contains(rowId))//bugfix:由替代组引发的替代分组问题
                    {
                        bomRowIdGroup.Remove(rowId);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a row into a stand-alone main row in a new last group. Example: with groups 1–4 in
        /// the entry, the row gets group 5. It then clears its parent and replace fields.
        /// </summary>
        private void RemoveRowRepInfo(int rowIndex)
        {
            var entryEntity = this.View.BillBusinessInfo.GetEntryEntity("FEntityList");
            var allRows = this.View.Model.GetEntityDataObject(entryEntity);
            // Max is taken over all rows, including the row being reset.
            var repGroupIndex = allRows.Select(s => s.GetDynamicObjectItemValue<int>("ReplaceGroup")).Max();
            this.View.Model.SetValue("FReplaceGroup", repGroupIndex + 1, rowIndex);
            this.View.Model.SetValue("FMATERIALTYPE", (int)FCCMaterialType.FoodMainMaterial, rowIndex);
            this.View.Model.SetValue("FParentRowId", String.Empty, rowIndex);
            RemoveRowRep(rowIndex);
        }
        /// <summary>
        /// 即清空主件，也清空子件的替代关系
        /// </summary>
        /// <param name="rowIndex"></param>
        private void RemoveRowRep(int rowIndex)
        {
            // Resets all substitution markers on one row, whether main or sub.
            this.View.Model.SetValue("FReplaceNO", String.Empty, rowIndex);
            this.View.Model.SetValue("FReplacePolicy", String.Empty, rowIndex);
            this.View.Model.SetValue("FReplacePriority", 0, rowIndex);
            this.View.Model.SetValue("FIskeyItem", false, rowIndex);
            // A row without a substitution is its group's only row, so it is forced to ordered to
            // keep one ordered row per group.
            this.View.Model.SetValue("FOrderGoods", true, rowIndex);
        }

        /// <summary>
        /// 子件插入
        /// </summary>
        /// <param name="addSubsItems"></param>
        private void AddSubsItems(int mainKeyItemIndex, DynamicObject bomChItem, List<DynamicObject> addSubsItems)
        {
            // Inserts each new sub row directly below the previous one, starting under the main
            // row, then fills it from the returned sub entry.
            foreach (DynamicObject subsItem in addSubsItems)
            {
                int totalBomRowCount = this.View.Model.GetEntryRowCount("FEntityList");
                mainKeyItemIndex++;
                // At the end of the entry the row is appended; otherwise it is inserted at that
                // index. Example: main at index 3 of 4 rows gives index 4, so the first sub is
                // appended.
                if (mainKeyItemIndex == totalBomRowCount)
                {
                    this.View.Model.CreateNewEntryRow("FEntityList");
                }
                else
                {
                    this.View.Model.InsertEntryRow("FEntityList", mainKeyItemIndex);
                }

                this.SetSubsInfo(mainKeyItemIndex, bomChItem, subsItem);
            }

        }

        /// <summary>
        /// 对BOM主件分录对应的行数据赋值
        /// </summary>
        private void SetMainInfo(int i, DynamicObject mainItem)
        {
            // Writes the returned main values onto the card row at index i.
            View.Model.SetValue("FReplacePriority", DE.Common.CommonExpand.GetDynamicObjectItemValue<int>(mainItem, "MainPriority"), i);
            View.Model.SetValue("FRATE", DE.Common.CommonExpand.GetDynamicObjectItemValue<decimal>(mainItem, "Rate"), i);
            View.Model.SetValue("FNetQty", DE.Common.CommonExpand.GetDynamicObjectItemValue<decimal>(mainItem, "NetQty"), i);
            // Runs FNetQty's update rules after the new net quantity is written.
            this.View.InvokeFieldUpdateService("FNetQty", i);
            // The ordered flag is written in init mode, so this write is not handled like a user
            // edit and the form's value is kept as given.
            View.Model.BeginIniti();
            View.Model.SetValue("FOrderGoods", DE.Common.CommonExpand.GetDynamicObjectItemValue<bool>(mainItem, "OrderGoods"), i);
            View.Model.EndIniti();
        }
        /// <summary>
        /// 对BOM子项分录对应的行数据赋值
        /// </summary>
        private void SetSubsInfo(int mainKeyItemIndex, DynamicObject mainKeyItem, DynamicObject subsItem)
        {
            // Links the row to its main by RowId and marks it as a sub row in a substitution.
            View.Model.SetValue("FParentRowId", DE.Common.CommonExpand.GetDynamicObjectItemValue<string>(mainKeyItem, "RowId"), mainKeyItemIndex);
            View.Model.SetValue("FReplacePolicy", 1, mainKeyItemIndex);
            View.Model.SetValue("FMATERIALTYPE", (int)FCCMaterialType.FoodSubMaterial, mainKeyItemIndex);
            View.Model.SetValue("FMATERIALID", DE.Common.CommonExpand.GetDynamicObjectItemValue<long>(subsItem, "SubMaterialID_Id"), mainKeyItemIndex);
            // The material's update service runs before the unit and quantity writes below, so the
            // form's units and quantity are the values that remain.
            this.View.InvokeFieldUpdateService("FMATERIALID", mainKeyItemIndex);
            View.Model.SetValue("FReplacePriority", DE.Common.CommonExpand.GetDynamicObjectItemValue<int>(subsItem, "Priority"), mainKeyItemIndex);
            View.Model.SetValue("FNOTE", DE.Common.CommonExpand.GetDynamicObjectItemValue<LocaleValue>(subsItem, "MEMO"), mainKeyItemIndex);

            View.Model.SetValue("FBaseUnitID", DE.Common.CommonExpand.GetDynamicObjectItemValue<long>(subsItem, "SubBaseUnitID_Id"), mainKeyItemIndex);
            View.Model.SetValue("FUnitID", DE.Common.CommonExpand.GetDynamicObjectItemValue<long>(subsItem, "SubUnitID_Id"), mainKeyItemIndex);

            View.Model.SetValue("FRate", DE.Common.CommonExpand.GetDynamicObjectItemValue<decimal>(subsItem, "SubRate"), mainKeyItemIndex);
            // FQTY takes the returned SubNumerator, and its update service then runs on the new
            // value.
            View.Model.SetValue("FQTY", DE.Common.CommonExpand.GetDynamicObjectItemValue<decimal>(subsItem, "SubNumerator"), mainKeyItemIndex);
            this.View.InvokeFieldUpdateService("FQTY", mainKeyItemIndex);
            // The ordered flag is written with normal events, so DataChanged adjusts the other
            // ordered rows of the group.
            View.Model.SetValue("FOrderGoods", DE.Common.CommonExpand.GetDynamicObjectItemValue<bool>(subsItem, "SubOrderGoods"), mainKeyItemIndex);
        }
        #endregion

        #region 替代分组

        /// <summary>
        /// BOM层记录替代分组编号
        /// </summary>
        private Dictionary<string, int> bomRowIdGroup = new Dictionary<string, int>();

        /// <summary>
        /// 初始化替代分组
        /// </summary>
        private void InitBomRowIdGroup(bool isForce = false)
        {
            // Without isForce this returns at once, so the call from SetReplaceGroup does nothing.
            // Only AfterSave passes true.
            if (!isForce)
            {
                return;
            }
            var entryEntity = this.View.BillBusinessInfo.GetEntryEntity("FEntityList");
            // Only main rows (blank ParentRowId) are recorded, keyed by RowId with their current
            // group number; an existing key is replaced.
            var mainItems = this.View.Model.GetEntityDataObject(entryEntity).Where(w => w.GetDynamicObjectItemValue<string>("ParentRowId").IsNullOrEmptyOrWhiteSpace()).ToList();
            string rowId;
            foreach (var mainItem in mainItems)
            {
                rowId = mainItem.GetDynamicObjectItemValue<string>("RowId");
                if (bomRowIdGroup.Keys.Contains(rowId))
                {
                    bomRowIdGroup.Remove(rowId);
                }
                bomRowIdGroup.Add(rowId, mainItem.GetDynamicObjectItemValue<int>("ReplaceGroup"));
            }

        }

        private void SetBomRowIdGroup(DynamicObjectCollection mainItems)
        {
            EntryEntity entryEntity = this.View.BillBusinessInfo.GetEntryEntity("FEntityList");
            var bomChItems = this.View.Model.GetEntityDataObject(entryEntity).ToList();
            //清空选中物料的替代分组记录
            for (int i = 0; i < bomChItems.Count; i++)
            {
                if (selBomRows.Any(p => p.GetDynamicObjectItemValue<string>("RowId") == bomChItems[i].GetDynamicObjectItemValue<string>("RowId")))
                {
                    this.ResetRepGroup(i);
                }
            }


            int replaceGroup = 1;
            if (bomRowIdGroup.Count > 0)
            {
                replaceGroup = bomRowIdGroup.Values.Max() + 1;
            }
            mainItems.ToList().ForEach(e =>
            {
                string guidRowId = e.GetDynamicObjectItemValue<string>("BOMRowId");
                if (bomRowIdGroup.Keys.Contains(guidRowId))
                {
                    bomRowIdGroup.Remove(guidRowId);
                }
                bomRowIdGroup.Add(guidRowId, replaceGroup);
            });

        }

        /// <summary>
        /// bug:当在更改替代分组后，新增行的替代分组时和之前的替代分组形成冲突。是同一个。
        /// </summary>
        /// <param name="rowIndex"></param>
        private void ResetRepGroup(int rowIndex)
        {
            // Drops the row's FRowId from bomRowIdGroup. A row without FRowId is skipped.
            var matRowId = this.View.Model.GetValue("FRowId", rowIndex);
            if (matRowId == null)
            {
                return;
            }
            var rowId = matRowId.ToString();
            if (bomRowIdGroup.Keys.Contains(rowId))//bugfix:由替代组引发的替代分组问题
            {
                bomRowIdGroup.Remove(rowId);
            }
        }

        /// <summary>
        /// Recomputes every group number. Rows without a material get 0. Main rows with a material
        /// get 1, 2, 3 in entry order. Sub rows take their main's number. Example: A main, B sub of
        /// A, C empty, D main gives 1, 1, 0, 2.
        /// </summary>
        private void SetReplaceGroup()
        {
            InitBomRowIdGroup();
            EntryEntity entryEntity = this.View.BillBusinessInfo.GetEntryEntity("FEntityList");
            var bomChItems = this.View.Model.GetEntityDataObject(entryEntity);
            // Rows with no material are set to group 0, which the ordered-flag logic and
            // ExchangeEntryRow treat as no group.
            var emptyItems = bomChItems.Where(w => w.GetDynamicObjectItemValue<long>("MATERIALID_Id") <= 0).ToList();
            //物料为空则替代组为0
            foreach (var item in emptyItems)
            {
                item.SetDynamicObjectItemValue("ReplaceGroup", 0);
            }

            var NoSubsMateria = bomChItems.Where(w => w.GetDynamicObjectItemValue<long>("MATERIALID_Id") > 0 && w.GetDynamicObjectItemValue<string>("ParentRowId").IsNullOrEmptyOrWhiteSpace()).ToList();
            // Numbers are written straight onto the data objects in init mode, so no field events
            // fire for them.
            this.View.Model.BeginIniti();
            //为没有子项层替代的主件赋值
            int i = 1;
            foreach (var item in NoSubsMateria)
            {
                //bug:当主件与子件行数据都没有数据时，替代组当就是0
               item.SetDynamicObjectItemValue("ReplaceGroup", i++);

            }
            //子行替代组和主件保持一致
            var SubsMate = bomChItems.Where(w => !w.GetDynamicObjectItemValue<string>("ParentRowId").IsNullOrEmptyOrWhiteSpace()).ToList();
            // GroupBy before ToDictionary means a repeated main RowId does not throw; the first
            // row of that group supplies the number.
            var mainToSubDict = NoSubsMateria.GroupBy(g => g.GetDynamicObjectItemValue<string>("RowId")).ToDictionary(d => d.Key);

            IGrouping<string, DynamicObject> subItems;
            int index;
            foreach (DynamicObject item in SubsMate)
            {
                // A sub row whose main is gone keeps its old number.
                if (mainToSubDict.TryGetValue(item.GetDynamicObjectItemValue<string>("ParentRowId"), out subItems))
                {
                    index = subItems.Select(s => s.GetDynamicObjectItemValue<int>("ReplaceGroup")).FirstOrDefault();
                    item.SetDynamicObjectItemValue("ReplaceGroup", index);
                }
            }
            this.View.Model.EndIniti();
            // In the BusinessWeb service type the per-cell refresh is skipped.
            if (base.Context.ServiceType == WebType.BusinessWeb)
            {
                return;
            }
            // Redraws each row's FReplaceGroup cell, bottom to top, because the numbers were set
            // without SetValue.
            for (int rowIndex = bomChItems.Count() - 1; rowIndex >= 0; rowIndex--)
            {
                this.View.UpdateView("FReplaceGroup", rowIndex);
            }
        }

        /// <summary>
        /// Renumbers Seq of rows with a material so they are ordered by replace group, then
        /// MATERIALTYPE, then ReplacePriority. Rows without a material keep their Seq.
        /// </summary>
        private void BomChItemsSort()
        {
            this.View.Model.BeginIniti();
            EntryEntity entryEntity = this.Model.BillBusinessInfo.GetEntryEntity("FEntityList");
            if (entryEntity == null)
            {
                return;
            }
            var bomChItems = this.View.Model.GetEntityDataObject(entryEntity).Where(w => w.GetDynamicObjectItemValue<long>("MATERIALID_Id") > 0).ToList();
            // OrderBy and ThenBy are stable, so rows equal on all three keys keep their entry
            // order.
            var sortItems = bomChItems.OrderBy(q => q.GetDynamicObjectItemValue<int>("ReplaceGroup")).ThenBy(q => q.GetDynamicObjectItemValue<int>("MATERIALTYPE")).ThenBy(q => q.GetDynamicObjectItemValue<int>("ReplacePriority")).ToList();
            // Seq starts at 1 and counts up through the sorted rows; Seq is written on the data
            // objects and the whole entry is redrawn at the end.
            int tempMainSeq = 1;
            foreach (var mainItem in sortItems)
            {
                string mainRowId = mainItem.GetDynamicObjectItemValue<string>("RowId");
                foreach (var bomChItem in bomChItems)
                {
                    if (bomChItem.GetDynamicObjectItemValue<string>("RowId") == mainRowId)
                    {
                        bomChItem.SetDynamicObjectItemValue("Seq", tempMainSeq);
                        break;
                    }
                }
                tempMainSeq++;
            }


            this.View.Model.EndIniti();
            this.View.UpdateView("FEntityList");
            
        }
        #endregion

        /// <summary>
        /// 移除替代关系前校验
        /// </summary>
        /// <returns></returns>
        private bool ValidateRemoveRep()
        {
            // Gate for tbDeleteEntry. Returns false with no usable selection, or when any selected
            // row has a non-blank ReplacePolicy, listing those rows' Seq in an error.
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FEntityList");
            DynamicObjectCollection allRows = this.View.Model.GetEntityDataObject(entryEntity);
            List<int> selRows = this.View.GetControl<EntryGrid>(entryEntity.Key).GetSelectedRows().OrderBy(o => o).ToList();

            if (selRows.Count <= 0 || selRows.FirstOrDefault() < 0)
            {
                return false;
            }

            List<int> pushInfos = new List<int>();

            int allrowcount = allRows.Count();

            foreach (var item in selRows)
            {
                // Sorted indexes mean the first one past the end ends the scan.
                if (item >= allrowcount)
                {
                    break;
                }
                if (!string.IsNullOrWhiteSpace(allRows[item].GetDynamicObjectItemValue<string>("ReplacePolicy")))
                {
                    pushInfos.Add(allRows[item].GetDynamicObjectItemValue<int>("Seq"));
                }
            }
            if (pushInfos.Count > 0)
            {
                View.ShowErrMessage(string.Format(ResManager.LoadKDString("第{0}行分录存在替代关系，不能直接删除，请先删除替代关系。", "016061000001058", SubSystemType.TALNOVEL), string.Join(",", pushInfos)));
                return false;
            }
            return true;
        }

        #region 子项查找

        /// <summary>
        /// 显示BOM子项行查找窗口
        /// </summary>
        private void ShowBomSearchRowView()
        {
            // Opens the ENG_BOMSearchRow dialog modally. Its find buttons come back through
            // CustomEvents; an empty entry shows a message and no dialog.
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FEntityList");
            DynamicObjectCollection entityDatas = this.View.Model.GetEntityDataObject(entryEntity);
            if (entityDatas.Count == 0)
            {
                this.View.ShowMessage("没有可进行查找的分录行，请先录入子项物料！");
                return;
            }

            var dynamicForm = new DynamicFormShowParameter();
            dynamicForm.OpenStyle.ShowType = ShowType.Modal;
            dynamicForm.FormId = "ENG_BOMSearchRow";
            this.View.ShowForm(dynamicForm);

        }

        /// <summary>
        /// Relays find-next and find-previous from the ENG_BOMSearchRow child view to the row
        /// search. The search text arrives as the event's arguments.
        /// </summary>
        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);

            // Events from keys that are not child views are ignored.
            var childView = this.View.GetView(e.Key) as IDynamicFormView;
            if (childView == null)
            {
                return;
            }

            if (childView.BusinessInfo.GetForm().Id == "ENG_BOMSearchRow")
            {
                if (e.EventName == "FBTNFINDNEXT" || e.EventName == "FBTNFINDPREV")
                {//把查找的关键字符串传值给查找功能
                    string searchContent = Convert.ToString(e.EventArgs);
                    this.BomEntityListSearchRow(searchContent, e.EventName == "FBTNFINDNEXT");
                }
            }
        }

        /// <summary>
        /// Searches from the focused row, excluding the focused row itself, forward or backward,
        /// without wrapping. It refuses at the last or first row, reports no match, or moves the
        /// focus to the hit.
        /// </summary>
        private void BomEntityListSearchRow(string searchContent, bool isSearchNext)
        {
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FEntityList");
            DynamicObjectCollection entityDatas = this.View.Model.GetEntityDataObject(entryEntity);

            var entryGrid = this.View.GetControl<TreeEntryGrid>("FEntityList");
            int focusRowIndex = entryGrid.GetFocusRowIndex();
            int rowIndex = 0;
            if (isSearchNext)
            {
                if (focusRowIndex == entityDatas.Count - 1)
                {
                    this.View.ShowMessage("当前行已是末行");
                    return;
                }
                rowIndex = FindNextRowIndex(entityDatas, searchContent, focusRowIndex + 1);
            }
            else
            {
                if (focusRowIndex == 0)
                {
                    this.View.ShowMessage("当前行已是首行");
                    return;
                }
                rowIndex = FindPrevRowIndex(entityDatas, searchContent, focusRowIndex - 1);
            }

            if (rowIndex == -1)
            {
                this.View.ShowMessage("未找到匹配结果");
                return;
            }
            entryGrid.SetFocusRowIndex(rowIndex);
        }

        /// <summary>
        /// Scans backward from start and returns the first matching index, or −1.
        /// </summary>
        private int FindPrevRowIndex(DynamicObjectCollection entityDatas, string searchContent, int start)
        {
            int curRowIndex = -1;
            for (int index = start; index >= 0; index--)
            {
                if (IsMatchedSearchContent(entityDatas[index], searchContent))
                {
                    curRowIndex = index;
                    break;
                }
            }
            return curRowIndex;
        }

        /// <summary>
        /// Scans forward from start and returns the first matching index, or −1.
        /// </summary>
        private int FindNextRowIndex(DynamicObjectCollection entityDatas, string searchContent, int start)
        {
            int curRowIndex = -1;
            for (int index = start; index < entityDatas.Count; index++)
            {
                if (IsMatchedSearchContent(entityDatas[index], searchContent))
                {
                    curRowIndex = index;
                    break;
                }
            }
            return curRowIndex;
        }

        /// <summary>
        /// A row matches when the search text occurs in its material number, name or specification;
        /// rows without a material never match.
        /// </summary>
        private bool IsMatchedSearchContent(DynamicObject row, string searchContent)
        {
            var matObj = row.GetDynamicValue<DynamicObject>("MATERIALID");
            if (matObj != null)
            {
                string matCode = matObj.GetDynamicValue<string>("Number");
                string matName = matObj.GetDynamicValue<LocaleValue>("Name").ToString();
                string matModel = matObj.GetDynamicValue<LocaleValue>("Specification").ToString();
                // string.Contains compares case-sensitively, so "AB" matches "XAB01" but "ab" does
                // not.
                return matCode.Contains(searchContent) || matName.Contains(searchContent) || matModel.Contains(searchContent);
            }
            return false;
        }

        /// <summary>
        /// Builds the material exclusion for row currentRowNum. For a main row it excludes
        /// materials of every main row plus rows in its own group; for any other row, materials in
        /// its own group. Example: M1 and S1 in group 1, M2 in group 2. Editing S1 gives NOT IN
        /// (M1,S1); editing M2 gives NOT IN (M1,M2).
        /// </summary>
        protected string GetChildMaterialIdFilter(int currentRowNum)
        {
            var entityCollection = this.Model.DataObject["TALNOVEL_MaterialList"] as DynamicObjectCollection;
            List <string> objList = new List<string>();
            var materialType = entityCollection[currentRowNum]["MATERIALTYPE"];
            var replaceGroup = entityCollection[currentRowNum]["ReplaceGroup"];
            // A row without a type or group gets no exclusion.
            if (materialType.IsNullOrEmpty() || replaceGroup.IsNullOrEmpty())
            {
                return string.Empty;
            }
            var enMaterialType = Convert.ToInt32(materialType);
            var xReplaceGroup = Convert.ToInt32(replaceGroup);
            if (enMaterialType == (int)FCCMaterialType.FoodMainMaterial)
            {
                objList = entityCollection
                    .Where(p => (Convert.ToInt32(p["MATERIALTYPE"]) == (int)FCCMaterialType.FoodMainMaterial || Convert.ToInt32(p["ReplaceGroup"]) == xReplaceGroup)
                        && !p["MATERIALID"].IsNullOrEmpty())
                    .Select(x => x["MATERIALID_ID"].ToString())
                    .ToList();
            }
            else
            {
                objList = entityCollection
                    .Where(p => Convert.ToInt32(p["ReplaceGroup"]) == xReplaceGroup
                        && !p["MATERIALID"].IsNullOrEmpty())
                    .Select(x => x["MATERIALID_ID"].ToString())
                    .ToList();
            }

            // With no materials to exclude, an empty string is returned, which SqlAppendAnd
            // ignores.
            if (!objList.Any())
            {
                return string.Empty;
            }

            return string.Format($" FMaterialId NOT IN ({string.Join(",", objList)})");
        }

        /// <summary>
        /// Joins two filter fragments with " And ". An empty addition returns the filter unchanged;
        /// an empty filter takes the addition alone.
        /// </summary>
        private string SqlAppendAnd(string filter, string strMaterialId)
        {
            if (strMaterialId.Length == 0)
                return filter;
            if (!filter.IsNullOrEmpty())
            {
                filter += " And " + strMaterialId;
            }
            else
                filter = strMaterialId;
            return filter;
        }
        #endregion

        /// <summary>
        /// Caller values that AfterBindData uses to prefill a new card.
        /// </summary>
        public struct T_NewBomFromIntegrityCheckParam
        {
            /// <summary>
            /// Written into FFoodId when the card has no food yet.
            /// </summary>
            public long FoodId;

            /// <summary>
            /// Written into FCreateOrgId together with the food.
            /// </summary>
            public long OrgId;

            /// <summary>
            /// 1 turns the prefill in AfterBindData on; other values leave the card as bound.
            /// </summary>
            public int SourceCaller;
        }
    }
}
