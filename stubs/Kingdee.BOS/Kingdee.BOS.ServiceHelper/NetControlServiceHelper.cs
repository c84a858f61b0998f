// Stand-in for the host platform: a form's run kept from running twice at once: the lock is the
// form's business object control (NetworkCtrlServiceHelper); the stand-in's locks already exclude a
// control from itself, the only mutex the product names (the form itself).
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.NetworkCtrl;

namespace Kingdee.BOS.ServiceHelper
{
    public static class NetControlServiceHelper
    {
        public static NetworkCtrlResult GetMutexFormNetCtlResult(Context ctx, FormMetadata current, List<FormMetadata> mutexForms)
        {
            string formId = current.BusinessInfo.GetForm().Id;
            NetworkCtrlObject ctrl = NetworkCtrlServiceHelper.GetNetCtrl(ctx, formId, NetworkCtrlType.BUSINESSOBJECT, "Run");
            return NetworkCtrlServiceHelper.BeginNetCtrl(ctx, ctrl, new NetWorkRunTimeParam { BillName = new LocaleValue(formId), OperationName = new LocaleValue("Run"), InterID = formId });
        }

        public static void CommitNetCtrl(Context ctx, NetworkCtrlResult result)
        {
            NetworkCtrlServiceHelper.CommitNetCtrl(ctx, result);
        }
    }
}
