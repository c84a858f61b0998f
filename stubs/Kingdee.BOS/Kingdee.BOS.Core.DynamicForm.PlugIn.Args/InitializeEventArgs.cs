// Stand-in for the host platform: raised when a form's plug-ins are set up.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class InitializeEventArgs : EventArgs
    {
        public InitializeEventArgs(DynamicFormOpenParameter paramter, object context=null)
        {
            Paramter = paramter;
            Context = context;
        }

        public DynamicFormOpenParameter Paramter { get; set; }
        public object Context { get; set; }
    }
}
