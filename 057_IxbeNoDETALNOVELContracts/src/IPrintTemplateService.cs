/*
 * Declares two entry points: saving a print template from named file bytes plus form fields, and a
 * generic Process call over contact info.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace  IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IPrintTemplateService
    {
        /// <summary>
        /// 套打http方式
        /// </summary>
        ResponseInfoV2 SavePrintTemplate(Context ctx, Dictionary<string, byte[]> files, NameValueCollection form);

        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
