/*
 * Declares option calls: reading a typed value or a whole option by option number and
 * organization, and pushing selected options to a URL.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Common.BusinessEntity.SysOption;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// 参数设置业务服务
    /// </summary>
    public interface ISysOptionService
    {
        bool PostToO2O(Context ctx, int[] selectIds, string url, string accessToken);
       
        T GetSysOptionValue<T>(Context ctx, string optionNo , int orgId);

        SysOption GetOrgSysOption(Context ctx, string optionNo, int orgId);
    } 
}
