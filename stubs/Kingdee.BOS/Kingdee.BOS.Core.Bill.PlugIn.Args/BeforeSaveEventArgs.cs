// Stand-in for the host platform: raised before a bill is saved.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Bill.PlugIn.Args
{
    public class BeforeSaveEventArgs : CancelEventArgs
    {
        public BeforeSaveEventArgs() { }

        public BeforeSaveEventArgs(DynamicObject[] dynamicObjects)
        {
            DynamicObjects = dynamicObjects;
        }

        /// <summary>The bills about to be saved.</summary>
        public DynamicObject[] DynamicObjects { get; private set; }
    }
}
