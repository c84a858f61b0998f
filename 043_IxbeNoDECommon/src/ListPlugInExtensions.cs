using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Common
{
    /// <summary>
    /// The list helpers of DECommon, called on a list plug-in.
    /// </summary>
    public static class ListPlugInExtensions
    {
        /// <summary>The bills of the list's chosen rows.</summary>
        public static DynamicObject[] GetListSelectRowsData(this AbstractListPlugIn plugin, string formID)
        {
            return DECommon.GetListSelectRowsData(plugin, formID);
        }
    }
}
