/*
 * Reads one system profile value for a form and organization. The request passes four checks in
 * order: posData not blank, formId not blank, OrgId not zero and Key not blank. The first failing
 * check returns InvalidParam with its own message. A valid request gets Success with an object
 * pairing the Key and the value from ICommonService.GetSystemProfile.
 */
using System.Web;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    public class SystemProfileQuery : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            if (string.IsNullOrWhiteSpace(posData))
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("参数posData不允许为空"));
            }

            // Deserialization runs before the formId check, so posData is parsed even when formId
            // will be rejected.
            var systemProfileQueryArgs = KDObjectConverter.DeserializeObject<SystemProfileQueryArgs>(posData);

            if (string.IsNullOrWhiteSpace(formId))
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, "参数[FormId]不能为空");
            }

            // OrgId is a non-nullable long, so an omitted value arrives as 0 and zero is how a
            // missing organization is detected.
            if (systemProfileQueryArgs.OrgId == 0)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, "参数[OrgId]不能为空");
            }

            if (string.IsNullOrWhiteSpace(systemProfileQueryArgs.Key))
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, "参数[Key]不能为空");
            }
            var commonService = ServiceFactory.GetLocalService<ICommonService>();
            return BaseFunc.GetCommonResponse(ResponseCode.Success, new
                {
                    Key = systemProfileQueryArgs.Key,
                    Value = commonService.GetSystemProfile(BOSContext, systemProfileQueryArgs.OrgId, formId, systemProfileQueryArgs.Key, systemProfileQueryArgs.DefaultValue)
                }, ResponseMessage.Success);
        }
    }

    internal class SystemProfileQueryArgs
    {
        public long OrgId { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// Passed through to GetSystemProfile untouched; its type is whatever the JSON deserializer
        /// produced.
        /// </summary>
        public object DefaultValue { get; set; }
    }
}
