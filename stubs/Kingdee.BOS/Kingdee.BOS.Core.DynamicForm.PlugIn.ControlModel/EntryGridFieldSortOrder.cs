// Stand-in for the host platform: the order an entry grid sorts a column in.
namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public enum EntryGridFieldSortOrder
    {
        Asc,
        Desc
    }
}
