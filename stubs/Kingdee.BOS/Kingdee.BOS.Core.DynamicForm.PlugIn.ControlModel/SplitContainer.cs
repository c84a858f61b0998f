// Stand-in for the host platform: a split container of a form: which panel is hidden is kept for
// the caller to read.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class SplitContainer : Control
    {
        public SplitContainer(string key) : base(key) { }

        public void HideSecondPanel(bool hide)
        {
            CustomProperties["SecondPanelHidden"] = hide;
        }
    }
}
