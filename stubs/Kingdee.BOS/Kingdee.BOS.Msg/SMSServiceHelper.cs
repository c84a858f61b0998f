// Stand-in for the host platform: the cloud SMS service helper: hands the message to the message
// centre (which keeps what it was asked to send); a message without text or receivers is refused.
using System.Linq;
using Kingdee.BOS.BusinessEntity.CloudPlatform;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.Msg
{
    public static class SMSServiceHelper
    {
        public static ResultInfo<CloudApiInfo> SendMessage(Context ctx, CloudSMSInfo info)
        {
            var mobiles = (info.PhoneInfos ?? new System.Collections.Generic.List<PhoneInfo>()).Where(p => !string.IsNullOrWhiteSpace(p.Phone)).Select(p => p.Phone).ToList();
            if (string.IsNullOrWhiteSpace(info.SMSMessage) || mobiles.Count == 0)
            {
                return new ResultInfo<CloudApiInfo>("no message text or receiver", null, false);
            }
            Kingdee.BOS.App.ServiceHelper.GetService<ISMSService>().SendSMS(ctx, mobiles, info.SMSMessage);
            return new ResultInfo<CloudApiInfo>(string.Empty, new CloudApiInfo { Code = "0", Message = "sent " + mobiles.Count }, true);
        }
    }
}
