// Stand-in for the host platform: what every list view shares: its selected rows.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.List
{
    public interface IAbstractListView : IDynamicFormView
    {
        ListSelectedRowCollection SelectedRowsInfo { get; }
    }
}
