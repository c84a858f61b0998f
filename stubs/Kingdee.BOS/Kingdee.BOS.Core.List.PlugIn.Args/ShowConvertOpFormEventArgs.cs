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
        /// <summary>The conversion asked (push or draw).</summary>
        public FormOperationEnum ConvertOperation { get; set; }
        /// <summary>The target (push) or source (draw) bills offered, a List&lt;ConvertBillElement&gt;; plug-ins may remove or reorder them.</summary>
        public object Bills { get; set; }
    }
}
