// Stand-in for the host platform: the metadata service, as the platform's service map serves it.
using System;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Contracts
{
    public interface IMetaDataService
    {
        FormMetadata Load(Context ctx, string formId, bool loadAll = true);
        System.Collections.Generic.List<Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement> GetConvertRules(Context ctx, string sourceFormId, string targetFormId);
    }
}
