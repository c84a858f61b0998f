// Stand-in for the host platform: the filter model of a list.
using Kingdee.BOS.Model.CommonFilter;

namespace Kingdee.BOS.Model.ListFilter
{
    public class ListFilterModel : FilterModel
    {
    }
}
