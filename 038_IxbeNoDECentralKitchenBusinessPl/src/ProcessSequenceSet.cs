/*
 * Edits a processing sequence setting that pairs a header material with one of its BOMs and lists
 * the parent and child materials in the FEntity grid. Choosing a material looks up a BOM in
 * T_ENG_BOM and sets FBOMID. Choosing a BOM rebuilds the grid from T_ENG_BOMCHILD with the parent
 * material as the first row. The BOM picker is filtered to the header material and allows a single
 * selection. Deleting grid rows is cancelled when any selected row holds the header material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("加工顺序设置编辑插件")]
    public class ProcessSequenceSet : AbstractCYBillPlugIn
    {
        /// <summary>
        /// F7选择前事件
        /// </summary>
        /// <param name="e">事件</param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Starts from the list's current filter; the FBOMID case replaces this with a material
            // condition, which is then appended to the existing filter.
            string filter = e.ListFilterParameter.Filter;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBOMID":
                    object objMaterialId = this.View.Model.GetValue("FMaterialID");
                    // With no header material the BOM list is filtered on material id 0; otherwise
                    // it is filtered on the material's Id, for example Id 5 gives "
                    // FMATERIALID=5".
                    if (objMaterialId == null)
                        filter = string.Format(" FMATERIALID={0}", 0);
                    else
                        filter = string.Format(" FMATERIALID={0}", (objMaterialId as DynamicObject)["Id"]);
                    //不允许多选
                    e.DynamicFormShowParameter.MultiSelect = false;
                    break;
                default:
                    break;
            }

            // AND is added only when a filter already exists, so an empty list filter becomes just
            // the new condition.
            if (!string.IsNullOrWhiteSpace(filter)) 
            {
                e.ListFilterParameter.Filter = e.ListFilterParameter.Filter 
                    + (string.IsNullOrWhiteSpace(e.ListFilterParameter.Filter) ? "" : " AND ")
                    + filter;            
            }
            
        }
        /// <summary>
        /// 数据发生变化后
        /// </summary>
        /// <param name="e">事件</param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FMATERIALID":
                    //当物料编码发生变化时，默认得到启用的BOM
                    if (this.View.Model.GetValue("FMaterialID") is DynamicObject objMaterial)
                    {
                        var materialId = Convert.ToInt64(objMaterial["Id"]);
                        // A material change picks a default BOM for that material and writes it to
                        // FBOMID.
                        long BomId = GetBomID(materialId);
                        this.View.Model.SetValue("FBOMID", BomId);
                    }
                    break;
                // A BOM change refreshes the grid only when a header material is set.
                case "FBOMID":
                    //当BOM完整编码发生变化时，更新物料清单页面物料和bom信息
                    if (this.View.Model.GetValue("FMaterialID") is DynamicObject objMaterial2) 
                    {
                        //物料编码
                        var materialId = Convert.ToInt64(objMaterial2["Id"]);
                        //BOM完整编码
                        if (this.View.Model.GetValue("FBOMID") is DynamicObject objBOM)
                        {
                            // A selected BOM rebuilds the grid, and a cleared BOM empties it.
                            var bomId = Convert.ToInt64(objBOM["Id"]);
                            //以物料编码加对应bom的物料编码，设置明细内容
                            FillMaterialEntity(bomId, materialId);
                        }
                        else 
                        {
                            this.View.Model.DeleteEntryData("FEntity");
                        }
                        break;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 获取BOM编码，ID
        /// </summary>
        /// <param name="MaterialId">物料ID</param>
        /// <returns>BomID</returns>
        private long GetBomID(long MaterialId) 
        {
            // Picks one BOM for the material among rows with document status 'C' and forbid status
            // 'A', taking the highest FNUMBER in descending order.
            string querySql = string.Format("SELECT TOP 1 FID FROM T_ENG_BOM WHERE FDocumentStatus='C' AND FFORBIDSTATUS='A' AND FMaterialId = {0} ORDER BY FNUMBER DESC ", MaterialId);
            return DBUtils.ExecuteScalar<long>(this.Context, querySql);
        }
        /// <summary>
        /// 根据物料ID，BOMID填充明细物料清单
        /// </summary>
        /// <param name="bomId">BOMID</param>
        /// <param name="MaterialId">物料ID</param>
        private void FillMaterialEntity(long bomId, long MaterialId) 
        {
            // The grid is cleared first, so a BOM with no child rows leaves it empty.
            this.View.Model.DeleteEntryData("FEntity");
            string querySql = string.Format("SELECT FMaterialID FROM T_ENG_BOMCHILD WHERE FID = {0} ", bomId);
            DynamicObjectCollection detailMaterial = DBUtils.ExecuteDynamicObject(this.Context, querySql);
            if (detailMaterial == null || detailMaterial.Count == 0) 
            {
                return;
            }
            //保持物料编码所在行为第一行
            this.View.Model.CreateNewEntryRow("FEntity");
            this.Model.SetValue("Fseq", 1, 0);
            this.Model.SetValue("FBOMMaterialID", MaterialId, 0);
            this.Model.SetValue("FMaterialType", 1, 0);
            // Children fill rows 1 onward with type 2, so a BOM with three children gives rows 0
            // to 3 with Fseq 1 to 4.
            int i = 1;
            foreach (DynamicObject item in detailMaterial)
            {
                this.Model.CreateNewEntryRow("FEntity");
                this.Model.SetValue("Fseq", i + 1, i);
                this.Model.SetValue("FBOMMaterialID", item["FMaterialID"], i);
                this.Model.SetValue("FMaterialType", 2, i);
                i++;
            }
            // The grid is refreshed once, after all rows are set.
            this.View.UpdateView("FEntity");
        }
        /// <summary>
        /// 删除物料信息，限制父项编码不能删除
        /// member为FMaterialID
        /// </summary>
        /// <param name="e">订阅事件参数</param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);

            // Only the delete button of the FEntity grid is checked.
            if (StringUtils.EqualsIgnoreCase(e.ParentKey, "FEntity") && e.BarItemKey == "btDeleteEntry") 
            {
                var entryEntity = this.View.BusinessInfo.GetEntryEntity("FEntity");
                //选择的行
                int[] selectRows = this.View.GetControl<EntryGrid>(entryEntity.Key).GetSelectedRows();

                //行数小于0，不做处理
                if (selectRows.Count() < 0)
                    return;
                //排序
                List<int> selectRowList = selectRows.OrderBy((i) =>
                {
                    return i;
                }).ToList();

                //明细集合
                DynamicObjectCollection objColl = this.View.Model.GetEntityDataObject(entryEntity);

                // If even the lowest selected index is past the last row, nothing is checked.
                if ((selectRowList.FirstOrDefault() + 1) > objColl.Count)
                    return;

                List<DynamicObject> selectDataObj = new List<DynamicObject>();
                foreach (var index in selectRowList)
                {
                    //选择行的DynamicObject集合
                    selectDataObj.Add(objColl[index]);
                }

                // Without a header material there is no parent to protect, and the delete goes
                // ahead.
                var materialObj = this.View.Model.GetValue("FMaterialID") as DynamicObject;//物料
                if (materialObj == null)
                    return;
                var materialId = Convert.ToInt64(materialObj["Id"]);// id
                foreach (var item in selectDataObj)
                {
                    if (item["FMaterialID"] != null)
                    {
                        // Example: with header material Id 100, a selected row holding material
                        // 100 shows the error and cancels the whole delete, including the other
                        // selected rows.
                        if (Convert.ToInt64(item["FMaterialID_Id"]) == materialId) //父项编码不能删除
                        {
                            this.View.ShowErrMessage("物料明细中的父项编码不能删除！");
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
        }
    }
}
