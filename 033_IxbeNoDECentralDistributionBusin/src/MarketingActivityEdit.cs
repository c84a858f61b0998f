/*
 * Edits a marketing activity bill with activity rows in FEntity and food details in FMAFoodDetail.
 * A row status of "B" marks a forbidden row, and SetForecolor paints such rows red. The forbid and
 * unforbid bar items are allowed only when the bill status is "C"; they write the status straight
 * to the table and then mirror it into the model. SetFMAFoodDetail locks or unlocks the detail
 * grid and its toolbar by the activity type of the relevant row, and type 2 locks them. It is
 * applied again on bind, on row click, on type change and on view-state update; on bind and
 * view-state update, only when the bill status is neither "B" nor "C".
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata.EntityElement;
using IxbeNo.Core.SCM.Args;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("营销活动管理插件")]
    public class MarketingActivityEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// 数据绑定完成
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            #region 设置关联分录 颜色
            // Colors are set on every bind so forbidden rows show red as soon as the bill loads.
            this.SetForecolor();
            #endregion
            #region #设置明细的使用状态
            string strDocumentStatus = this.Model.GetValue("FDocumentStatus").ToString();
            // For bills with status B or C, this method leaves the detail grid's enabled state as
            // it is.
            if (strDocumentStatus != "B" && strDocumentStatus != "C")
            {
                this.SetFMAFoodDetail(Convert.ToInt32(this.Model.GetValue("FActiveType")));
            }
            #endregion  

        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            string strDocumentStatus = this.Model.GetValue("FDocumentStatus").ToString();
            switch (e.BarItemKey)
            {
                case "btForbidEntry":
                    //禁用
                    if (strDocumentStatus != "C")
                    {
                        this.View.ShowErrMessage("只有审核状态才能行禁用！", "", MessageBoxType.Advise);
                        return;
                    }
                    ForbidEntry("B");
                    break;
                case "btUnForbidEntry":
                    //取消禁用
                    if (strDocumentStatus != "C")
                    {
                        this.View.ShowErrMessage("只有审核状态才能取消行禁用！", "", MessageBoxType.Advise);
                        return;
                    }
                    ForbidEntry("A");
                    break;
            }
            
            #region 设置关联分录 颜色
            // Reached only when neither status check returned early, so rows are recolored after a
            // forbid or unforbid and after any other bar item.
            this.SetForecolor();
            #endregion

        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            if (e.Field.Key == "FRowStatus")
            {
                // ForbidEntry has already written FRowStatus to the table, so clearing DataChanged
                // keeps this change from marking the bill as modified.
                this.Model.DataChanged = false;
            }
            if (e.Field.Key == "FActiveType")
            {
                int activeType = Convert.ToInt32(this.Model.GetValue("FActiveType", e.Row));
                this.SetFMAFoodDetail(activeType);
                // Switching a row to type 2 also removes the food details, which the now-locked
                // grid could no longer edit.
                if (activeType == 2)
                {
                    this.Model.DeleteEntryData("FMAFoodDetail");
                }
            }
        }

        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
            string upperKey = e.Key.ToUpper();
            string key;
            if ((key = upperKey) != null)
            {
                // Only clicks on FEntity rows matter: the detail grid follows the activity type of
                // the clicked row.
                if (!(key == "FENTITY"))
                {
                    return;
                }
                this.SetFMAFoodDetail(Convert.ToInt32(this.Model.GetValue("FActiveType", e.Row)));
            }
        }

        /// <summary>
        /// 界面状态改变后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterUpdateViewState(EventArgs e)
        {
            base.AfterUpdateViewState(e);
            #region #设置明细的单行是否可编辑
            string strDocumentStatus = this.Model.GetValue("FDocumentStatus").ToString();
            if (strDocumentStatus != "B" && strDocumentStatus != "C")
            {
                EntryEntity promEntity = View.BusinessInfo.GetEntryEntity("FEntity");
                // The focused FEntity row supplies the activity type that decides whether the
                // detail grid is editable.
                int rowNow = View.GetControl<EntryGrid>(promEntity.Key).GetFocusRowIndex();
                this.SetFMAFoodDetail(Convert.ToInt32(this.Model.GetValue("FActiveType", rowNow)));
            }
            #endregion
        }

        #region 私有

        #region 设置明细 统一管理
        /// <summary>
        /// 设置明细 统一管理
        /// </summary>
        /// <param name="activeType"></param>
        private void SetFMAFoodDetail(int activeType)
        {
            // 全部活动
            if (activeType == 2)
            {
                View.StyleManager.SetEnabled("FMAFoodDetail", "", false);
                View.GetBarItem("FMAFoodDetail", "btNewEntrySub").Enabled = false;
                View.GetBarItem("FMAFoodDetail", "btDeleteEntrySub").Enabled = false;
                View.GetBarItem("FMAFoodDetail", "btInsertEntrySub").Enabled = false;
                View.GetBarItem("FMAFoodDetail", "tbBatchFill").Enabled = false;
            }
            else
            {
                View.StyleManager.SetEnabled("FMAFoodDetail", "", true);
                View.GetBarItem("FMAFoodDetail", "btNewEntrySub").Enabled = true;
                View.GetBarItem("FMAFoodDetail", "btDeleteEntrySub").Enabled = true;
                View.GetBarItem("FMAFoodDetail", "btInsertEntrySub").Enabled = true;
                View.GetBarItem("FMAFoodDetail", "tbBatchFill").Enabled = true;
            }
        }
        #endregion


        #region 禁用 
        /// <summary>
        /// 禁用
        /// </summary>
        private void ForbidEntry(string state)
        {
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FEntity");
            // Indexes of the rows selected in the grid, which may arrive unsorted.
            int[] checkedRows = View.GetControl<EntryGrid>(entryEntity.Key).GetSelectedRows();
            if (checkedRows.Count() < 0)
            {
                return;
            }
            // Sorted so FirstOrDefault gives the smallest index. If that index lies past the last
            // data row (for example index 5 with 5 rows), nothing changes. With no selection it is
            // 0, which returns here when there are no rows and otherwise leads to an empty id list
            // below.
            List<int> checkRows = checkedRows.OrderBy(i => i).ToList();
            DynamicObjectCollection dyObjCol = this.Model.GetEntityDataObject(entryEntity);
            if (checkRows.FirstOrDefault() + 1 > dyObjCol.Count)
            {
                return;
            }

            List<DynamicObject> dyObjColEntryRow = new List<DynamicObject>();
            foreach (int rowIndex in checkRows)
            {
                dyObjColEntryRow.Add(dyObjCol[rowIndex]);
            }
            // Each selected row's Id property is read, with 0L passed as the default.
            List<long> entryIds = dyObjColEntryRow.Select(m => CommonExpand.GetDynamicObjectItemValue<long>(m, "Id", 0L)).ToList();
            if (entryIds.Count == 0)
            {
                return;
            }
            // For example, ids 101 and 102 become "101,102" for the IN list.
            string entryIdsJoinStr = string.Join(",", entryIds.ToArray());
            // The status is updated in T_TALNOVEL_MarketingActivityEntry at once, outside a save. It is
            // then mirrored into the model so the grid matches the table.
            DBUtils.Execute(this.Context, string.Format("update T_TALNOVEL_MarketingActivityEntry set {0}='{1}' where {2} in ({3})", "FRowStatus", state, "FEntryID", entryIdsJoinStr));
            foreach (int rowIndex in checkRows)
            {
                // Setting the same indexes in the model raises DataChanged for FRowStatus, which
                // resets the modified flag.
                this.Model.SetValue("FRowStatus", state, rowIndex);
            }
        }
        #endregion


        #region  行是否禁用    设置字体颜色
        /// <summary>
        /// 行是否禁用    设置字体颜色
        /// </summary>
        private void SetForecolor()
        {
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FEntity");//获取实体
            DynamicObjectCollection dyObjCol = this.Model.GetEntityDataObject(entryEntity);//获取集合
            // Each row is recolored on every call, red for status "B" and black otherwise, so a
            // row that is no longer forbidden turns black again.
            string Forecolor = "#000000";
            for (int i = 0; i < dyObjCol.Count; i++)
            {
                if (CommonExpand.GetDynamicObjectItemValue<string>(dyObjCol[i], "FRowStatus", null) == "B")
                {
                    Forecolor = "#FF0000";
                }
                else
                {
                    Forecolor = "#000000";
                }
                // The color is applied to every field of the entity, so the whole row changes
                // color.
                foreach (var item in entryEntity.Fields)
                {
                    View.GetControl<EntryGrid>(entryEntity.Key).SetForecolor(item.Key, Forecolor, i);
                }
            }
        }
        #endregion
        #endregion
    }
}
