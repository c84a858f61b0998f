// Stand-in for the host platform: raised when a tab is chosen.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class TabItemSelectedChangeEventArgs : EventArgs
    {
        public TabItemSelectedChangeEventArgs(string key, int tabIndex)
        {
            Key = key;
            TabIndex = tabIndex;
        }

        public string Key { get; set; }
        public int TabIndex { get; set; }
        /// <summary>The key of the tab chosen.</summary>
        public string TabKey { get; set; }
    }
}
