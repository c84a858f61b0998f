// Stand-in for the host platform: the base of list form plug-ins: the form events plus the list's
// own.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;

namespace Kingdee.BOS.Core.List.PlugIn
{
    [Serializable]
    public abstract class AbstractListPlugIn : AbstractDynamicFormPlugIn
    {
        public new IListView View { get { return base.View as IListView; } }
        public IListView ListView { get { return View; } }
        public ListModel ListModel { get { return Model as ListModel; } }

        public virtual void ListInitialize(ListInitializeEventArgs e) { }
        public virtual void ListCreateColumns(ListCreateColumnsEventArgs e) { }
        public virtual void PrepareFilterParameter(FilterArgs e) { }
        public virtual void OnGetConvertRule(GetConvertRuleEventArgs e) { }
        public virtual void OnShowConvertOpForm(ShowConvertOpFormEventArgs e) { }
        public virtual void ListRowDoubleClick(ListRowDoubleClickArgs e) { }
        public virtual void FormatCellValue(FormatCellValueArgs args) { }
        public virtual void BeforeExportData(BeforeExportDataArgs e) { }
        public virtual void OnFormatRowConditions(ListFormatConditionArgs args) { }
    }
}
