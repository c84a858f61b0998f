/*
 * Reads the FMultiUnitCheck value of the JALMEREN_StockParameter profile for a given organization
 * and returns it as the boolean FIsMultiUnitCheck in a mobile success wrapper, with exceptions
 * turned into a wrapped error holding the message and stack trace.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.ServicesStub;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.App.Core.Mobile;
using System;


namespace IxbeNo.DE.SCM.App.Core
{
    public class SystemParamService
    {
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            JSONObject result = new JSONObject();
            try
            {
                SystemParamArg arg = KDObjectConverter.DeserializeObject<SystemParamArg>(parameter);
                // A zero or negative org id skips the profile lookup and returns success with an
                // empty object, so FIsMultiUnitCheck is absent rather than false.
                if (arg.OrgId <= 0)
                {
                    result = MobileCommonService.WrapSuccess(new JSONObject(), 0);
                }
                else
                {
                    result = this.GetSystemParam(ctx, arg);
                }
            }
            catch (Exception ex)
            {
                result = MobileCommonService.WrapError(string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return result;
        }

        private JSONObject GetSystemParam(Context ctx, SystemParamArg arg)
        {
            JSONObject result = new JSONObject();
            var clientService = ServiceFactory.GetLocalService<ICommonService>();
            // The profile value is turned into text and compared with "true" ignoring case, so
            // "True" gives true and any other text gives false.
            string sMultiUnitCheck = clientService.GetSystemProfile(ctx, arg.OrgId, "JALMEREN_StockParameter", "FMultiUnitCheck", false).ToString();
            result.Add("FIsMultiUnitCheck", StringUtils.EqualsIgnoreCase(sMultiUnitCheck, "true"));
            return MobileCommonService.WrapSuccess(result, 0);
        }
    }

    public class SystemParamArg
    {
        // 根据组织ID，查询控制参数
        public long OrgId { get; set; }
    }
}
