/*
 * Bill plugin for a material entry FEntity in which each material row holds a FSubEntity of
 * stores. The store lookup leaves out stores already used in other sub rows. Two entry toolbar
 * buttons call shared helpers that apply the current row's stores to other material rows or remove
 * them from those rows. FEntity is refreshed after the approve actions. Before saving, it removes
 * sub rows that have no store, then cancels the save if a material row has no stores or an
 * execution date before today.
 */
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper.SpecialService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    #region MaterialRack
    /// <summary>
    /// 物料上下架申请单单据插件
    /// </summary>
    [Description("物料上下架申请单单据插件")]
    public class MaterialRackEdit : AbstractCYBillPlugIn
    {
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // For FSTORE, e.Row is the sub-entry row index; its exclusion filter is ANDed onto any
            // existing list filter.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FSTORE":
                    {
                        e.ListFilterParameter.Filter = this.SqlAppendAnd(e.ListFilterParameter.Filter, GetFoodFilter(e.Row));
                    }
                    break;
            }
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                // The grid is refreshed after both approve actions so that row changes are shown.
                case "TBAPPROVE":
                case "TBSPLITAPPROVE":
                    this.View.UpdateView("FEntity");
                    break;
            }
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBBATCHADD":
                    {
                        // The arguments are the parent and child entry keys, the store field key
                        // and ORM name, the material field key and ORM name, the field type, no
                        // combo map, and a message template whose {0} holds a row.
                        PolicyToMoreEntrysServiceHelper.ShareStoreToMoreParentEntry(this.Context, this.View, "FEntity", "FSubEntity",
                            "FStore", "Store", "FMaterialId", "MaterialId", "BaseDataField", null, "将行【{0}】的所选组织应用到物料行：");
                    }
                    break;
                case "TBBATCHDELETE":
                    {
                        PolicyToMoreEntrysServiceHelper.BatchDeleteStore(this.Context, this.View, "FEntity", "FSubEntity",
                        "FStore", "Store", "FMaterialId", "MaterialId", "BaseDataField", null, "将行【{0}】的所选组织从下列物料行中删除：");
                    }
                    break;
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            // Blank store rows are removed first, so a material row with only blank sub rows
            // counts as having no stores in the next check.
            RemoveNullSubRows();

            var materialEntry = (DynamicObjectCollection)Model.DataObject["FEntity"];

            // Only rows with a material chosen are checked; their seq values are gathered for the
            // message.
            var errMaterialList = materialEntry.Where(p => CommonExpand.GetDynamicValue<DynamicObject>(p, "MaterialId") != null && CommonExpand.GetDynamicValue<DynamicObjectCollection>(p, "FSubEntity").Count == 0)
                .Select(s => CommonExpand.GetDynamicValue<string>(s, "seq")).ToList();
            if (errMaterialList.Count > 0)
            {
                e.Cancel = true;
                this.View.ShowErrMessage($"行【{string.Join("】【", errMaterialList)}】所在物料待执行门店为空，不可保存！");
                return;
            }

            // The date is formatted and parsed back to drop the time, so a date equal to today
            // passes and only earlier dates block the save.
            var errorDateList = materialEntry.Where(x => Convert.ToDateTime(Convert.ToDateTime(CommonExpand.GetDynamicValue<string>(x, "FExecuteDate")).ToString("yyyy-MM-dd")) < DateTime.Today).Select(s => CommonExpand.GetDynamicValue<string>(s, "seq")).ToList();
            if (errorDateList.Count > 0)
            {
                e.Cancel = true;
                this.View.ShowErrMessage($"行【{string.Join("】【", errorDateList)}】字段‘执行日期’小于当前日期，不可保存！");
                return;
            }

        }
        #region 方法
        /// <summary>
        /// 校验选中行是否有"审核"或"在执行中"的单据行
        /// </summary>
        private bool FoundStatusEntry(string ormKey, List<int> selRows, string status, ref string msg)
        {
            var materialEntry = View.Model.DataObject["FEntity"] as DynamicObjectCollection;
            // selRows are 0-based indexes into FEntity. Matching rows are shown one-based; for
            // example, indexes 0 and 2 fill {0} with "1】,【3".
            var found = selRows.Where(p => CommonExpand.GetDynamicValue<string>(materialEntry[p], ormKey) == status).ToList();
            var result = found.Count > 0;
            if (result)
            {
                var errorRows = found.Select(p => p + 1).ToList();
                msg = string.Format(msg, string.Join("】,【", errorRows));
            }
            return result;
        }
        /// <summary>
        /// 行取消
        /// </summary>
        /// <param name="selRows"></param>
        private void CancelRows(List<int> selRows)
        {
            // Sets the row cancel status to "B" on each given row index; UnCancelRows sets "A" the
            // same way.
            selRows.ForEach(p =>
            {
                View.Model.SetValue("FRowCancelStatus", "B", p);
            });
        }
        /// <summary>
        /// 行反取消
        /// </summary>
        /// <param name="selRows"></param>
        private void UnCancelRows(List<int> selRows)
        {
            selRows.ForEach(p =>
            {
                View.Model.SetValue("FRowCancelStatus", "A", p);
            });
        }

        /// <summary>
        /// 删除多门店子行中为空的子行
        /// </summary>
        private void RemoveNullSubRows()
        {
            var materialEntry = (DynamicObjectCollection)Model.DataObject["FEntity"];
            foreach (var item in materialEntry)
            {
                var entity = CommonExpand.GetDynamicValue<DynamicObjectCollection>(item, "FSubEntity");
                var subRowCount = entity.Count();
                if (subRowCount > 0)
                {
                    // The loop runs backward so that RemoveAt does not shift rows that have not
                    // been visited yet.
                    for (int i = subRowCount - 1; i >= 0; i--)
                    {
                        var subRow = entity[i];
                        if (subRow["Store"] == null)
                        {
                            entity.RemoveAt(i);
                        }
                    }
                }
            }
        }

        private string GetFoodFilter(int subRowIndex)
        {
            // Sub-entry seq is 1-based, so index 0 maps to seq 1. The row being edited is excluded
            // so that its own store stays selectable.
            int subRowSeq = subRowIndex + 1;
            EntryEntity entity = View.BusinessInfo.GetEntryEntity("FSubEntity");
            DynamicObjectCollection collection = View.Model.GetEntityDataObject(entity);
            List<string> selectList = new List<string>();
            // Store_Id 0 means no store, so those rows are skipped; the ids are gathered as
            // strings for the SQL list.
            selectList = collection.Where(p => Convert.ToInt32(p["seq"]) != subRowSeq && CommonExpand.GetDynamicValue<long>(p, "Store_Id") != 0).Select(x => CommonExpand.GetDynamicValue<string>(x, "Store_Id")).ToList();
            if (!selectList.Any())
            {
                return string.Empty;
            }
            // For example, ids 101 and 102 give " FOrgId NOT IN (101,102)".
            return $" FOrgId NOT IN ({string.Join(",", selectList)})";
        }

        private string SqlAppendAnd(string filter, string strMaterialId)
        {
            // An empty condition leaves the filter unchanged; otherwise it is joined with " And ",
            // or it becomes the whole filter when the existing filter is empty.
            if (strMaterialId.Length == 0)
            {
                return filter;
            }
            if (!ObjectUtils.IsNullOrEmpty(filter))
            {
                filter = filter + " And " + strMaterialId;
            }
            else
            {
                filter = strMaterialId;
            }
            return filter;
        }
        #endregion
    }
    #endregion
}
