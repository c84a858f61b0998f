// Stand-in for the host platform: a panel of a form holding other controls; it keeps the layouts of
// the controls added to it and records each control added (key, caption, place, width, label width).
using System.Collections.Generic;
using System.Linq;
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
            foreach (var c in layoutInfo.Appearances.OfType<Kingdee.BOS.Core.Metadata.ControlElement.ControlAppearance>())
                CustomProperties["added " + c.Key] = string.Format("{0} top={1} left={2} width={3} label={4}", c.Caption, c.Top, c.Left, c.Width, c.LabelWidth);
        }
    }
}
