// Stand-in for the host platform: the grid of a tree entry (rows under parent rows); rows expanded are
// kept as the custom property "expanded[ROW]" (false: collapsed).
namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class TreeEntryGrid : EntryGrid
    {
        public TreeEntryGrid(string key) : base(key) { }

        public void ExpandedRow(int row)
        {
            CustomProperties["expanded[" + row + "]"] = true;
        }

        public void CollapsedRow(int row)
        {
            CustomProperties["expanded[" + row + "]"] = false;
        }
    }
}
