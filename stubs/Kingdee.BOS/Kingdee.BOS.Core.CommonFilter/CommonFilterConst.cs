// Stand-in for the host platform: keys of the filter controls and of the filter metadata's JSON.
namespace Kingdee.BOS.Core.CommonFilter
{
    public static class CommonFilterConst
    {
        public const string ControlKey_EntitySelect = "FEntitySelect";
        public const string JSONKey_CompareTypes = "CompareTypes";
        public const string JSONKey_Logics = "Logics";
    }
}
