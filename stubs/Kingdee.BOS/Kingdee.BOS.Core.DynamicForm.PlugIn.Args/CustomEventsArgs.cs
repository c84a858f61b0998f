// Stand-in for the host platform: raised for a control's own events.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class CustomEventsArgs : EventArgs
    {
        public CustomEventsArgs(string key, string eventName, string eventArgs)
        {
            Key = key;
            EventName = eventName;
            EventArgs = eventArgs;
        }

        public string Key { get; set; }
        public string EventName { get; set; }
        public string EventArgs { get; set; }
    }
}
