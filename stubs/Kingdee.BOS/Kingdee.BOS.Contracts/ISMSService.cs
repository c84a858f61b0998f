// Stand-in for the host platform: the message-centre service, as the platform's service map serves
// it (Kingdee.BOS.App.ServiceHelper).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Msg;

namespace Kingdee.BOS.Contracts
{
    public interface ISMSService
    {
        bool SendMessage(Context ctx, MessageSend message, bool isSendNow);

        /// <summary>Sends one text message to each of the mobile numbers.</summary>
        void SendSMS(Context ctx, List<string> mobiles, string content);
    }
}
