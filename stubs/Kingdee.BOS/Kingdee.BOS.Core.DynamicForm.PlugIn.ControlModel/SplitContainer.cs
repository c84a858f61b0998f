// Stand-in for the host platform: a container split in two panels; a hidden panel is kept as the
// custom property "HideFirstPanel" or "SecondPanelHidden".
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

        public void HideFirstPanel(bool hide)
        {
            CustomProperties["HideFirstPanel"] = hide;
        }
    }
}
