// Stand-in for the host platform: a list form as a plug-in sees it.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.List
{
    public interface IListView : IAbstractListView
    {
        Kingdee.BOS.Core.Metadata.LayoutInfo BillLayoutInfo { get; }
    ListSelectedRowCollection CanDealWithRows { get; }
    ListSelectedRow CurrentSelectedRowInfo { get; }
    ListSelectedRowCollection CurrentPageRowsInfo { get; }
    void Refresh();
    /// <summary>Reads the list's rows again with its current filter.</summary>
    void RefreshByFilter();
    /// <summary>Clicks a main bar item as the user would.</summary>
    void MainBarItemClick(string key);
    }
}
