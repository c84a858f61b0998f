// Stand-in for the host platform: the web form view the host's forms are (Kingdee.BOS.Host.HostFormView):
// the nodes of a tree control under a node.
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Web.DynamicForm
{
    public abstract class DynamicWebFormView
    {
        public abstract List<TreeNode> GetTreeViewData(string key, string parentId);
    }
}
