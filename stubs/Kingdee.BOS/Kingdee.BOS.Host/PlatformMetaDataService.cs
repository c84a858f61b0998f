// Stand-in for the host platform: the metadata service over the form descriptions the stand-in knows.
using System;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformMetaDataService : IMetaDataService
    {
        public FormMetadata Load(Context ctx, string formId, bool loadAll = true)
        {
            return MetaDataServiceHelper.Load(ctx, formId, loadAll);
        }

        /// <summary>The conversion rules the source form's description gives for the target form.</summary>
        public System.Collections.Generic.List<Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement> GetConvertRules(Context ctx, string sourceFormId, string targetFormId)
        {
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(FormMetadataStore.ConvertRulesOf(sourceFormId),
                r => string.Equals(r.TargetFormId, targetFormId, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
