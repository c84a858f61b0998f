// Stand-in for the host platform: the model of a list form: the organisation it is isolated to.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.List
{
    public class ListModel : Kingdee.BOS.Host.HostFormModel, ITreeListModel
    {
        public ListModel(Context ctx, Kingdee.BOS.Core.Metadata.BusinessInfo info) : base(ctx, info)
        {
            IsolationOrgList = new List<long>();
        }

        public long IsolationOrgId { get; set; }
        public List<long> IsolationOrgList { get; private set; }
        /// <summary>The filter of the group chosen in the list's tree.</summary>
        public object TreeViewFilterParameter { get; private set; } = new TreeViewFilterParameter();
    }
}
