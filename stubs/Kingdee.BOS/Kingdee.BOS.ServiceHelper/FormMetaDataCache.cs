// Stand-in for the host platform: form metadata through the host's cache (the stand-in's metadata
// store keeps each form once).
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.ServiceHelper
{
    public static class FormMetaDataCache
    {
        public static FormMetadata GetCachedFormMetaData(Context ctx, string formId)
        {
            return MetaDataServiceHelper.Load(ctx, formId);
        }

        /// <summary>A form in one of its layouts: the stand-in's descriptions have one layout each.</summary>
        public static FormMetadata GetCachedFormMetaData(Context ctx, string formId, string layoutId)
        {
            return GetCachedFormMetaData(ctx, formId);
        }
    }
}
