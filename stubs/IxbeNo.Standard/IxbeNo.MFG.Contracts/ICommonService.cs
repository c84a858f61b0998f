// Stand-in for the platform maker's standard modules: the manufacturing module's common service.
using Kingdee.BOS;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.MFG.Contracts
{
    public interface ICommonService
    {
        /// <summary>How the organisations share the base data of the form (e.g. BD_MATERIAL).</summary>
        BOSEnums.Enu_BaseDataPolicyType GetBaseDataPolicyType(Context ctx, string formId);
    }
}
