// Stand-in for the host platform: the base of form plug-ins. The host sets View and raises these
// events on it; each does nothing here.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn
{
    [Serializable]
    public abstract class AbstractDynamicFormPlugIn
    {
        public IDynamicFormView View { get; set; }
        public IDynamicFormModel Model { get { return View == null ? null : View.Model; } }
        public Context Context { get { return View == null ? null : View.Context; } }

        public virtual void PreOpenForm(PreOpenFormEventArgs e) { }
        public virtual void OnInitialize(InitializeEventArgs e) { }
        public virtual void OnSetBusinessInfo(SetBusinessInfoArgs e) { }
        public virtual void OnSetLayoutInfo(SetLayoutInfoArgs e) { }
        public virtual void OnCreateDataBinder(CreateDataBinderArgs e) { }
        public virtual void CreateNewData(BizDataEventArgs e) { }
        public virtual void AfterCreateNewData(EventArgs e) { }
        public virtual void AfterCreateModelData(EventArgs e) { }
        public virtual void OnLoad(EventArgs e) { }
        public virtual void BeforeBindData(EventArgs e) { }
        public virtual void AfterBindData(EventArgs e) { }
        public virtual void AfterUpdateViewState(EventArgs e) { }
        public virtual void OnQueryProgressValue(QueryProgressValueEventArgs e) { }
        public virtual void AfterShowForm(AfterShowFormEventArgs e) { }
        public virtual void AfterShowCustomerPage(AfterShowCustomerPageEventArgs e) { }
        public virtual void BeforeUpdateValue(BeforeUpdateValueEventArgs e) { }
        public virtual void DataChanged(DataChangedEventArgs e) { }
        public virtual void DataUpdateBeginning() { }
        public virtual void DataUpdateEnd() { }
        public virtual void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e) { }
        public virtual void ButtonClick(ButtonClickEventArgs e) { }
        public virtual void AfterButtonClick(AfterButtonClickEventArgs e) { }
        public virtual void BarItemClick(BarItemClickEventArgs e) { }
        public virtual void BeforeImportData(BeforeImportDataArgs e) { }
        public virtual void BeforeExportDataNew(BeforeExportDataNewArgs e) { }
        public virtual void VerifyImportData(VerifyImportDataArgs e) { }
        public virtual void OnBeforeWebApiOperation(AfterWebApiOperationArgs e) { }
        public virtual void OnAfterWebApiOperation(AfterWebApiOperationArgs e) { }
        public virtual void AfterBarItemClick(AfterBarItemClickEventArgs e) { }
        public virtual void ToolBarItemClick(BarItemClickEventArgs e) { }
        public virtual void AfterToolBarItemClick(AfterBarItemClickEventArgs e) { }
        public virtual void EntryBarItemClick(BarItemClickEventArgs e) { }
        public virtual void AfterEntryBarItemClick(AfterBarItemClickEventArgs e) { }
        public virtual void BeforeDoOperation(BeforeDoOperationEventArgs e) { }
        public virtual void AfterDoOperation(AfterDoOperationEventArgs e) { }
        public virtual void BeforeDoAction(BeforeDoActionEventArgs e) { }
        public virtual void AfterDoAction(AfterDoActionEventArgs e) { }
        public virtual void BeforeOperAfterSelOrg(BeforeOperAfterSelOrgArgs e) { }
        public virtual void BeforeF7Select(BeforeF7SelectEventArgs e) { }
        public virtual void AfterF7Select(AfterF7SelectEventArgs e) { }
        public virtual void AuthPermissionBeforeF7Select(AuthPermissionBeforeF7SelectEventArgs e) { }
        public virtual void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e) { }
        public virtual void BeforeFlexSelect(BeforeFlexSelectEventArgs e) { }
        public virtual void BeforeCreateNewEntryRow(BeforeCreateNewEntryEventArgs e) { }
        public virtual void AfterCreateNewEntryRow(CreateNewEntryEventArgs e) { }
        public virtual void EntryCellFocued(EntryCellFocuedEventArgs e) { }
        public virtual void BeforeDeleteRow(BeforeDeleteRowEventArgs e) { }
        public virtual void AfterDeleteRow(AfterDeleteRowEventArgs e) { }
        public virtual void AfterCopyRow(AfterCopyRowEventArgs e) { }
        public virtual void BeforeDeleteEntry(BeforeDeleteEntryEventArgs e) { }
        public virtual void AfterDeleteEntry(AfterDeleteEntryEventArgs e) { }
        public virtual void EntityRowClick(EntityRowClickEventArgs e) { }
        public virtual void EntityRowDoubleClick(EntityRowClickEventArgs e) { }
        public virtual void HeaderCellClick(EntityRowClickEventArgs e) { }
        public virtual void RowExpanding(EntityRowClickEventArgs e) { }
        public virtual void EntryButtonCellClick(EntryButtonCellClickEventArgs e) { }
        public virtual void FieldLabelClick(FieldLabelClickArgs e) { }
        public virtual void CustomEvents(CustomEventsArgs e) { }
        public virtual void TabItemSelectedChange(TabItemSelectedChangeEventArgs e) { }
        public virtual void ListViewClick(ListViewClickArgs e) { }
        public virtual void ListViewAddFavorClick(ListViewClickArgs e) { }
        public virtual void ListViewClearClick(ListViewClickArgs e) { }
        public virtual void NaviOperAction(NaviOperActionArgs e) { }
        public virtual void TreeNodeClick(TreeNodeArgs e) { }
        public virtual void TreeNodeDoubleClick(TreeNodeArgs e) { }
        public virtual void TreeLoadData(TreeLoadDataArgs e) { }
        public virtual void TreeDragDrop(TreeDragDropEventArgs e) { }
        public virtual List<TreeNode> GetTreeViewData(TreeNodeArgs treeNodeArgs) { return new List<TreeNode>(); }
        public virtual void OnPrepareNotePrintData(PreparePrintDataEventArgs e) { }
        public virtual void OnQueryDynamicColumns(QueryDynamicColumnsEventArgs e) { }
        public virtual void LanguageChanged(EventArgs e) { }
        public virtual void BeforeClosed(BeforeClosedEventArgs e) { }
        public virtual void BeforeFlexClosed(BeforeClosedEventArgs e) { }
        public virtual void Dispose() { }

        /// <summary>Calls a public method of this plug-in by name (the host's way to reach plug-in code).</summary>
        protected virtual object InvokePluginMethod(string name)
        {
            var m = GetType().GetMethod(name, Type.EmptyTypes);
            return m == null ? null : m.Invoke(this, null);
        }
    }
}
