using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.Common.BusinessEntity
{
    /// <summary>
    /// Sends a text message to the mobile numbers through the platform's SMS service.
    /// </summary>
    public static class SMSServiceHelper
    {
        public static void SendSMS(Context ctx, List<string> mobiles, string content)
        {
            Kingdee.BOS.App.ServiceHelper.GetService<ISMSService>().SendSMS(ctx, mobiles, content);
        }
    }
}
