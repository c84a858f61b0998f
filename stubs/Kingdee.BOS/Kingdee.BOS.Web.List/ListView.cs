// Stand-in for the host platform: the web list view (the host's forms are one, Kingdee.BOS.Host.HostFormView):
// its selected rows as the list view interface gives them.
using System;
using Kingdee.BOS.Core.List;

namespace Kingdee.BOS.Web.List
{
    public abstract class ListView : Kingdee.BOS.Web.DynamicForm.DynamicWebFormView
    {
        public ListSelectedRowCollection SelectedRowsInfo
        {
            get { return ((IListView)this).SelectedRowsInfo; }
        }
    }
}
