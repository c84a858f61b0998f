// Stand-in for the host platform: raised so an operation plug-in names the fields it reads.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class PreparePropertysEventArgs : EventArgs
    {
        public List<string> FieldKeys { get; set; }
    }
}
