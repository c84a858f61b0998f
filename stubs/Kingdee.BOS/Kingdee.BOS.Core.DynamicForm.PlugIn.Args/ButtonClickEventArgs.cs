// Stand-in for the host platform: raised when a button is clicked.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class ButtonClickEventArgs : CancelEventArgs
    {
        public ButtonClickEventArgs(string key)
        {
            Key = key;
        }

        /// <summary>A click raised by code, with the button's text (which no caller reads).</summary>
        public ButtonClickEventArgs(string key, string text) : this(key)
        {
        }

        public string Key { get; set; }
    }
}
