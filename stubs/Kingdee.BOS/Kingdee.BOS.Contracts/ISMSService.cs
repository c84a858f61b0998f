// Stand-in for the host platform: the message-centre service, as the platform's service map serves
// it (Kingdee.BOS.App.ServiceHelper).
using System;
using Kingdee.BOS.Core.Msg;

namespace Kingdee.BOS.Contracts
{
    public interface ISMSService
    {
        bool SendMessage(Context ctx, MessageSend message, bool isSendNow);
    }
}
