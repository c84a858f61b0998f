// Stand-in for the host platform: raised after an operation's transaction.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AfterExecuteOperationTransaction : EventArgs
    {
        public AfterExecuteOperationTransaction(DynamicObject[] dataEntitys)
        {
            DataEntitys = dataEntitys;
        }

        public DynamicObject[] DataEntitys { get; set; }
        public IEnumerable<Kingdee.BOS.Core.ExtendedDataEntity> SelectedRows { get; set; }
    }
}
