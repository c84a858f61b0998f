// Stand-in for the host platform: which rows' business flow instances to load.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.ServiceArgs
{
    public class LoadInstancesByEntityIdArgs
    {
        public LoadInstancesByEntityIdArgs(string formId, string entityKey, long[] entityIds)
        {
            FormId = formId;
            EntityKey = entityKey;
            EntityIds = entityIds;
        }

        public string FormId { get; set; }
        public string EntityKey { get; set; }
        public long[] EntityIds { get; set; }
    }
}
