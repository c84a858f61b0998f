// Stand-in for the host platform: raised when a form makes its new data object.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BizDataEventArgs : EventArgs
    {
        public DynamicObject BizDataObject { get; set; }
    }
}
