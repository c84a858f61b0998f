// Stand-in for the host platform: sets controls enabled or visible.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IStyleManager
    {
        void SetEnabled(string key, string reason, bool enabled);
        /// <summary>Sets a field enabled or not on one entry row.</summary>
        void SetEnabled(string key, object row, string reason, bool enabled);
        void SetVisible(string key, string reason, bool visible);
        /// <summary>Sets the whole form enabled or not.</summary>
        void SetFormEnabled(string reason, bool enabled);
    }
}
