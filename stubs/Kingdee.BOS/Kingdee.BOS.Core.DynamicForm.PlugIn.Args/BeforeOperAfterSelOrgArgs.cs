// Stand-in for the host platform: raised before an operation after an organisation was chosen.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeOperAfterSelOrgArgs : CancelEventArgs
    {
        public BeforeOperAfterSelOrgArgs(string operation)
        {
            Operation = operation;
        }

        public string Operation { get; set; }
    }
}
