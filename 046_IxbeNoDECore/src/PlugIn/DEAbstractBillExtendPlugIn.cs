/*
 * Bill plug-in that overrides the dynamic form events and the bill events of AbstractBillPlugIn.
 * Each override calls the base method with the same arguments and adds nothing, so an instance
 * behaves like AbstractBillPlugIn. The overrides are grouped by the class that declares the event,
 * giving one place per event where behaviour can be added around the base call. It also holds
 * another bill plug-in in BillPlugIn, set by the one-argument constructor or the setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;

namespace IxbeNo.DE.Core.PlugIn
{
    internal class DEAbstractBillExtendPlugIn : AbstractBillPlugIn
    {
        #region property
        /// <summary>
        /// Another bill plug-in paired with this one. It is null unless set through the constructor
        /// or the setter.
        /// </summary>
        public AbstractBillPlugIn BillPlugIn { get; set; }
        #endregion

        #region construct
        /// <summary>
        /// Leaves BillPlugIn null, for creation without a plug-in to pair.
        /// </summary>
        public DEAbstractBillExtendPlugIn() { }

        /// <summary>
        /// Stores the given plug-in as is. A null argument is accepted and leaves the property
        /// null.
        /// </summary>
        public DEAbstractBillExtendPlugIn(AbstractBillPlugIn billPlugIn)
        {
            this.BillPlugIn = billPlugIn;
        }

        #endregion

        #region override method from DynamicFormPlugIn

        /// <summary>
        /// Each override in this region only calls base. Logic added to one should keep that call
        /// unless the base behaviour is meant to be replaced.
        /// </summary>
        public override void AfterShowCustomerPage(AfterShowCustomerPageEventArgs e)
        {
            base.AfterShowCustomerPage(e);
        }

        public override void AfterShowForm(AfterShowFormEventArgs e)
        {
            base.AfterShowForm(e);
        }

        public override void AfterCopyRow(AfterCopyRowEventArgs e)
        {
            base.AfterCopyRow(e);
        }

        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
        }

        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
        }

        public override void AfterDeleteEntry(AfterDeleteEntryEventArgs e)
        {
            base.AfterDeleteEntry(e);
        }

        public override void AfterDeleteRow(AfterDeleteRowEventArgs e)
        {
            base.AfterDeleteRow(e);
        }

        public override void BeforeDeleteEntry(BeforeDeleteEntryEventArgs e)
        {
            base.BeforeDeleteEntry(e);
        }

        public override void BeforeDeleteRow(BeforeDeleteRowEventArgs e)
        {
            base.BeforeDeleteRow(e);
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
        }

        public override void CreateNewData(BizDataEventArgs e)
        {
            base.CreateNewData(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
        }

        /// <summary>
        /// Returns the list built by the base method without touching it.
        /// </summary>
        public override List<TreeNode> GetTreeViewData(TreeNodeArgs treeNodeArgs)
        {
            return base.GetTreeViewData(treeNodeArgs);;
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void AfterButtonClick(AfterButtonClickEventArgs e)
        {
            base.AfterButtonClick(e);
        }

        public override void AfterCreateModelData(EventArgs e)
        {
            base.AfterCreateModelData(e);
        }

        public override void AfterDoAction(AfterDoActionEventArgs e)
        {
            base.AfterDoAction(e);
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
        }

        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
        }

        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {
            base.AfterF7Select(e);
        }

        public override void AfterToolBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterToolBarItemClick(e);
        }

        public override void AuthPermissionBeforeF7Select(AuthPermissionBeforeF7SelectEventArgs e)
        {
            base.AuthPermissionBeforeF7Select(e);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
        }

        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);
        }

        /// <summary>
        /// Unlike the MDI base classes, this close handler closes no embedded pages and only runs
        /// the base handler.
        /// </summary>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);
        }

        public override void BeforeDoAction(BeforeDoActionEventArgs e)
        {
            base.BeforeDoAction(e);
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }

        public override void BeforeFlexClosed(BeforeClosedEventArgs e)
        {
            base.BeforeFlexClosed(e);
        }

        public override void BeforeFlexSelect(BeforeFlexSelectEventArgs e)
        {
            base.BeforeFlexSelect(e);
        }

        public override void BeforeOperAfterSelOrg(BeforeOperAfterSelOrgArgs e)
        {
            base.BeforeOperAfterSelOrg(e);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
        }

        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);
        }

        public override void DataUpdateBeginning()
        {
            base.DataUpdateBeginning();
        }

        public override void DataUpdateEnd()
        {
            base.DataUpdateEnd();
        }

        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
        }

        /// <summary>
        /// Anything this class comes to own should be released here, and base.Dispose must still
        /// run.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        public override void EntityRowDoubleClick(EntityRowClickEventArgs e)
        {
            base.EntityRowDoubleClick(e);
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
        }

        public override void FieldLabelClick(FieldLabelClickArgs e)
        {
            base.FieldLabelClick(e);
        }

        public override void HeaderCellClick(EntityRowClickEventArgs e)
        {
            base.HeaderCellClick(e);
        }

        public override void LanguageChanged(EventArgs e)
        {
            base.LanguageChanged(e);
        }

        public override void ListViewAddFavorClick(ListViewClickArgs e)
        {
            base.ListViewAddFavorClick(e);
        }

        public override void ListViewClearClick(ListViewClickArgs e)
        {
            base.ListViewClearClick(e);
        }

        public override void ListViewClick(ListViewClickArgs e)
        {
            base.ListViewClick(e);
        }

        public override void NaviOperAction(NaviOperActionArgs e)
        {
            base.NaviOperAction(e);
        }

        public override void OnCreateDataBinder(CreateDataBinderArgs e)
        {
            base.OnCreateDataBinder(e);
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void OnSetBusinessInfo(SetBusinessInfoArgs e)
        {
            base.OnSetBusinessInfo(e);
        }

        public override void OnSetLayoutInfo(SetLayoutInfoArgs e)
        {
            base.OnSetLayoutInfo(e);
        }

        /// <summary>
        /// Unlike CoerceListView, this PreOpenForm leaves the form metadata as it is.
        /// </summary>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
        }

        /// <summary>
        /// The only protected override in the class. It returns whatever the base method returns
        /// for the given name.
        /// </summary>
        protected override object InvokePluginMethod(string name)
        {
            return base.InvokePluginMethod(name);
        }

        public override void RowExpanding(EntityRowClickEventArgs e)
        {
            base.RowExpanding(e);
        }

        public override void TabItemSelectedChange(TabItemSelectedChangeEventArgs e)
        {
            base.TabItemSelectedChange(e);
        }

        public override void ToolBarItemClick(BarItemClickEventArgs e)
        {
            base.ToolBarItemClick(e);
        }

        public override void TreeDragDrop(TreeDragDropEventArgs e)
        {
            base.TreeDragDrop(e);
        }

        public override void TreeLoadData(TreeLoadDataArgs e)
        {
            base.TreeLoadData(e);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
        }

        #endregion

        #region override method from AbstractBillPlugIn
        /// <summary>
        /// From here the overrides come from AbstractBillPlugIn itself, and likewise only call
        /// base.
        /// </summary>
        public override void OnBillInitialize(BillInitializeEventArgs e)
        {
            base.OnBillInitialize(e);
        }

        /// <summary>
        /// This and OnShowConvertOpForm take argument types from the list plug-in namespace,
        /// written out in full because that namespace is not imported.
        /// </summary>
        public override void OnGetConvertRule(Kingdee.BOS.Core.List.PlugIn.Args.GetConvertRuleEventArgs e)
        {
            base.OnGetConvertRule(e);
        }

        public override void OnShowConvertOpForm(Kingdee.BOS.Core.List.PlugIn.Args.ShowConvertOpFormEventArgs e)
        {
            base.OnShowConvertOpForm(e);
        }

        public override void AfterCopyData(CopyDataEventArgs e)
        {
            base.AfterCopyData(e);
        }

        public override void AfterLoadData(EventArgs e)
        {
            base.AfterLoadData(e);
        }


        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
        }


        public override void AfterSetStatus(AfterSetStatusEventArgs e)
        {
            base.AfterSetStatus(e);
        }

        public override void AfterSubmit(AfterSubmitEventArgs e)
        {
            base.AfterSubmit(e);
        }


        /// <summary>
        /// BeforeSave and BeforeSubmit pass their arguments to base untouched, so nothing here
        /// changes what the base handler decides from e.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
        }

        public override void BeforeSetStatus(BeforeSetStatusEventArgs e)
        {
            base.BeforeSetStatus(e);
        }

        public override void BeforeSubmit(BeforeSubmitEventArgs e)
        {
            base.BeforeSubmit(e);
        }

        public override void CopyData(CopyDataEventArgs e)
        {
            base.CopyData(e);
        }

        public override void LoadData(LoadDataEventArgs e)
        {
            base.LoadData(e);
        }

        /// <summary>
        /// SaveBillFailed also forwards e to base unchanged.
        /// </summary>
        public override void SaveBillFailed(SaveBillFailedEventArgs e)
        {
            base.SaveBillFailed(e);
        }
        #endregion
    }
}
