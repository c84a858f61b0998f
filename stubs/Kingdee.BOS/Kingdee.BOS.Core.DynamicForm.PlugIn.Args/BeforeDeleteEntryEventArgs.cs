// Stand-in for the host platform: raised before an entry's rows are deleted.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeDeleteEntryEventArgs : CancelEventArgs
    {
        public BeforeDeleteEntryEventArgs(string entityKey)
        {
            EntityKey = entityKey;
        }

        public string EntityKey { get; set; }
    }
}
