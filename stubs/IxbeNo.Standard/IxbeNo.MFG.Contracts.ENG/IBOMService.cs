// Stand-in for the platform maker's standard modules: the manufacturing module's BOM service.
using Kingdee.BOS;

namespace IxbeNo.MFG.Contracts.ENG
{
    public interface IBOMService
    {
        /// <summary>The key of the highest version of the material's (by master id) approved, enabled BOMs
        /// used by the organisation; 0 when it has none.</summary>
        long GetHightVersionBomKey(Context ctx, long materialMasterId, long useOrgId);
    }
}
