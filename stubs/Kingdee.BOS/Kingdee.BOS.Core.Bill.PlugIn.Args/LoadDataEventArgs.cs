// Stand-in for the host platform: raised when a bill loads its data.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Bill.PlugIn.Args
{
    public class LoadDataEventArgs : CancelEventArgs
    {
        public LoadDataEventArgs(object pkValue)
        {
            PkValue = pkValue;
        }

        public object PkValue { get; set; }
    }
}
