// Stand-in for the host platform: a panel of a form holding other controls; it keeps the layouts of
// the controls added to it.
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class Container : Control
    {
        public Container(string key) : base(key)
        {
        }

        /// <summary>The layouts added to the panel, in order.</summary>
        public List<LayoutInfo> AddedLayouts { get; } = new List<LayoutInfo>();

        public void AddControls(LayoutInfo layoutInfo)
        {
            AddedLayouts.Add(layoutInfo);
        }
    }
}
