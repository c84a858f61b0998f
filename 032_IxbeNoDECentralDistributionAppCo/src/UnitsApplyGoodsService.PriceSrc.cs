using Kingdee.BOS;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.SCM;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public partial class UnitsApplyGoodsService
    {
        /// <summary>
        /// 出库方案: the distribution price source of the group (system parameter FRGCDPriceSrc without
        /// an organisation), C (the price list) when none is set; the caller then takes the using
        /// organisation's own.
        /// </summary>
        private string GetCDPriceSrcPra(Context ctx)
        {
            return IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<string>(ctx, 0, "DE_SCMS_SystemParameter", DEConst.PARAM_CDPriceSrc, CDPriceSrcCode.C.ToString());
        }
    }
}
