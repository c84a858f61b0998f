/*
 * Runs the material mapping bill form, whose entry grid holds two kinds of rows: mapping type "1"
 * rows (virtual materials) and type "2" rows (general materials) that point to a parent row by
 * storing its ROWID in PARENTROWID. The "set mapping" toolbar button opens a modal material list,
 * and each selected material is inserted as a type "2" child row directly below the chosen type
 * "1" row. The lookup filter (BeforeF7Select) and the value check (BeforeUpdateValue) use the same
 * peer sets: all type "1" rows, or the type "2" rows under the same parent. Deleting a parent that
 * still has children is cancelled, and the priority field is enabled only on type "2" rows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Business;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [System.ComponentModel.DisplayName("物料关系映射表表单插件")]
    public class MaterielMappingEdit : AbstractBillPlugIn
    {
        #region Properties
        private static readonly string KEY_MappingEntity = "FTreeEntity";
        /// <summary>
        /// 虚拟物料
        /// </summary>
        private static readonly string CANORDERONLY_MATERIAL = "1";
        /// <summary>
        /// 通用物料
        /// </summary>
        private static readonly string GENERAL_MATERIAL = "2";
        #endregion

        #region BillForm PlugIn
        /// <summary>
        /// Gives each new row a fresh GUID in FRowId, which child rows later copy into FPARENTROWID
        /// to link back to it, then disables its priority editor if the row is type "1".
        /// </summary>
        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            this.Model.SetValue("FRowId", Guid.NewGuid().ToString(), e.Row);
            LockPriorityEditStatus(e.Row);
        }

        /// <summary>
        /// Re-evaluates the priority editor on every row once data is bound, so loaded rows get the
        /// same lock as rows added later.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            LockPriorityEditStatus();
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);

            // Only these two bar item keys get extra handling; any other key passes through
            // unchanged.
            switch (e.BarItemKey)
            {
                case "tbSetMapping":
                    SetMappint(e);
                    break;
                case "tbDeleteEntry":
                    ValidateDelete(e);
                    break;
            }
        }

        /// <summary>
        /// Called before the grid's delete runs, and setting e.Cancel stops it. The delete is
        /// blocked only when the selected row is type "1", has a non-blank ROWID, and at least one
        /// row carries that id as its PARENTROWID. General rows and childless parents delete
        /// normally.
        /// </summary>
        private void ValidateDelete(BarItemClickEventArgs e)
        {
            int selectRow = this.Model.GetEntryCurrentRowIndex(KEY_MappingEntity);
            // An index below zero means no current row, so the method returns without setting
            // e.Cancel.
            if (selectRow < 0)
            {
                this.View.ShowNotificationMessage("请选择需要删除的分录行！");
                return;
            }

            var entryEntity = this.View.BusinessInfo.GetEntryEntity(KEY_MappingEntity);
            var curRowData = this.Model.GetEntityDataObject(entryEntity, selectRow);
            // 获取父rowId
            string parentRowId = Convert.ToString(curRowData["ROWID"]);

            var entryData = this.Model.GetEntityDataObject(entryEntity);
            // 如果删除VIR物料，并且唯一映射关系行，则不允许删除
            if (!string.IsNullOrWhiteSpace(parentRowId) &&
                Convert.ToString(curRowData["MappingType"]) == CANORDERONLY_MATERIAL)
            {
                // The comparison ignores case, and Convert.ToString turns a null PARENTROWID into
                // an empty string, so rows without a parent never match a non-blank id.
                if (entryData.Any(p => Convert.ToString(p["PARENTROWID"]).Equals(parentRowId, StringComparison.OrdinalIgnoreCase)))
                {
                    e.Cancel = true;
                    this.View.ShowWarnningMessage("该虚拟物料设置了映射关系，请先删除映射物料！");
                }
            }
        }

        /// <summary>
        /// Narrows the material lookup only for FMaterialId. Type "1" rows see only materials with
        /// FCANORDERONLY='1'. All other rows see materials with FCANORDERONLY&lt;&gt;'1' and
        /// FCANORDER='1'.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            if (e.FieldKey.Equals("FMaterialId", StringComparison.OrdinalIgnoreCase))
            {
                var entity = this.Model.BillBusinessInfo.GetEntity(KEY_MappingEntity);
                var entryData = this.Model.GetEntityDataObject(entity);
                //表单界面执行

                // 获取当前映射类型
                if (Convert.ToString(this.Model.GetValue("FMappingType", e.Row)) ==
                    CANORDERONLY_MATERIAL)
                {
                    // The condition is prefixed with "and" only when a filter already exists: an
                    // empty filter becomes " FCANORDERONLY='1' ", while an existing filter X
                    // becomes "X and FCANORDERONLY='1' ".
                    e.ListFilterParameter.Filter += string.IsNullOrEmpty(e.ListFilterParameter.Filter) == true ? " FCANORDERONLY='1' " : " and FCANORDERONLY='1' ";
                    // Passes every type "1" row, their MaterialId property and the list's
                    // FMATERIALID field, so the comparison runs against all virtual rows in the
                    // grid.
                    BillUtils.FilterExistingItem(
                        entryData.Where(
                            p => ((Object) p["MappingType"]).ToString() == CANORDERONLY_MATERIAL).ToArray(),
                        "MaterialId",
                        "FMATERIALID",
                        e);
                }
                else
                {
                    e.ListFilterParameter.Filter += string.IsNullOrEmpty(e.ListFilterParameter.Filter) == true ? " FCANORDERONLY<>'1' AND FCANORDER='1' " : " and FCANORDERONLY<>'1' AND FCANORDER='1'";

                    // The peer set is the general rows that share the current row's FPARENTROWID,
                    // so the same general material can still be chosen under a different parent.
                    BillUtils.FilterExistingItem(
                        entryData.Where(
                            p =>
                                ((Object) p["MappingType"]).ToString() == GENERAL_MATERIAL &&
                                Convert.ToString(p["PARENTROWID"]) ==
                                Convert.ToString(this.Model.GetValue("FPARENTROWID", e.Row))).ToArray(),
                        "MaterialId",
                        "FMATERIALID",
                        e);
                }
            }
        }

        /// <summary>
        /// Applies the same two peer sets as BeforeF7Select when FMaterialId is about to change,
        /// and cancels the change when BillUtils.HasExistingItem returns true for that set.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            if (e.Key.Equals("FMaterialId", StringComparison.OrdinalIgnoreCase))
            {
                var entity = this.Model.BillBusinessInfo.GetEntity(KEY_MappingEntity);
                var entryData = this.Model.GetEntityDataObject(entity);
                //表单界面执行
                // 获取当前映射类型
                if (Convert.ToString(this.Model.GetValue("FMappingType", e.Row)) ==
                    CANORDERONLY_MATERIAL)
                {
                    if (BillUtils.HasExistingItem(
                        entryData.Where(
                            p => ((Object) p["MappingType"]).ToString() == CANORDERONLY_MATERIAL).ToArray(),
                        "MaterialId",
                        e))
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    if (BillUtils.HasExistingItem(
                        entryData.Where(
                            p =>
                                ((Object) p["MappingType"]).ToString() == GENERAL_MATERIAL &&
                                Convert.ToString(p["PARENTROWID"]) ==
                                Convert.ToString(this.Model.GetValue("FPARENTROWID", e.Row))).ToArray(),
                        "MaterialId",
                        e))
                    {
                        e.Cancel = true;
                    }
                }
                
            }
        }

        /// <summary>
        /// 是否可设置映射
        /// </summary>
        /// <param name="currentRowData"></param>
        /// <returns></returns>
        private bool CanSetMappint(DynamicObject currentRowData)
        {
            // Without a use organization the method returns false without any message. The caller
            // cancels, and the later cast of FUseOrgId is only reached when this check has passed.
            if (this.Model.GetValue("FUseOrgId") == null)
            {
                return false;
                
            }
            // General rows can't act as parents, which keeps the mapping to a single level below a
            // virtual row.
            if (((Object) currentRowData["MappingType"]).ToString().Equals(GENERAL_MATERIAL, StringComparison.OrdinalIgnoreCase))
            {
                this.View.ShowNotificationMessage("该分录不允许进行映射设置！");
                return false;
            }
            if (currentRowData["MaterialId"] == null)
            {
                this.View.ShowNotificationMessage("未选中有效物料，不允许进行映射设置！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates the current row, then opens the material list as a modal lookup. The selection
        /// is handled in a callback, so DoSetMappint runs only after the dialog closes.
        /// </summary>
        private void SetMappint(BarItemClickEventArgs e)
        {
            int selectRowIndex = this.Model.GetEntryCurrentRowIndex(KEY_MappingEntity);
            if (selectRowIndex < 0)
            {
                this.View.ShowNotificationMessage("请选择需要设置映射的分录行！");
                e.Cancel = true;
                return;
            }

            var entryEntity = this.View.BusinessInfo.GetEntryEntity(KEY_MappingEntity);
            var curRowData = this.Model.GetEntityDataObject(entryEntity, selectRowIndex);

            if (!this.CanSetMappint(curRowData))
            {
                e.Cancel = true;
                return;
            }

            ListShowParameter listParam = new ListShowParameter();
            listParam.OpenStyle.ShowType = ShowType.Modal;
            listParam.FormId = "BD_MATERIAL";
            listParam.ParentPageId = this.View.PageId;
            // Appends the parent's existing children as an exclusion: with children holding
            // material ids 101 and 102, the filter becomes "FCANORDERONLY<>'1' AND FCANORDER='1'
            // AND FMATERIALID NOT IN (101,102) ".
            listParam.ListFilterParameter.Filter += string.Format("FCANORDERONLY<>'1' AND FCANORDER='1' {0} ", this.GetFilterExistingString(entryEntity, curRowData));
            listParam.IsLookUp = true;
            listParam.UseOrgId = Convert.ToInt64((this.Model.GetValue("FUseOrgId") as DynamicObject)["Id"]);

            // selectRowIndex is captured before the dialog opens. If the dialog closes without a
            // selection, ReturnData is not a ListSelectedRowCollection and nothing is inserted.
            this.View.ShowForm(listParam, result =>
            {
                if (result.ReturnData is ListSelectedRowCollection)
                {
                    this.DoSetMappint(selectRowIndex, result.ReturnData as ListSelectedRowCollection);
                }
            });
        }

        /// <summary>
        /// 过滤以存在的通用物料
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="currentRowData"></param>
        /// <returns></returns>
        private string GetFilterExistingString(EntryEntity entity, DynamicObject currentRowData)
        {
            // Returns an empty string when the row has no general children, leaving the caller's
            // filter with only the base conditions.
            string result = string.Empty;
            var entryData = this.Model.GetEntityDataObject(entity);
            string rowId = Convert.ToString(currentRowData["ROWID"]);
            // 获取已添加的通用物料
            string[] existMatIds =
                entryData.Where(
                    p =>
                        p["MaterialId"] != null && ((Object) p["MappingType"]).ToString() == GENERAL_MATERIAL &&
                        Convert.ToString(p["PARENTROWID"]) == rowId).ToArray().Select(
                            p => ((Object) p["MaterialId_Id"]).ToString()).ToArray();
            if (existMatIds.Length > 0)
            {
                result = string.Format("AND FMATERIALID NOT IN ({0})", string.Join(",", existMatIds));
            }
            return result;
        }

        /// <summary>
        /// Re-reads the parent row by its index to get its ROWID. A null or empty selection returns
        /// before any row is inserted.
        /// </summary>
        private void DoSetMappint(int rowIndex, ListSelectedRowCollection childRowDatas)
        {
            var entryEntity = this.View.BusinessInfo.GetEntryEntity(KEY_MappingEntity);
            var curRowData = this.Model.GetEntityDataObject(entryEntity, rowIndex);
            string rowId = Convert.ToString(curRowData["ROWID"]);
            if (childRowDatas == null || childRowDatas.Count == 0)
            {
                return;
            }
            // Inserts rows in selection order directly below the parent. For example, with the
            // parent at index 3 and two selections, the new rows land at 4 and 5, and the row that
            // was at 4 moves to 6.
            int insertRow = rowIndex + 1;
            foreach (var item in childRowDatas)
            {
                this.Model.InsertEntryRow(KEY_MappingEntity, insertRow);
                // Stores the parent's ROWID as the link that ValidateDelete, the lookup filters
                // and GetFilterExistingString all match on.
                this.Model.SetValue("FPARENTROWID", rowId, insertRow);
                this.Model.SetValue("FMappingType", GENERAL_MATERIAL, insertRow);
                this.Model.SetValue("FMaterialId", Convert.ToInt64(item.PrimaryKeyValue), insertRow);
                insertRow += 1;
            }
            // Refreshes the grid and then re-locks priority on every row, because the insert
            // shifted row indexes.
            this.View.UpdateView(KEY_MappingEntity);
            this.LockPriorityEditStatus();
        }

        /// <summary>
        /// 锁定分录优先级输入状态
        /// 说明：通用物料行才可编辑优先级
        /// </summary>
        private void LockPriorityEditStatus()
        {
            // Enables FPriority only where the mapping type is "2". Rows with type "1" or an empty
            // type are disabled.
            int rowCount = this.Model.GetEntryRowCount(KEY_MappingEntity);
            for (int i = 0; i < rowCount; i++)
            {
                this.View.GetFieldEditor("FPriority", i).Enabled = Convert.ToString(this.Model.GetValue("FMappingType", i)) == GENERAL_MATERIAL;
            }
        }

        /// <summary>
        /// 锁定分录优先级输入状态
        /// 说明：通用物料行才可编辑优先级
        /// </summary>
        private void LockPriorityEditStatus(int row)
        {
            // Unlike the all-rows version, this overload only ever disables the editor, for type
            // "1" rows. Any other row keeps its current state.
            string mappingType = Convert.ToString(this.Model.GetValue("FMappingType", row));
            if (mappingType == CANORDERONLY_MATERIAL)
            {
                // 锁定虚拟物料行优先级
                this.View.GetFieldEditor("FPriority", row).Enabled = false;
            }
        }
        #endregion
    }
}
