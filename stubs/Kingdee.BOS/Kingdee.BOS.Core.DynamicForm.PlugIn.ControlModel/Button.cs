// Stand-in for the host platform: a button of a form (its Enabled and Visible kept as set).
namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class Button : Control
    {
        public Button(string key) : base(key)
        {
        }
    }
}
