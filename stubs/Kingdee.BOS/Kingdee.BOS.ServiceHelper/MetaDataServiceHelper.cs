// Stand-in for the host platform: the platform's metadata service: form metadata from the host's
// form descriptions.
using System;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;

namespace Kingdee.BOS.ServiceHelper
{
    public static class MetaDataServiceHelper
    {
        public static FormMetadata Load(Context ctx, string formId, bool loadAll = true)
        {
            FormMetadata meta = FormMetadataStore.Find(formId);
            if (meta == null)
            {
                throw new KDException("MetaDataServiceHelper", "the host has no metadata for form " + formId);
            }
            return meta;
        }

        public static FormMetadata GetFormMetaData(Context ctx, string formId)
        {
            return Load(ctx, formId);
        }
    }
}
