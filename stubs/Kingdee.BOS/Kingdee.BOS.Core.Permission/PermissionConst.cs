// Stand-in for the host platform: the ids of the platform's function permission items.
namespace Kingdee.BOS.Core.Permission
{
    public static class PermissionConst
    {
        /// <summary>View (use) permission.</summary>
        public const string View = "6e44119a58cb4a8e86f6c385e14a17ad";
    }
}
