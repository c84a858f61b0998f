// Stand-in for the host platform: records what plug-ins enable, disable, show and hide.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Host
{
    public class HostStyleManager : IStyleManager
    {
        public HostStyleManager()
        {
            Calls = new List<string>();
        }

        public List<string> Calls { get; private set; }

        /// <summary>
        /// Unlike the platform's style manager, this changes no control: each call only appends to
        /// Calls and drops the reason and row.
        /// </summary>
        public void SetEnabled(string key, string reason, bool enabled)
        {
            Calls.Add(string.Format("{0} enabled={1}", key, enabled));
        }

        public void SetEnabled(string key, object row, string reason, bool enabled)
        {
            Calls.Add(string.Format("{0} (row) enabled={1}", key, enabled));
        }

        public void SetVisible(string key, string reason, bool visible)
        {
            Calls.Add(string.Format("{0} visible={1}", key, visible));
        }

        public void SetFormEnabled(string reason, bool enabled)
        {
            Calls.Add(string.Format("form enabled={0}", enabled));
        }
    }
}
