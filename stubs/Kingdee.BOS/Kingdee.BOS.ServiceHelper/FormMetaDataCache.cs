// Stand-in for the host platform: form metadata through the host's cache (the stand-in's metadata
// store keeps each form once).
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.ServiceHelper
{
    public static class FormMetaDataCache
    {
        /// <summary>The form's metadata; none (null) for no form id.</summary>
        public static FormMetadata GetCachedFormMetaData(Context ctx, string formId)
        {
            return string.IsNullOrEmpty(formId) ? null : MetaDataServiceHelper.Load(ctx, formId);
        }

        /// <summary>A form in one of its layouts: the stand-in's descriptions have one layout each.</summary>
        public static FormMetadata GetCachedFormMetaData(Context ctx, string formId, string layoutId)
        {
            return GetCachedFormMetaData(ctx, formId);
        }
    }
}
