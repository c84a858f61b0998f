// Stand-in for the host platform: a container split in two panels; a hidden first panel is kept as
// the custom property "HideFirstPanel".
namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class SplitContainer : Control
    {
        public SplitContainer(string key) : base(key) { }

        public void HideFirstPanel(bool hide)
        {
            CustomProperties["HideFirstPanel"] = hide;
        }
    }
}
