// Stand-in for the host platform: the conversion (push) helper: the rules come from the metadata
// service, a push from the conversion service (the stand-in host serves none: see IConvertService).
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

        public static ConvertOperationResult Push(Context ctx, PushArgs args, OperateOption option)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>().Push(ctx, args, option);
        }
    }
}
