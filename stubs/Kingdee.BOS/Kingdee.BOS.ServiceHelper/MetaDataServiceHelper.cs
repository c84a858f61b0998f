// Stand-in for the host platform: the platform's metadata service: form metadata from the host's
// form descriptions.
using System;
using System.Collections.Generic;
using System.IO;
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

        /// <summary>The base data forms the host has descriptions of (the filter's SQL on the platform's form
        /// table is not read): each form's header table and key, numbers and names in FNUMBER, FNAME.</summary>
        public static List<LookUpObject> GetLookupObjects(Context ctx, LookUpObjectFilter filter)
        {
            var result = new List<LookUpObject>();
            if (HostSettings.MetadataPath == null || !Directory.Exists(HostSettings.MetadataPath)) return result;
            foreach (string file in Directory.GetFiles(HostSettings.MetadataPath, "*.json"))
            {
                FormMetadata meta = FormMetadataStore.Find(Path.GetFileNameWithoutExtension(file));
                if (meta == null || meta.BusinessInfo.Entrys.Count == 0) continue;
                var head = meta.BusinessInfo.Entrys[0];
                result.Add(new LookUpObject { FormId = meta.Id, TableName = head.TableName, PkFieldName = head.EntryPkFieldName, NumberFieldName = "FNUMBER", NameFieldName = "FNAME" });
            }
            return result;
        }

        /// <summary>Keeps the changed metadata as the form's: later loads of the form get it.</summary>
        public static void Save(Context ctx, FormMetadata meta)
        {
            FormMetadataStore.Register(meta);
        }

        public static FormMetadata GetFormMetaData(Context ctx, string formId)
        {
            return Load(ctx, formId);
        }
    }
}
