// Stand-in for the host platform: raised before the conversion form is shown.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class ShowConvertOpFormEventArgs : Kingdee.BOS.Core.DynamicForm.PlugIn.Args.CancelEventArgs
    {
        public ListSelectedRow[] SelectedRows { get; set; }
    }
}
