// Stand-in for the host platform: the conversion (push) helper: the rules come from the metadata
// service (and the bills a form converts to from its rules), a push from the conversion service (the stand-in host serves none: see IConvertService).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.ServiceHelper
{
    public static class ConvertServiceHelper
    {
        public static List<ConvertRuleElement> GetConvertRules(Context ctx, string sourceFormId, string targetFormId)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>().GetConvertRules(ctx, sourceFormId, targetFormId);
        }

        /// <summary>The bills the form converts to: the targets of its conversion rules (the stand-in's
        /// rules all push, so the operation and the last flag choose nothing).</summary>
        public static List<ConvertBillElement> GetConvertBills(Context ctx, Kingdee.BOS.Core.DynamicForm.FormOperationEnum operation, string formId, bool isPush)
        {
            var result = new List<ConvertBillElement>();
            foreach (var rule in Kingdee.BOS.Host.FormMetadataStore.ConvertRulesOf(formId))
            {
                if (result.Exists(b => string.Equals(b.FormID, rule.TargetFormId, StringComparison.OrdinalIgnoreCase))) continue;
                result.Add(new ConvertBillElement { FormID = rule.TargetFormId, Name = new LocaleValue(rule.TargetFormId) });
            }
            return result;
        }

        public static ConvertOperationResult Push(Context ctx, PushArgs args, OperateOption option)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>().Push(ctx, args, option);
        }
    }
}
