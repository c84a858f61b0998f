/*
 * Keeps the pick lines of the FEntity entry in step with the substitution rows of
 * FSubstutionEntity as a user picks parent materials, substitute materials, substitute warehouses
 * and quantities. BeforeUpdateValue checks a proposed quantity against free stock or the parent's
 * line totals and can cancel it. DataChanged and the entry toolbar then pass each accepted change
 * to InsertIntoFEntity when SPPickMtrlServiceHelper.IsOpenLotOrDate returns 0, or otherwise to
 * doSubOrDelInsert and doAddOrNewInsert, which walk rows in lot and expiry order. These helpers
 * move FQty and FReplaceBaseQty and may append FEntity rows. The subData field carries state
 * between handlers, and BeforeSave rejects half-filled substitution rows.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.BD.ServiceHelper;
using Kingdee.BOS.Resource;
using IxbeNo.SCM.Business;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// 领料替代关系界面插件
    /// </summary>
    public class SPMatCustEdit : AbstractCYBillPlugIn
    {
        // 记录本次操作数据
        private bool bDataChanged = false;
        // 当替代料数量改变时的转换方向，B为替代料=>主物料,M为主物料=>替代料,P为替代方案=>替代料
        private string subData = "B";

        /// <summary>
        /// 数据绑定后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        /// <summary>
        /// 基础资料F7过滤需要弹窗之前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            // Only the FParentMaterialID lookup gets an extra filter. For any other field, filter
            // stays empty and the method returns after the base call, leaving the lookup as the
            // platform built it.
            string filter = string.Empty;

            //根据主物料过滤
            switch (e.FieldKey)
            {
                case "FParentMaterialID":
                    // The parent lookup is narrowed to materials that already appear on FEntity
                    // pick lines, so a parent can only be a material that is being picked.
                    filter = BeforeParentMaterialF7(e);
                    break;
            }

            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter))
            {
                return;
            }
            // An existing list filter is kept and joined with AND, so filters set by the base
            // class or the form still apply alongside the parent restriction.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
            {
                e.ListFilterParameter.Filter = filter;
            }
            else
            {
                e.ListFilterParameter.Filter += " AND " + filter;
            }
        }

        /// <summary>
        /// 基础资料F7选择
        /// </summary>
        /// <param name="e"></param>
        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {
            base.AfterF7Select(e);
            // The key is upper-cased, so the match does not depend on how the field key is cased.
            // Picking several rows only shows an advisory message. The selection is not cancelled
            // here, so later handlers still see every picked row.
            switch (e.FieldKey.ToUpper())
            {
                case "FPARENTMATERIALID":
                case "FFOODID":
                case "FSUBMATERIALID":
                case "FSUBSTOCKID":
                    if (e.SelectRows.Count > 1)
                        View.ShowErrMessage(ResManager.LoadKDString("替代明细仅支持单笔数据改动！", "016061000002411", SubSystemType.SCM), "", MessageBoxType.Advise);
                    break;
            }
        }

        /// <summary>
        /// 赋值前进行的特殊操作
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            // Validation runs on the quantities in the row's own unit before they are stored. The
            // base-unit fields are handled in DataChanged. Setting e.Cancel keeps the old value in
            // the field.
            switch (e.Key)
            {
                case "FSubActualQty":
                case "FSubStockId":
                    // Both cases check the substitute row against the stock still free in its
                    // warehouse. They differ only in which quantity and which warehouse are
                    // tested.
                    DynamicObject tSub = View.Model.GetValue("FSubMaterialId", e.Row) as DynamicObject;
                    decimal iQty;
                    long StorageId;
                    if (e.Key == "FSubActualQty")
                    {
                        // subData is "B" unless a material change in DataChanged has just set it
                        // to "M" or "P". While it is not "B", the quantity is taken without a
                        // stock check. This matches the way DataChanged skips the next
                        // base-quantity change once and then resets the flag.
                        if (subData != "B") return;
                        // Only the change is checked. e.Value is the proposed quantity and
                        // GetValue still returns the stored one, so moving from 3 to 8 tests 5
                        // more units.
                        iQty = System.Convert.ToDecimal(e.Value) - System.Convert.ToDecimal(View.Model.GetValue("FSubActualQty", e.Row));
                        // A decrease returns here without a check. No change (0) still goes
                        // through the test below.
                        if (iQty < 0) return; //数量变大
                        DynamicObject subStockObj = View.Model.GetValue("FSubStockId", e.Row) as DynamicObject;
                        // Without a substitute warehouse there is no stock to compare against, so
                        // the change is allowed.
                        if (subStockObj == null) return;
                        StorageId = System.Convert.ToInt64(subStockObj["Id"]);
                    }
                    else
                    {
                        // Changing the warehouse tests the row's whole current quantity against
                        // the new warehouse. A zero quantity needs no stock and is let through.
                        iQty = System.Convert.ToDecimal(View.Model.GetValue("FSubActualQty", e.Row));
                        if (iQty == 0) return; //数量为0不进行
                        DynamicObject iStockObj = e.Value as DynamicObject;
                        StorageId = System.Convert.ToInt64(iStockObj["Id"]);
                    }
                    EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FEntity");
                    DynamicObjectCollection entryCollection = View.Model.GetEntityDataObject(entryEntity);
                    // A quantity or warehouse on a row that has no substitute material is refused
                    // outright.
                    if (tSub == null)
                    {
                        e.Cancel = true;
                        return;
                    }
                    long subMaterialId = System.Convert.ToInt64(tSub["id"]);
                    long masterId = System.Convert.ToInt64(tSub["msterId"]);
                    long BaseUnitId = System.Convert.ToInt64((View.Model.GetValue("FSubBaseUnitID", e.Row) as DynamicObject)["Id"]);
                    long UnitId = System.Convert.ToInt64((View.Model.GetValue("FSubUnitID", e.Row) as DynamicObject)["Id"]);
                    // GetUnitRate(UnitId, BaseUnitId, …) converts from the row's unit into its
                    // base unit, because getSubUsefullQty works in base units. For example, with 1
                    // box = 12 base units, an increase of 5 boxes is compared as 60.
                    UnitConvert tSubUnitRate = GetUnitRate(UnitId, BaseUnitId, masterId);
                    // getSubUsefullQty is warehouse stock of this substitute minus what pick lines
                    // and every substitution row already hold, this row included. That is why only
                    // the added amount is compared with it.
                    decimal tQtyOld = getSubUsefullQty(entryCollection, StorageId, subMaterialId);
                    if (tSubUnitRate.ConvertQty(iQty, "") > tQtyOld)
                    {
                        View.ShowErrMessage(ResManager.LoadKDString("使用替代料数量不可超出其库存可用量！", "016061000002408", SubSystemType.SCM), "", MessageBoxType.Advise);
                        e.Cancel = true;
                    }
                    break;
                case "FParentQty":
                    // The parent quantity is skipped while subData is not "B", for the same reason
                    // as the substitute quantity above.
                    if (subData != "B") return;
                    DynamicObject tMain = View.Model.GetValue("FParentMaterialId", e.Row) as DynamicObject;
                    if (tMain == null) return;
                    // subMaterialId and masterId are reused here for the parent material.
                    subMaterialId = System.Convert.ToInt64(tMain["id"]);
                    masterId = System.Convert.ToInt64(tMain["msterId"]);
                    // Again only the difference between the proposed and the stored quantity is
                    // passed on, after conversion to base units.
                    var iQty_Add_M = System.Convert.ToDecimal(e.Value) - System.Convert.ToDecimal(View.Model.GetValue("FParentQty", e.Row));
                    BaseUnitId = System.Convert.ToInt64((View.Model.GetValue("FParentBaseUnitID", e.Row) as DynamicObject)["Id"]);
                    UnitId = System.Convert.ToInt64((View.Model.GetValue("FParentUnitID", e.Row) as DynamicObject)["Id"]);
                    UnitConvert tUnitRate = GetUnitRate(UnitId, BaseUnitId, masterId);
                    // CheckSubNum shows its own message when it fails, so only the cancel flag is
                    // set here.
                    e.Cancel = !CheckSubNum(subMaterialId, tUnitRate.ConvertQty(iQty_Add_M, ""));
                    break;
            }
        }
        #region 数量变化产生确定操作
        /// <summary>
        /// 数据发生变化后事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            if (bDataChanged) return;
            // Only these six fields trigger any adjustment. Substitute and parent quantities react
            // through their base-unit fields, not through the FSubActualQty or FParentQty fields
            // checked in BeforeUpdateValue.
            string[] fKeys = new string[] { "FSubMaterialId", "FSubActualBaseQty",
                "FParentMaterialID", "FParentBaseQty",
                "FSubStockId", "FDate"};
            if (!fKeys.Contains(e.Field.Key)) return;
            long oldMaterialId = 0;
            EntryEntity entity = View.BusinessInfo.GetEntryEntity("FEntity");
            DynamicObjectCollection objcol = View.Model.GetEntityDataObject(entity);
            IEnumerable<DynamicObject> dycol = null;
            #region 判断各字段做出响应
            switch (e.Field.Key)
            {
                // A new substitute material gives back what the old one had drawn. e.OldValue is
                // the previous substitute's id, and the row's base quantity is the amount returned
                // to its pick lines.
                case "FSubMaterialId":
                    // Setting subData to "M" makes the next FSubActualQty check and the next
                    // FSubActualBaseQty change skip their work once. The FSubActualBaseQty case
                    // then resets the flag to "B".
                    subData = "M";
                    int type = 1;
                    oldMaterialId = System.Convert.ToInt64(e.OldValue);
                    decimal SubActualBaseQty = System.Convert.ToDecimal(View.Model.GetValue("FSubActualBaseQty", e.Row));
                    DynamicObject storageObj = View.Model.GetValue("FSubStockId", e.Row) as DynamicObject;

                    if (storageObj == null)
                    {
                        View.ShowErrMessage(ResManager.LoadKDString("请先选择替代料仓库！", "016061000002402", SubSystemType.SCM), "", MessageBoxType.Advise);
                        return;
                    }
                    long StorageId = System.Convert.ToInt64(storageObj["Id"]);
                    // With no quantity on the row, nothing was drawn from the old substitute, so
                    // there is nothing to give back.
                    if (SubActualBaseQty == 0)
                        return;

                    // When IsOpenLotOrDate returns 0, the quantity goes back through
                    // InsertIntoFEntity. Any other value uses the path below, which orders rows by
                    // lot and expiry.
                    int isOpenLotOrDate = SPPickMtrlServiceHelper.IsOpenLotOrDate(Context, oldMaterialId);
                    if (isOpenLotOrDate == 0)
                    {
                        InsertIntoFEntity(e.Row, oldMaterialId, SubActualBaseQty, type);
                    }
                    else
                    {
                        // Candidate rows belong to the old substitute in this warehouse and have
                        // AppQty below Qty. They are ordered latest expiry first, then highest lot
                        // id, so quantity is given back in that order.
                        var tmp = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId && System.Convert.ToDecimal(s["AppQty"]) < System.Convert.ToDecimal(s["Qty"]) orderby System.Convert.ToDateTime(s["EXPIRYDATE"]) descending, System.Convert.ToInt64(s["lot_id"]) descending select s;
                        dycol = tmp;

                        doSubOrDelInsert(dycol, SubActualBaseQty, type);
                    }
                    break;
                case "FSubActualBaseQty":
                    // A pending "M" or "P" from a material change suppresses this one
                    // base-quantity change. The flag is then reset to "B", so later quantity edits
                    // are handled normally.
                    if (subData != "B")
                    {
                        subData = "B";
                        return;
                    }
                    DynamicObject subObj = View.Model.GetValue("FSubMaterialId", e.Row) as DynamicObject;
                    if (subObj == null) return;
                    oldMaterialId = System.Convert.ToInt64(subObj["id"]);
                    // The delta is applied, not the new total. Raising the base quantity from 10
                    // to 14 gives 4; lowering it to 7 gives -3.
                    SubActualBaseQty = System.Convert.ToDecimal(e.NewValue) - System.Convert.ToDecimal(e.OldValue);
                    if (SubActualBaseQty == 0)
                        return;
                    type = 2;
                    storageObj = View.Model.GetValue("FSubStockId", e.Row) as DynamicObject;
                    if (storageObj == null)
                    {
                        View.ShowErrMessage(ResManager.LoadKDString("请先选择替代料仓库！", "016061000002402", SubSystemType.SCM), "", MessageBoxType.Advise);
                        return;
                    }
                    StorageId = System.Convert.ToInt64(storageObj["Id"]);
                    isOpenLotOrDate = SPPickMtrlServiceHelper.IsOpenLotOrDate(Context, oldMaterialId);
                    if (isOpenLotOrDate == 0)
                    {
                        // An increase first makes sure a pick line exists for this material and
                        // warehouse. InsertIntoFEntity only adjusts rows it can find, and
                        // NewTypeOne creates an empty row when none exists.
                        if (SubActualBaseQty > 0)
                        {
                            NewTypeOne(objcol, oldMaterialId, StorageId);
                        }
                        // Type 2 lets InsertIntoFEntity handle both signs: a positive delta raises
                        // FQty on the first row, and a negative one takes quantity back off the
                        // rows.
                        InsertIntoFEntity(e.Row, oldMaterialId, SubActualBaseQty, type);
                    }
                    else
                    {
                        // A decrease is handed to doSubOrDelInsert as a positive amount. It uses
                        // the same descending expiry and lot order as removing a substitute.
                        if (SubActualBaseQty < 0)
                        {
                            dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId && System.Convert.ToDecimal(s["AppQty"]) < System.Convert.ToDecimal(s["Qty"]) orderby System.Convert.ToDateTime(s["EXPIRYDATE"]) descending, System.Convert.ToInt64(s["lot_id"]) descending select s;
                            doSubOrDelInsert(dycol, -SubActualBaseQty, type);
                        }
                        else
                        {
                            // An increase considers every row of the material in this warehouse,
                            // not only those with AppQty below Qty. doAddOrNewInsert matches these
                            // rows against stock slices by lot and expiry and adds rows for slices
                            // that have no match.
                            dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId select s;
                            doAddOrNewInsert(objcol, dycol, StorageId, oldMaterialId, SubActualBaseQty);
                        }
                    }
                    break;
                case "FParentMaterialID":
                    // A new parent material gives the parent's base quantity back to the old
                    // parent's pick lines. Setting "P" makes the next FParentBaseQty change skip
                    // once.
                    subData = "P";
                    decimal MainActualBaseQty = System.Convert.ToDecimal(View.Model.GetValue("FParentBaseQty", e.Row));
                    type = 3;
                    oldMaterialId = System.Convert.ToInt64(e.OldValue);

                    isOpenLotOrDate = SPPickMtrlServiceHelper.IsOpenLotOrDate(Context, oldMaterialId);
                    if (isOpenLotOrDate == 0)
                    {
                        // InsertIntoFEntity looks up the parent's rows by the substitute warehouse
                        // of the substitution row. Type 3 returns the whole quantity to the first
                        // such row.
                        InsertIntoFEntity(e.Row, oldMaterialId, MainActualBaseQty, type);
                    }
                    else
                    {
                        // The substitute's warehouse is also used to find the parent's rows. With
                        // no warehouse set, nothing was drawn, so nothing is given back.
                        storageObj = View.Model.GetValue("FSubStockId", e.Row) as DynamicObject;
                        if (storageObj == null) return;
                        StorageId = System.Convert.ToInt64(storageObj["Id"]);
                        // Rows whose AppQty exceeds Qty are taken. Rows with a lot come before
                        // rows without one, because false sorts before true. Within each group,
                        // earliest expiry and lowest lot id come first.
                        dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId && System.Convert.ToDecimal(s["AppQty"]) > System.Convert.ToDecimal(s["Qty"]) orderby System.Convert.ToInt64(s["lot_id"]) == 0 ascending, System.Convert.ToDateTime(s["EXPIRYDATE"]) ascending, System.Convert.ToInt64(s["lot_id"]) ascending select s;
                        doSubOrDelInsert(dycol, MainActualBaseQty, type);
                    }
                    break;
                case "FParentBaseQty":
                    // Same one-time skip after a parent material change as for the substitute
                    // quantity.
                    if (subData != "B")
                    {
                        subData = "B";
                        return;
                    }
                    DynamicObject ParentObj = View.Model.GetValue("FParentMaterialId", e.Row) as DynamicObject;
                    if (ParentObj == null) return;
                    oldMaterialId = System.Convert.ToInt64(ParentObj["id"]);
                    // The signed difference drives both directions. For example, 20 to 26 replaces
                    // 6 more base units of the parent, and 26 to 20 gives 6 back.
                    MainActualBaseQty = System.Convert.ToDecimal(e.NewValue) - System.Convert.ToDecimal(e.OldValue);
                    if (MainActualBaseQty == 0)
                        return;
                    type = 4;
                    isOpenLotOrDate = SPPickMtrlServiceHelper.IsOpenLotOrDate(Context, oldMaterialId);
                    if (isOpenLotOrDate == 0)
                    {
                        // Type 4 in InsertIntoFEntity lowers FQty for an increase and raises it
                        // again for a negative delta.
                        InsertIntoFEntity(e.Row, oldMaterialId, MainActualBaseQty, type);
                    }
                    else
                    {
                        storageObj = View.Model.GetValue("FSubStockId", e.Row) as DynamicObject;
                        if (storageObj == null) return;
                        StorageId = System.Convert.ToInt64(storageObj["Id"]);

                        // A decrease passes the negative delta itself. doSubOrDelInsert keeps the
                        // sign and, since this is not type 3, adds it to FReplaceBaseQty and
                        // subtracts its converted value from FQty, which raises FQty.
                        if (MainActualBaseQty < 0)
                        {
                            dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId && System.Convert.ToDecimal(s["AppQty"]) > System.Convert.ToDecimal(s["Qty"]) orderby System.Convert.ToInt64(s["lot_id"]) == 0 ascending, System.Convert.ToDateTime(s["EXPIRYDATE"]) ascending, System.Convert.ToInt64(s["lot_id"]) ascending select s;
                            doSubOrDelInsert(dycol, MainActualBaseQty, type);
                        }
                        else
                        {
                            // An increase puts rows without a lot first, because descending order
                            // puts true before false. Within each group, latest expiry and highest
                            // lot id come first. doSubOrDelInsert takes from each row's full
                            // BaseQty in that order.
                            dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId orderby System.Convert.ToInt64(s["lot_id"]) == 0 descending, System.Convert.ToDateTime(s["EXPIRYDATE"]) descending, System.Convert.ToInt64(s["lot_id"]) descending select s;
                            doSubOrDelInsert(dycol, MainActualBaseQty, type);
                        }
                    }
                    break;

                case "FSubStockId": //替代仓库
                    // Moving the substitute to another warehouse returns its quantity to the old
                    // warehouse's rows and draws it again from the new one.
                    DynamicObject subInfo = View.Model.GetValue("FSubMaterialId", e.Row) as DynamicObject;
                    if (subInfo == null) return;
                    SubActualBaseQty = System.Convert.ToDecimal(View.Model.GetValue("FSubActualBaseQty", e.Row));

                    oldMaterialId = System.Convert.ToInt64(subInfo["id"]);
                    long OldStorageId = System.Convert.ToInt64(e.OldValue);
                    // An empty old value becomes 0. The three-argument InsertIntoFEntity treats 0
                    // as no old warehouse to give back to.
                    if (ObjectUtils.IsNullOrEmpty(e.OldValue))
                    {
                        OldStorageId = 0;
                    }
                    StorageId = System.Convert.ToInt64(e.NewValue);
                    // type is set to 5, which doSubOrDelInsert handles like any type other than 3
                    // and 4.
                    type = 5;
                    isOpenLotOrDate = SPPickMtrlServiceHelper.IsOpenLotOrDate(Context, oldMaterialId);
                    if (isOpenLotOrDate == 0)
                    {
                        // This path uses the three-argument overload, which reads the row's base
                        // quantity itself.
                        InsertIntoFEntity(e.Row, OldStorageId, StorageId);
                    }
                    else
                    {
                        // Old-warehouse rows use the same filter and descending expiry order as
                        // removing a substitute, and the whole row quantity is taken off them.
                        dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == OldStorageId && System.Convert.ToDecimal(s["AppQty"]) < System.Convert.ToDecimal(s["Qty"]) orderby System.Convert.ToDateTime(s["EXPIRYDATE"]) descending, System.Convert.ToInt64(s["lot_id"]) descending select s;

                        doSubOrDelInsert(dycol, SubActualBaseQty, type);//先减去当前仓库
                        dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId select s;
                        // The new warehouse is then filled from its stock slices. Existing rows
                        // are matched by lot and expiry, and rows are added where none match.
                        doAddOrNewInsert(objcol, dycol, StorageId, oldMaterialId, SubActualBaseQty);
                    }
                    break;
                case "FDate":
                    // The date is checked by a shared helper, given the stock org, date and
                    // creation-date field keys.
                    SCMCommon.CheckFDateRange(this, "FStockOrgId",
                        "FDate", "FCreateDate");
                    break;
            }
            #endregion
        }
        #endregion

        #region 分录操作区
        /// <summary>
        /// 分录工具栏点击后触发
        /// </summary>
        /// <param name="e"></param>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            switch (e.BarItemKey)
            {//对于删除或新增行的行号变化
                case "tbSubDeleteLine":
                    // The current row of the substitution entry is the one being removed. Both its
                    // substitute and its parent are unwound before the row is deleted.
                    int indSub = View.Model.GetEntryCurrentRowIndex("FSubstutionEntity");
                    EntryEntity entity = View.BusinessInfo.GetEntryEntity("FEntity");
                    DynamicObjectCollection objcol = View.Model.GetEntityDataObject(entity);
                    object tSub = View.Model.GetValue("FSubMaterialId", indSub);
                    if (tSub != null)
                    {
                        DynamicObject tSubObj = tSub as DynamicObject;
                        long MaterialId = System.Convert.ToInt64(tSubObj["id"]);
                        decimal baseQty = System.Convert.ToDecimal(View.Model.GetValue("FSubActualBaseQty", indSub));
                        object LStore = View.Model.GetValue("FSubStockId", indSub);
                        // Without a substitute warehouse the handler returns before deleting, so
                        // the substitution row stays on the form.
                        if (LStore == null)
                            return;
                        DynamicObject LStoreobj = LStore as DynamicObject;
                        long lStorageId = System.Convert.ToInt64(LStoreobj["Id"]);
                        int isOpenLotOrDate = SPPickMtrlServiceHelper.IsOpenLotOrDate(Context, MaterialId);
                        if (isOpenLotOrDate == 0)
                        {
                            // Type 1 gives the substitute's base quantity back to its pick lines
                            // in this warehouse.
                            InsertIntoFEntity(indSub, MaterialId, baseQty, 1);
                        }
                        else
                        {
                            var dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == MaterialId && System.Convert.ToInt64(s["StockId_id"]) == lStorageId && System.Convert.ToDecimal(s["AppQty"]) < System.Convert.ToDecimal(s["Qty"]) orderby System.Convert.ToDateTime(s["EXPIRYDATE"]) descending, System.Convert.ToInt64(s["lot_id"]) descending select s;
                            doSubOrDelInsert(dycol, baseQty, 1);
                        }
                    }
                    // The parent side is unwound next. Type 3 adds the parent quantity back to its
                    // pick lines.
                    var tParent = View.Model.GetValue("FParentMaterialId", indSub);
                    if (tParent != null)
                    {
                        DynamicObject tParentObj = tParent as DynamicObject;
                        long MaterialId = System.Convert.ToInt64(tParentObj["id"]);
                        decimal baseQty = System.Convert.ToDecimal(View.Model.GetValue("FParentBaseQty", indSub));
                        object LStore = View.Model.GetValue("FSubStockId", indSub);
                        if (LStore == null)
                            return;
                        DynamicObject LStoreobj = LStore as DynamicObject;
                        long lStorageId = System.Convert.ToInt64(LStoreobj["Id"]);
                        int isOpenLotOrDate = SPPickMtrlServiceHelper.IsOpenLotOrDate(Context, MaterialId);
                        if (isOpenLotOrDate == 0)
                        {
                            InsertIntoFEntity(indSub, MaterialId, baseQty, 3);
                        }
                        else
                        {
                            // Unlike the parent paths in DataChanged, this order has no
                            // lot-presence key. Rows are taken by earliest expiry, then lowest lot
                            // id.
                            var dycol = from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == MaterialId && System.Convert.ToInt64(s["StockId_id"]) == lStorageId && System.Convert.ToDecimal(s["AppQty"]) > System.Convert.ToDecimal(s["Qty"]) orderby System.Convert.ToDateTime(s["EXPIRYDATE"]) ascending, System.Convert.ToInt64(s["lot_id"]) ascending select s;
                            doSubOrDelInsert(dycol, baseQty, 3);
                        }
                    }
                    // The row is removed and the entry redrawn only after both sides are unwound.
                    View.Model.DeleteEntryRow("FSubstutionEntity", indSub);
                    View.UpdateView("FSubstutionEntity");//更新替代关系界面
                    break;
                //将基本资料中的删除行进行解析
                case "tbDeleteEntry":
                    int rowIndex = View.Model.GetEntryCurrentRowIndex("FEntity");
                    decimal ReplaceBaseQty = System.Convert.ToDecimal(View.Model.GetValue("FReplaceBaseQty", rowIndex));
                    // A pick line whose FReplaceBaseQty is not zero is tied to a substitution, so
                    // it is refused with a message.
                    if (ReplaceBaseQty != 0)
                    {//回写的数据无法删除
                        View.ShowErrMessage(ResManager.LoadKDString("此行物料有做替代，不可删除！", "016061000002433", SubSystemType.SCM), "", MessageBoxType.Advise);
                        return;
                    }
                    // A row with zero FReplaceBaseQty is deleted without touching the substitution
                    // entry.
                    View.Model.DeleteEntryRow("FEntity", rowIndex);
                    break;
            }
        }
        #endregion

        #region 保存区
        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // Each substitution row must have either both a parent and a substitute, or neither. A
            // row that has only one of them is reported by its seq.
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FSubstutionEntity");
            DynamicObjectCollection entryCollection = View.Model.GetEntityDataObject(entryEntity);
            List<long> lineNum = new List<long>();
            foreach (DynamicObject insub in entryCollection)
            {
                DynamicObject tParent = insub["ParentMaterialId"] as DynamicObject;
                DynamicObject tSub = insub["SubMaterialId"] as DynamicObject;
                if ((tSub == null && tParent != null) || (tSub != null && tParent == null))
                {
                    lineNum.Add(System.Convert.ToInt64(insub["seq"]));
                }
            }
            if (lineNum.Count > 0)
            {
                // All offending seq values are joined in one message, for example "2,5", and the
                // save is cancelled.
                View.ShowErrMessage(ResManager.LoadKDString(string.Format("替代明细主物料或替代料不可为空，请确认替代明细行{0}！", string.Join(",", lineNum)), "016061000002410", SubSystemType.SCM), "", MessageBoxType.Advise);
                e.Cancel = true;
            }
        }
        #endregion
        #region 新方式操作区
        /// <summary>
        ///  需要取出BomItem来对应object列表,或者是删除BomItem的一部分
        /// </summary>
        /// <param name="BomItems"></param>
        /// <param name="BaseQTY"></param>
        private void doSubOrDelInsert(IEnumerable<DynamicObject> BomItems, decimal BaseQTY, int type)
        {
            // BomItems is an ordered query over FEntity rows, and the quantity is spread over them
            // in that order until it is used up. Any amount left after the last row is not applied
            // anywhere.
            if (BaseQTY == 0)//数量等于0
                return;
            int rowIndex;
            decimal baseqty, QTY, UsedQty, replacebaseqty;
            long BaseUnitID, UnitID;
            UnitConvert tBaseUnit;
            foreach (var item in BomItems)
            {
                // For a type 4 increase, each row can give its whole BaseQty, and rows with zero
                // are skipped. For every other case, a row can give only what is not yet applied:
                // BaseQty minus BaseAppQty.
                if (type == 4 && BaseQTY > 0)
                {
                    baseqty = System.Convert.ToDecimal(item["BaseQty"]);
                    if (baseqty == 0) continue;
                }
                else
                {
                    baseqty = System.Convert.ToDecimal(item["BaseQty"]) - System.Convert.ToDecimal(item["BaseAppQty"]);
                }
                // SEQ is one-based, while SetValue takes a zero-based row index.
                rowIndex = System.Convert.ToInt16(item["SEQ"]) - 1;
                QTY = System.Convert.ToDecimal(item["Qty"]);
                UsedQty = System.Convert.ToDecimal(item["AppQty"]);
                replacebaseqty = System.Convert.ToDecimal(item["ReplaceBaseQty"]);
                BaseUnitID = System.Convert.ToInt64(item["BaseUnitID_Id"]);
                UnitID = System.Convert.ToInt64(item["UnitID_Id"]);
                long masterId = System.Convert.ToInt64((item["MATERIALID"] as DynamicObject)["msterId"]);
                // This rate converts base units into the row's unit for the FQty values set below.
                tBaseUnit = GetUnitRate(BaseUnitID, UnitID, masterId);
                // When the remaining amount is larger than the row can take, the row is filled and
                // the loop moves on. Example: 30 spread over rows that can take 20 and 15 adds 20
                // to the first row's FReplaceBaseQty, then the remaining 10 to the second row's.
                if (System.Math.Abs(BaseQTY) > System.Math.Abs(baseqty))
                {
                    if (type == 4 && BaseQTY > 0)
                    {
                        // For a type 4 increase the row gives everything: its full BaseQty is
                        // added to FReplaceBaseQty and FQty drops to 0.
                        View.Model.SetValue("FReplaceBaseQty", replacebaseqty + baseqty, rowIndex);
                        //已回写的数量不用更改
                        View.Model.SetValue("FQty", 0, rowIndex);
                        BaseQTY -= baseqty;
                    }
                    else
                    {
                        View.Model.SetValue("FReplaceBaseQty", replacebaseqty + baseqty, rowIndex);
                        // Other types set FQty down to the row's AppQty.
                        View.Model.SetValue("FQty", UsedQty, rowIndex);
                        // The remainder keeps the sign of BaseQTY. For example, -30 against a row
                        // that can take 20 leaves (30 - 20) * -30 / 30 = -10.
                        BaseQTY = (System.Math.Abs(BaseQTY) - System.Math.Abs(baseqty))* BaseQTY/System.Math.Abs(BaseQTY);
                        if (UsedQty == 0)
                        {
                            View.InvokeFieldUpdateService("FQty", rowIndex);
                        }
                    }
                }
                else
                {
                    // When the rest fits in this row, type 3 subtracts it from FReplaceBaseQty and
                    // adds its converted value to FQty, and every other type does the reverse. The
                    // amount is then fully used and the loop stops.
                    if (type == 3)//是主物料的减少需求量
                    {
                        View.Model.SetValue("FReplaceBaseQty", replacebaseqty - BaseQTY, rowIndex);
                        View.Model.SetValue("FQty", QTY + tBaseUnit.ConvertQty(BaseQTY, ""), rowIndex);
                    }
                    else
                    {
                        View.Model.SetValue("FReplaceBaseQty", replacebaseqty + BaseQTY, rowIndex);
                        View.Model.SetValue("FQty", QTY - tBaseUnit.ConvertQty(BaseQTY, ""), rowIndex);
                        if (UsedQty == 0)
                        {
                            View.InvokeFieldUpdateService("FQty", rowIndex);
                        }
                    }
                    BaseQTY = 0;
                    break;
                }
            }
            // The entry is redrawn once after all rows are set, including when BomItems is empty.
            View.UpdateView("FEntity");
        }

        /// <summary>
        /// 可替代之处不足,进行新插入
        /// </summary>
        /// <param name="objcol"></param>
        /// <param name="BomItems"></param>
        /// <param name="StorageId"></param>
        /// <param name="MaterialId"></param>
        /// <param name="SubActualBaseQty"></param>
        private void doAddOrNewInsert(DynamicObjectCollection objcol, IEnumerable<DynamicObject> BomItems, long StorageId, long MaterialId, decimal SubActualBaseQty)
        {
            bool lotMatched;
            // Stock is read for the header's stock org, the given warehouse and the given
            // material. Each DataTable row is treated as one slice with its own FBASEQTY, FLot and
            // expiry.
            long orgId = System.Convert.ToInt64((View.Model.GetValue("FStockOrgId") as DynamicObject)["Id"]);
            DataTable stockTable = SPPickMtrlServiceHelper.GetStkQty(Context, orgId, StorageId, MaterialId);
            for (int i = 0; i < stockTable.Rows.Count; i++)
            {
                // Slices are used in the order the stock table returns them, until the requested
                // amount reaches zero.
                if (SubActualBaseQty <= 0)
                {
                    return;
                }
                lotMatched = false;
                decimal sliceQty = System.Convert.ToDecimal(stockTable.Rows[i]["FBASEQTY"]);
                // Slices with no positive stock are skipped.
                if (sliceQty > 0)
                {
                    lotMatched = false;
                    // When more is wanted than this slice holds, the slice is used in full.
                    // Example: wanting 25 from slices of 10 and 40, where a row of the first lot
                    // holds BaseQty 4, adds 6 to that row. The remaining 19 then goes into a new
                    // row for the second slice.
                    if (SubActualBaseQty > sliceQty)
                    {
                        foreach (var item in BomItems)
                        {
                            if (System.Convert.ToInt64(stockTable.Rows[i]["FLot"]) == System.Convert.ToInt64(item["lot_id"]))
                            {
                                // An empty expiry on either side counts as a match, so undated
                                // rows or slices are paired by lot alone.
                                if (ObjectUtils.IsNullOrEmpty(stockTable.Rows[i]["FEXPIRYDATE"]) || ObjectUtils.IsNullOrEmpty(item["EXPIRYDATE"]) || (System.Convert.ToDateTime(stockTable.Rows[i]["FEXPIRYDATE"]) == System.Convert.ToDateTime(item["EXPIRYDATE"])))
                                {//到期日一样才进行添加
                                    lotMatched = true;
                                    // A matching row that already holds the slice's full stock
                                    // gets nothing more. lotMatched still stays true, so no
                                    // duplicate row is created for that slice.
                                    if (sliceQty > System.Convert.ToDecimal(item["BaseQty"]))
                                    {
                                        decimal need_baseqty = sliceQty - System.Convert.ToDecimal(item["BaseQty"]);
                                        doAddInsert(item, MaterialId, need_baseqty);
                                        SubActualBaseQty -= need_baseqty;
                                        break;
                                    }
                                }
                            }
                        }
                        // A slice with no matching row becomes a new FEntity row holding the whole
                        // slice.
                        if (!lotMatched)
                        {
                            this.doNewInsert(objcol, MaterialId, StorageId, sliceQty, stockTable.Rows[i]);
                            SubActualBaseQty -= sliceQty;
                        }
                    }
                    else
                    {
                        // When the slice covers the rest, a matching row gets at most the gap
                        // between the slice and its BaseQty, capped by what is still wanted.
                        foreach (var item in BomItems)
                        {
                            if (System.Convert.ToInt64(stockTable.Rows[i]["FLot"]) == System.Convert.ToInt64(item["lot_id"]))
                            {
                                if (ObjectUtils.IsNullOrEmpty(stockTable.Rows[i]["FEXPIRYDATE"]) || ObjectUtils.IsNullOrEmpty(item["EXPIRYDATE"]) || (System.Convert.ToDateTime(stockTable.Rows[i]["FEXPIRYDATE"]) == System.Convert.ToDateTime(item["EXPIRYDATE"])))
                                {//到期日一样才进行添加
                                    lotMatched = true;
                                    if (sliceQty > System.Convert.ToDecimal(item["BaseQty"]))
                                    {
                                        decimal need_baseqty = sliceQty - System.Convert.ToDecimal(item["BaseQty"]);
                                        if (SubActualBaseQty > need_baseqty)
                                        {
                                            doAddInsert(item, MaterialId, need_baseqty);
                                            SubActualBaseQty -= need_baseqty;
                                            break;
                                        }
                                        else
                                        {
                                            doAddInsert(item, MaterialId, SubActualBaseQty);
                                            // Only the inner loop ends here. The slice loop
                                            // continues, and its next pass returns at the zero
                                            // check.
                                            SubActualBaseQty = 0;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Without a matching row, the whole remaining amount goes into one new row
                        // and the slice loop ends.
                        if (!lotMatched)
                        {
                            this.doNewInsert(objcol, MaterialId, StorageId, SubActualBaseQty, stockTable.Rows[i]);
                            SubActualBaseQty = 0;
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 添加行号及相关的更改
        /// </summary>
        /// <param name="objcol"></param>
        /// <param name="MaterialId"></param>
        /// <param name="StorageId"></param>
        /// <param name="bToSubBaseqty"></param>
        private void doNewInsert(DynamicObjectCollection objcol, long MaterialId, long StorageId, decimal bToSubBaseqty, DataRow dataRow)
        {
            // The index is taken before CreateNewEntryRow. This relies on the new row being
            // appended after the existing ones.
            int rowIndex = objcol.Count;
            View.Model.CreateNewEntryRow("FEntity");
            View.Model.SetValue("FMaterialId", MaterialId, rowIndex);
            View.Model.SetValue("FStockId", StorageId, rowIndex);
            // The stock field's update service runs right after the warehouse is set, before lot,
            // dates and units are written.
            View.InvokeFieldUpdateService("FStockId", rowIndex);
            //新增批号
            long lot_id = System.Convert.ToInt64(dataRow["FLot"]);
            // A lot id of 0 leaves the lot field empty.
            if (lot_id != 0)
            {
                View.Model.SetValue("FLot", lot_id, rowIndex);
            }
            // Production and expiry dates are copied only when the slice has both.
            if (!ObjectUtils.IsNullOrEmpty(dataRow["FPRODUCEDATE"]) && !ObjectUtils.IsNullOrEmpty(dataRow["FEXPIRYDATE"]))
            {
                DateTime pro_date = System.Convert.ToDateTime(dataRow["FPRODUCEDATE"]);
                DateTime exp_date = System.Convert.ToDateTime(dataRow["FEXPIRYDATE"]);
                View.Model.SetValue("FPRODUCEDATE", pro_date, rowIndex);
                View.Model.SetValue("FEXPIRYDATE", exp_date, rowIndex);
            }
            // The new row takes the source bill type of the first row.
            setSrcBillType(rowIndex);
            DynamicObject material_obj = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetDynamicObjectValue(Context, "FMaterialId", MaterialId.ToString(), View.BusinessInfo);
            long Masterid = System.Convert.ToInt64(material_obj["msterId"]);
            // Units come from the first entry of the material's production, base and stock
            // sub-collections. The production entry supplies the BOM unit that becomes FUnitId.
            long BOMUnitId = System.Convert.ToInt64((material_obj["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
            long BaseUnitId = System.Convert.ToInt64((material_obj["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);
            long StockUnitId = System.Convert.ToInt64((material_obj["MaterialStock"] as DynamicObjectCollection)[0]["StoreUnitId_id"]);
            long AuxUnitId = System.Convert.ToInt64((material_obj["MaterialStock"] as DynamicObjectCollection)[0]["AuxUnitID_id"]);

            View.Model.SetValue("FUnitId", BOMUnitId, rowIndex);
            View.Model.SetValue("FBaseUnitId", BaseUnitId, rowIndex);
            View.Model.SetValue("FStockUnitId", StockUnitId, rowIndex);
            // Auxiliary units are set only for a non-zero id, on both the extended auxiliary unit
            // and the secondary unit fields.
            if (!ObjectUtils.IsNullOrEmpty(AuxUnitId) && AuxUnitId != 0)
            {
                //辅助库存单位
                View.Model.SetValue("FExtAuxUnitId", AuxUnitId, rowIndex);
                //辅助数量的单位
                View.Model.SetValue("FSecUnitId", AuxUnitId, rowIndex);
            }

            // The base quantity is converted into the BOM unit for FQty and FActualQty.
            // FReplaceBaseQty stays in base units and negative, marking quantity drawn for a
            // substitute. Example: 24 base units with 1 box = 12 gives 2 boxes and FReplaceBaseQty
            // -24.
            UnitConvert ConvertBaseQty = GetUnitRate(BaseUnitId, BOMUnitId, Masterid);
            View.Model.SetValue("FQty", ConvertBaseQty.ConvertQty(bToSubBaseqty, ""), rowIndex);
            View.Model.SetValue("FActualQty", ConvertBaseQty.ConvertQty(bToSubBaseqty, ""), rowIndex);
            View.Model.SetValue("FReplaceBaseQty", -bToSubBaseqty, rowIndex);
            View.UpdateView("FEntity");
        }



        /// <summary>
        /// 替代料增加时的分录修改
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="MaterialId"></param>
        /// <param name="needToInsertBaseQty"></param>
        private void doAddInsert(DynamicObject dataEntity, long MaterialId, decimal needToInsertBaseQty)
        {
            // Adds an amount to an existing substitute row. FReplaceBaseQty falls by the base
            // amount and FQty rises by its converted value, matching the signs doNewInsert uses.
            int rowIndex = System.Convert.ToInt16(dataEntity["SEQ"]) - 1;
            DynamicObject MATERIAL_id = dataEntity["MaterialId"] as DynamicObject;
            long masterId = System.Convert.ToInt64(MATERIAL_id["msterId"]);
            decimal qty = System.Convert.ToDecimal(dataEntity["Qty"]);
            decimal replacebaseqty = System.Convert.ToDecimal(dataEntity["ReplaceBaseQty"]);
            // Units are read from the form model at the row's index rather than from dataEntity.
            long BaseUnitID = System.Convert.ToInt64((View.Model.GetValue("FBaseUnitID", rowIndex) as DynamicObject)["Id"]);
            long UnitID = System.Convert.ToInt64((View.Model.GetValue("FUnitID", rowIndex) as DynamicObject)["Id"]);
            UnitConvert tBaseUnit = GetUnitRate(BaseUnitID, UnitID, masterId);
            View.Model.SetValue("FReplaceBaseQty", replacebaseqty - needToInsertBaseQty, rowIndex);
            View.Model.SetValue("FQty", qty + tBaseUnit.ConvertQty(needToInsertBaseQty, ""), rowIndex);
        }
        /// <summary>
        /// 一个分录对应多个物料的主件，减少,或是增加
        /// </summary>
        /// <param name="RowIndex"></param>
        /// <param name="baseQTY"></param>
        /// <param name="type"></param>
        private void InsertIntoFEntity(int RowIndex, long oldMaterialId, decimal baseQTY, int type)
        {
            // A zero amount changes nothing. The amount is signed, and the type decides which way
            // it moves FQty and FReplaceBaseQty.
            if (baseQTY == 0)
            {
                return;
            }
            // Pick lines are looked up in the substitute warehouse of the substitution row, for
            // parent and substitute alike. Without that warehouse nothing is changed.
            object LStore = View.Model.GetValue("FSubStockId", RowIndex);
            if (LStore == null)
                return;
            DynamicObject LStoreobj = LStore as DynamicObject;
            long StorageId = System.Convert.ToInt64(LStoreobj["Id"]);
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FEntity");
            DynamicObjectCollection entryCollection = View.Model.GetEntityDataObject(entryEntity);
            int iSEQ;
            decimal QTY, ReplaceQty;
            // Rows are taken in entry order and copied to a list before any value is set.
            List<DynamicObject> BomItems = (from s in entryCollection where System.Convert.ToInt64(s["MaterialId_id"]) == oldMaterialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId select s).ToList();
            long baseUnitId, unitId, masterId;
            UnitConvert tBaseUnitConvert, tPoolUnitConvert;
            foreach (var dataEntity in BomItems)//行号对应
            {
                if (dataEntity["MATERIALID_id"] != null)
                {
                    iSEQ = System.Convert.ToInt32(dataEntity["SEQ"]) - 1;
                    QTY = System.Convert.ToDecimal(dataEntity["Qty"]);
                    ReplaceQty = System.Convert.ToDecimal(dataEntity["ReplaceBaseQty"]);
                    baseUnitId = System.Convert.ToInt64(dataEntity["BaseUnitID_Id"]);
                    unitId = System.Convert.ToInt64(dataEntity["UnitID_Id"]);
                    masterId = System.Convert.ToInt64((dataEntity["MATERIALID"] as DynamicObject)["msterId"]);
                    // tBaseUnitConvert turns base units into the row's unit, and tPoolUnitConvert
                    // turns the row's unit back into base units.
                    tBaseUnitConvert = GetUnitRate(baseUnitId, unitId, masterId);
                    tPoolUnitConvert = GetUnitRate(unitId, baseUnitId, masterId);
                    switch (type)
                    {
                        // Type 1 takes a substitute's amount off rows in order. Example: 12
                        // against rows holding 5 and 20, with unit equal to base, empties the
                        // first row and adds 5 to its FReplaceBaseQty. It then lowers the second
                        // row to 13 and adds 7 to its FReplaceBaseQty.
                        case 1:
                            if (QTY > tBaseUnitConvert.ConvertQty(baseQTY, ""))
                            {
                                QTY -= tBaseUnitConvert.ConvertQty(baseQTY, "");//减去部分数量在退回的地方进行回写。
                                this.View.Model.SetValue("FReplaceBaseQty", ReplaceQty + baseQTY, iSEQ);
                                this.View.Model.SetValue("FQty", QTY, iSEQ);
                                baseQTY = 0;
                            }
                            else
                            {
                                this.View.Model.SetValue("FReplaceBaseQty", ReplaceQty + tPoolUnitConvert.ConvertQty(QTY, ""), iSEQ);
                                this.View.Model.SetValue("FQty", 0, iSEQ);
                                baseQTY -= tPoolUnitConvert.ConvertQty(QTY, "");
                            }
                            this.View.InvokeFieldUpdateService("FQty", iSEQ);
                            break;
                        // Type 2 applies a signed change to a substitute. With a positive rate, an
                        // increase passes the test for any row whose FQty is not negative, so it
                        // all goes onto the first row. A decrease of 5 on a row holding 8 leaves 3
                        // and raises FReplaceBaseQty by 5.
                        case 2:
                            if (QTY > -tBaseUnitConvert.ConvertQty(baseQTY, ""))
                            {
                                this.View.Model.SetValue("FReplaceBaseQty", ReplaceQty - baseQTY, iSEQ);
                                this.View.Model.SetValue("FQty", QTY + tBaseUnitConvert.ConvertQty(baseQTY, ""), iSEQ);
                                baseQTY = 0;
                            }
                            else
                            {
                                // Otherwise the row is emptied, and its base quantity is
                                // subtracted from FReplaceBaseQty and added to the negative
                                // remainder.
                                this.View.Model.SetValue("FReplaceBaseQty", ReplaceQty - tPoolUnitConvert.ConvertQty(QTY, ""), iSEQ);
                                this.View.Model.SetValue("FQty", 0, iSEQ);
                                baseQTY += tPoolUnitConvert.ConvertQty(QTY, "");
                            }
                            this.View.InvokeFieldUpdateService("FQty", iSEQ);
                            break;
                        // Type 3 adds the whole amount back to the first row only and then stops.
                        case 3://是主物料的减少需求量
                            this.View.Model.SetValue("FReplaceBaseQty", ReplaceQty - baseQTY, iSEQ);
                            this.View.Model.SetValue("FQty", QTY + tBaseUnitConvert.ConvertQty(baseQTY, ""), iSEQ);
                            baseQTY = 0;
                            this.View.InvokeFieldUpdateService("FQty", iSEQ);
                            break;
                        // Type 4 mirrors type 1 for a parent: an increase lowers FQty and raises
                        // FReplaceBaseQty. A negative amount passes the test and does the reverse
                        // on the first row.
                        case 4: //是主物料的增加需求量
                            if (QTY > tBaseUnitConvert.ConvertQty(baseQTY, ""))
                            {
                                QTY -= tBaseUnitConvert.ConvertQty(baseQTY, "");//减去部分数量在退回的地方进行回写。
                                this.View.Model.SetValue("FReplaceBaseQty", ReplaceQty + baseQTY, iSEQ);
                                this.View.Model.SetValue("FQty", QTY, iSEQ);
                                baseQTY = 0;
                            }
                            else
                            {
                                // Here the row is emptied, so only the part the row held is
                                // added to FReplaceBaseQty and subtracted from what is left.
                                this.View.Model.SetValue("FReplaceBaseQty", ReplaceQty + tPoolUnitConvert.ConvertQty(QTY, ""), iSEQ);
                                this.View.Model.SetValue("FQty", 0, iSEQ);
                                baseQTY -= tPoolUnitConvert.ConvertQty(QTY, "");
                            }
                            this.View.InvokeFieldUpdateService("FQty", iSEQ);
                            break;
                    }
                    // The loop stops once nothing remains. Any amount left after the last row is
                    // not applied anywhere.
                    if (baseQTY == 0)
                    {
                        break;
                    }
                }
            }
            View.UpdateView("FEntity");
        }
        /// <summary>
        /// 替代仓库的替换处理
        /// </summary>
        /// <param name="RowIndex"></param>
        /// <param name="oldStock"></param>
        /// <param name="newStock"></param>
        private void InsertIntoFEntity(int RowIndex, long oldStock, long newStock)
        {
            // Handles a substitute's warehouse change on the path where IsOpenLotOrDate returns 0.
            // The row's base quantity is taken off the old warehouse's rows and put onto the new
            // warehouse's rows.
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FEntity");
            DynamicObjectCollection entryCollection = View.Model.GetEntityDataObject(entryEntity);
            bool hasNewStockRow = false;
            int iSEQ;
            decimal oldbaseqty, QTY, ReplaceQty;
            object o_subid = View.Model.GetValue("FSubMaterialId", RowIndex);
            if (o_subid == null)
                return;
            DynamicObject subOBJ = o_subid as DynamicObject;
            long MaterialId = System.Convert.ToInt64(subOBJ["Id"]);
            oldbaseqty = System.Convert.ToDecimal(View.Model.GetValue("FSubActualBaseQty", RowIndex));

            // An old warehouse of 0 means there was none, so nothing is given back.
            if (oldStock != 0)
            {
                var oldStockRows = from s in entryCollection where System.Convert.ToInt64(s["MaterialId_id"]) == MaterialId && System.Convert.ToInt64(s["StockId_id"]) == oldStock select s;
                DeleteMaterialIntoFEntity(oldStockRows, MaterialId, oldbaseqty);
            }
            //取得新的仓库里的需要扣减的值
            var newStockRows = from s in entryCollection where System.Convert.ToInt64(s["MaterialId_id"]) == MaterialId && System.Convert.ToInt64(s["StockId_id"]) == newStock select s;
            oldbaseqty = System.Convert.ToDecimal(View.Model.GetValue("FSubActualBaseQty", RowIndex));
            long baseUnitId, unitId, masterId;
            UnitConvert tPoolUnitConvert;
            // Only the first row in the new warehouse receives the quantity, because the loop
            // breaks after it. Here tPoolUnitConvert converts base units into the row's unit.
            foreach (var entryRow in newStockRows)
            {
                hasNewStockRow = true;
                QTY = System.Convert.ToDecimal(entryRow["Qty"]);
                ReplaceQty = System.Convert.ToDecimal(entryRow["ReplaceBaseQty"]);
                baseUnitId = System.Convert.ToInt64(entryRow["BaseUnitID_Id"]);
                unitId = System.Convert.ToInt64(entryRow["UnitID_Id"]);
                masterId = System.Convert.ToInt64((entryRow["MATERIALID"] as DynamicObject)["msterId"]);
                tPoolUnitConvert = GetUnitRate(baseUnitId, unitId, masterId);
                iSEQ = System.Convert.ToInt32(entryRow["SEQ"]) - 1;
                View.Model.SetValue("FReplaceBaseQty", ReplaceQty - oldbaseqty, iSEQ);
                View.Model.SetValue("FQty", QTY + tPoolUnitConvert.ConvertQty(oldbaseqty, ""), iSEQ);
                break;
            }
            // With no row in the new warehouse, a row is created from the material's BOM and base
            // units, with a negative FReplaceBaseQty as in doNewInsert. This also happens when the
            // quantity is 0.
            if (!hasNewStockRow)
            {
                RowIndex = entryCollection.Count;
                View.Model.CreateNewEntryRow("FEntity");
                View.Model.SetValue("FMaterialId", MaterialId, RowIndex);
                View.InvokeFieldUpdateService("FMaterialId", RowIndex);
                setSrcBillType(RowIndex);
                View.Model.SetValue("FStockId", newStock, RowIndex);
                View.InvokeFieldUpdateService("FStockId", RowIndex);

                //查询物料的单位调用接口进行操作，作为默认数值
                DynamicObject material_obj = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetDynamicObjectValue(Context, "FMaterialId", MaterialId.ToString(), View.BusinessInfo);
                long Masterid = System.Convert.ToInt64(material_obj["msterId"]);
                long BOMUnitId = System.Convert.ToInt64((material_obj["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
                long BaseUnitId = System.Convert.ToInt64((material_obj["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);

                UnitConvert ConvertBaseQty = GetUnitRate(BaseUnitId, BOMUnitId, Masterid);
                View.Model.SetValue("FQty", ConvertBaseQty.ConvertQty(oldbaseqty, ""), RowIndex);
                View.Model.SetValue("FActualQty", ConvertBaseQty.ConvertQty(oldbaseqty, ""), RowIndex);
                View.Model.SetValue("FReplaceBaseQty", -oldbaseqty, RowIndex);//填入已回写的数值

            }
            View.UpdateView("FEntity");
        }
        /// <summary>
        /// 替代行的删除和插入
        /// </summary>
        /// <param name="BomItems"></param>
        /// <param name="MaterialId"></param>
        /// <param name="BaseQty"></param>
        private void DeleteMaterialIntoFEntity(IEnumerable<DynamicObject> BomItems, long MaterialId, decimal BaseQty)
        {
            int iRowIndex;
            decimal iQTY, iReplaceQty;
            long BaseUnitID, UnitID, iunitId;
            UnitConvert tPoolUnitConvert;
            UnitConvert tBaseUnitConvert;
            // Takes a substitute's base quantity off rows in order. A row holding at least the
            // converted amount absorbs the rest and the loop stops. Otherwise the row is emptied
            // and its base quantity is deducted from what remains. Unlike InsertIntoFEntity, an
            // equal amount counts as enough here.
            foreach (var item in BomItems)
            {
                iQTY = System.Convert.ToDecimal(item["Qty"]);
                iReplaceQty = System.Convert.ToDecimal(item["ReplaceBaseQty"]);
                BaseUnitID = System.Convert.ToInt64(item["BaseUnitID_Id"]);
                UnitID = System.Convert.ToInt64(item["UnitID_Id"]);
                iunitId = System.Convert.ToInt64((item["MATERIALID"] as DynamicObject)["msterId"]);
                tBaseUnitConvert = GetUnitRate(BaseUnitID, UnitID, iunitId);
                tPoolUnitConvert = GetUnitRate(UnitID, BaseUnitID, iunitId);
                iRowIndex = System.Convert.ToInt32(item["SEQ"]) - 1;
                if (iQTY >= tBaseUnitConvert.ConvertQty(BaseQty, ""))
                {
                    iQTY -= tBaseUnitConvert.ConvertQty(BaseQty, "");
                    this.View.Model.SetValue("FReplaceBaseQty", iReplaceQty + BaseQty, iRowIndex);
                    this.View.Model.SetValue("FQty", iQTY, iRowIndex);
                    View.InvokeFieldUpdateService("FQty", iRowIndex);
                    BaseQty = 0;
                    break;
                }
                this.View.Model.SetValue("FReplaceBaseQty", iReplaceQty + tPoolUnitConvert.ConvertQty(iQTY, ""), iRowIndex);
                this.View.Model.SetValue("FQty", 0, iRowIndex);
                View.InvokeFieldUpdateService("FQty", iRowIndex);
                BaseQty -= tPoolUnitConvert.ConvertQty(iQTY, "");
            }
        }
        /// <summary>
        /// 将需求退回跟新存在数值
        /// </summary>
        /// <param name="BomItems"></param>
        /// <param name="MaterialId"></param>
        /// <param name="BaseQty"></param>
        private void DeleteParentIntoFEntity(IEnumerable<DynamicObject> BomItems, long MaterialId, decimal BaseQty)
        {
            int iRowIndex;
            decimal iQTY, iReplaceQty;
            long BaseUnitID, UnitID, iunitId;
            UnitConvert tBaseUnitConvert;
            foreach (var item in BomItems)
            {
                iQTY = System.Convert.ToDecimal(item["Qty"]);
                iReplaceQty = System.Convert.ToDecimal(item["ReplaceBaseQty"]);
                BaseUnitID = System.Convert.ToInt64(item["BaseUnitID_Id"]);
                UnitID = System.Convert.ToInt64(item["UnitID_Id"]);
                iunitId = System.Convert.ToInt64((item["MATERIALID"] as DynamicObject)["msterId"]);
                tBaseUnitConvert = GetUnitRate(BaseUnitID, UnitID, iunitId);
                iRowIndex = System.Convert.ToInt32(item["SEQ"]) - 1;
                View.Model.SetValue("FReplaceBaseQty", iReplaceQty - BaseQty, iRowIndex);
                View.Model.SetValue("FQty", iQTY + tBaseUnitConvert.ConvertQty(BaseQty, ""), iRowIndex);
                break;
            }
        }
        /// <summary>
        ///  BOM编辑的主物料跟新存在数值。
        /// </summary>
        /// <param name="objcol"></param>
        /// <param name="materialId"></param>
        /// <param name="StorageId"></param>
        private void NewTypeOne(DynamicObjectCollection objcol, long materialId, long StorageId)
        {
            // Collects the SEQ values of rows that already hold this material in this warehouse.
            // Only their count is used.
            List<int> dycol = (from s in objcol where System.Convert.ToInt64(s["MaterialId_id"]) == materialId && System.Convert.ToInt64(s["StockId_id"]) == StorageId select System.Convert.ToInt32(s["SEQ"])).ToList();
            // With no such row, a new one is created with material, units, auxiliary units, source
            // bill type and warehouse, but no quantity. This gives InsertIntoFEntity type 2 a row
            // to add to.
            if (dycol.Count <= 0)
            {
                int rowIndex = objcol.Count;
                this.View.Model.CreateNewEntryRow("FEntity");
                this.View.Model.SetValue("FMaterialId", materialId, rowIndex);

                DynamicObject material_obj = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetDynamicObjectValue(Context, "FMaterialId", materialId.ToString(), View.BusinessInfo);
                long BOMUnitId = System.Convert.ToInt64((material_obj["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
                long BaseUnitId = System.Convert.ToInt64((material_obj["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);
                long StockUnitId = System.Convert.ToInt64((material_obj["MaterialStock"] as DynamicObjectCollection)[0]["StoreUnitId_id"]);
                long AuxUnitId = System.Convert.ToInt64((material_obj["MaterialStock"] as DynamicObjectCollection)[0]["AuxUnitID_id"]);

                View.Model.SetValue("FUnitId", BOMUnitId, rowIndex);
                View.Model.SetValue("FBaseUnitId", BaseUnitId, rowIndex);
                View.Model.SetValue("FStockUnitId", StockUnitId, rowIndex);
                if (!ObjectUtils.IsNullOrEmpty(AuxUnitId) && AuxUnitId != 0)
                {
                    //辅助库存单位
                    View.Model.SetValue("FExtAuxUnitId", AuxUnitId, rowIndex);
                    //辅助数量的单位
                    View.Model.SetValue("FSecUnitId", AuxUnitId, rowIndex);
                }


                setSrcBillType(rowIndex);
                this.View.Model.SetValue("FStockId", StorageId, rowIndex);

                View.InvokeFieldUpdateService("FStockId", rowIndex);
                this.View.UpdateView("FEntity");
            }
        }
        /// <summary>
        /// 源单据类型的修改
        /// </summary>
        /// <param name="rowIndex"></param>
        private void setSrcBillType(int rowIndex)
        {
            // Row 0's value is copied as a string. If row 0 has none, the target row is left as it
            // is.
            object srcbilltype = View.Model.GetValue("FSrcBillType", 0);
            if (srcbilltype != null)
            {
                View.Model.SetValue("FSrcBillType", srcbilltype.ToString(), rowIndex);
            }
        }

        /// <summary>
        /// 替代料可使用的数量
        /// </summary>
        /// <param name="objcol"></param>
        /// <param name="subObjcol"></param>
        /// <param name="materialid"></param>
        /// <param name="StorageId"></param>
        /// <returns></returns>
        private decimal GetdycolQty(DynamicObjectCollection objcol, DynamicObjectCollection subObjcol, long materialid, long StorageId)
        {
            // Counts the base quantity already committed for a material in a warehouse, for
            // getSubUsefullQty.
            decimal dychange = 0;
            // From pick lines, only rows with BaseAppQty above zero count, and their BaseActualQty
            // is summed.
            List<decimal> dycol = (from s in objcol where System.Convert.ToInt64(s["MaterialId_Id"]) == materialid && System.Convert.ToInt64(s["StockId_id"]) == StorageId && System.Convert.ToDecimal(s["BaseAppQty"]) > 0 select System.Convert.ToDecimal(s["BaseActualQty"])).ToList();
            foreach (var s in dycol)
            {
                dychange += s;
            }
            // With no substitution collection, only the pick-line total is returned.
            if (subObjcol == null)
                return dychange;
            if (subObjcol.Count > 0)
            {
                // Every substitution row using this material as its substitute in this warehouse
                // adds its SubActualBaseQty, including the row being edited.
                List<decimal> subdycol = (from s in subObjcol where System.Convert.ToInt64(s["SubMaterialId_id"]) == materialid && System.Convert.ToInt64(s["SubStockId_id"]) == StorageId select System.Convert.ToDecimal(s["SubActualBaseQty"])).ToList();
                foreach (var sub in subdycol)
                {
                    dychange += sub;
                }
            }
            return dychange;
        }
        #endregion
        #region 公共方法区
        /// <summary>
        /// 按主物料过滤物料(供应替代料过滤、基本替代关系表头过滤),返回filter字符串
        /// </summary>
        private string BeforeParentMaterialF7(BeforeF7SelectEventArgs e)
        {
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FEntity");
            DynamicObjectCollection entryCollection = View.Model.GetEntityDataObject(entryEntity);
            // With no pick lines, the filter asks for material id 0 rather than an empty IN list.
            if (entryCollection.Count() <= 0)
            {
                return " FMATERIALID = 0 ";
            }
            // Ids are de-duplicated before being joined. For lines of materials 101, 101 and 205,
            // the filter reads FMATERIALID IN (101,205).
            List<long> materialIds = (from s in entryCollection select System.Convert.ToInt64(s["MaterialId_id"])).Distinct().ToList();
            string filter = string.Format(" FMATERIALID IN ({0})", string.Join(",", materialIds));
            return filter;
        }
        /// <summary>
        /// Returns the converter between two units of the material identified by masterId. Callers
        /// pass the unit they have as source and the unit they want as destination.
        /// </summary>
        private UnitConvert GetUnitRate(long sourceUnitId, long destUnitId, long masterId)
        {
            GetUnitConvertRateArgs args = new GetUnitConvertRateArgs
            {
                MasterId = masterId,
                SourceUnitId = sourceUnitId,
                DestUnitId = destUnitId
            };
            return UnitConvertServiceHelper.GetUnitConvertRate(this.Context, args);
        }


        /// <summary>
        /// Checks a parent increase against the parent's pick lines. baseQty is the delta in base
        /// units and is compared with the sum of BASEQTY over every FEntity row of that material,
        /// in any warehouse.
        /// </summary>
        private bool CheckSubNum(long MaterialId, decimal baseQty)
        {
            decimal dychange = new decimal(0);
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FEntity");
            DynamicObjectCollection entryCollection = View.Model.GetEntityDataObject(entryEntity);
            EntryEntity entryEntitySub = View.BusinessInfo.GetEntryEntity("FSubstutionEntity");
            DynamicObjectCollection entryCollectionSub = View.Model.GetEntityDataObject(entryEntitySub);
            IEnumerable<DynamicObject> dycol = from s in entryCollection where System.Convert.ToInt64(s["MATERIALID_ID"]) == MaterialId select s;
            foreach (var s in dycol)
            {
                dychange += System.Convert.ToDecimal(s["BASEQTY"]);

            }
            // The comparison is strict, so a delta equal to the total is allowed. On failure the
            // method shows the message and returns false.
            if (baseQty > dychange)
            {
                View.ShowErrMessage(ResManager.LoadKDString("主物料被替代数量不可超出其关联实发数量！", "016061000002414", SubSystemType.SCM), "", MessageBoxType.Advise);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 替代料仓库可使用的数量
        /// </summary>
        /// <param name="objcol"></param>
        /// <param name="StorageId"></param>
        /// <returns></returns>
        private decimal getSubUsefullQty(DynamicObjectCollection objcol, long StorageId, long oldMaterialId)
        {
            // Free stock of a substitute in a warehouse: the sum of FBASEQTY over all stock rows
            // for the header's stock org, minus what GetdycolQty counts as committed.
            EntryEntity entryEntitySub = View.BusinessInfo.GetEntryEntity("FSubstutionEntity");
            DynamicObjectCollection entryCollectionSub = View.Model.GetEntityDataObject(entryEntitySub);
            long orgId = System.Convert.ToInt64((View.Model.GetValue("FStockOrgId") as DynamicObject)["Id"]);
            decimal FUsefullQty = new decimal(0);
            DataTable stockTable = SPPickMtrlServiceHelper.GetStkQty(Context, orgId, StorageId, oldMaterialId);
            foreach (DataRow item in stockTable.Rows)
            {
                FUsefullQty += System.Convert.ToDecimal(item["FBASEQTY"]);
            }
            // Example: stock rows of 40 and 30, with 25 on counted pick lines and 20 on
            // substitution rows, leave 70 - 45 = 25.
            return FUsefullQty - GetdycolQty(objcol, entryCollectionSub, oldMaterialId, StorageId);
        }
        #endregion
    }
}
