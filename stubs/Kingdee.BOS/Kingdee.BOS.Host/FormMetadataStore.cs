// Stand-in for the host platform: where the host keeps form metadata. The stand-in reads a plain
// form description, METADATAPATH/FORMID.json:
// {"Id","Name","Entities":[{"Key","TableName","Entry":bool,"PkFieldName","Fields":[{"Key","FieldName","PropertyName","Type" (string, int, long, decimal, bool, datetime, object),"LookUpObjectId","LookUpTable"}]}]};
// the first entity is the header.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Host
{
    public static class FormMetadataStore
    {
        private static readonly Dictionary<string, FormMetadata> cache = new Dictionary<string, FormMetadata>(StringComparer.OrdinalIgnoreCase);

        public static void Register(FormMetadata meta)
        {
            lock (cache) cache[meta.Id] = meta;
        }

        /// <summary>The form's metadata, or null when the host has no description of it.</summary>
        public static FormMetadata Find(string formId)
        {
            if (string.IsNullOrEmpty(formId)) return null;
            lock (cache)
            {
                FormMetadata m;
                if (cache.TryGetValue(formId, out m)) return m;
            }
            string dir = HostSettings.MetadataPath;
            if (dir == null) return null;
            string file = Path.Combine(dir, formId + ".json");
            if (!File.Exists(file)) return null;
            FormMetadata meta = Parse(File.ReadAllText(file));
            Register(meta);
            return meta;
        }

        public static FormMetadata Parse(string json)
        {
            JObject o = JObject.Parse(json);
            var meta = new FormMetadata();
            var form = meta.BusinessInfo.GetForm();
            form.Id = (string)o["Id"];
            form.Name = (string)o["Name"] ?? form.Id;
            Entity head = null;
            foreach (JObject e in (JArray)o["Entities"] ?? new JArray())
            {
                bool entry = (bool?)e["Entry"] ?? false;
                Entity entity = entry ? (Entity)new EntryEntity() : new HeadEntity();
                entity.Key = (string)e["Key"];
                entity.TableName = (string)e["TableName"];
                entity.EntryPkFieldName = (string)e["PkFieldName"] ?? (entry ? "FEntryID" : "FID");
                entity.DynamicObjectType = new DynamicObjectType(entry ? entity.Key : form.Id);
                var pk = entity.DynamicObjectType.RegisterSimpleProperty(entity.EntryPkFieldName, typeof(long));
                entity.DynamicObjectType.PrimaryKey = pk;
                foreach (JObject f in (JArray)e["Fields"] ?? new JArray())
                {
                    string lookUp = (string)f["LookUpObjectId"];
                    Field field = lookUp == null ? new Field() : new BaseDataField { LookUpObjectId = lookUp, LookUpObject = new LookUpObject { FormId = lookUp, TableName = (string)f["LookUpTable"] } };
                    field.Key = (string)f["Key"];
                    field.FieldName = (string)f["FieldName"] ?? field.Key;
                    field.PropertyName = (string)f["PropertyName"] ?? field.Key;
                    field.Name = new LocaleValue((string)f["Name"] ?? field.Key);
                    field.Entity = entity;
                    entity.DynamicObjectType.RegisterSimpleProperty(field.PropertyName, TypeOf((string)f["Type"]));
                    entity.Fields.Add(field);
                }
                if (head == null)
                {
                    head = entity;
                }
                else
                {
                    head.DynamicObjectType.RegisterCollectionProperty(entity.Key, entity.DynamicObjectType);
                }
                meta.BusinessInfo.Entrys.Add(entity);
            }
            if (head != null) form.PkFieldName = head.EntryPkFieldName;
            return meta;
        }

        private static Type TypeOf(string name)
        {
            switch ((name ?? "string").ToLowerInvariant())
            {
                case "int": return typeof(int);
                case "long": return typeof(long);
                case "decimal": return typeof(decimal);
                case "bool": return typeof(bool);
                case "datetime": return typeof(DateTime);
                case "object": return typeof(object);
                default: return typeof(string);
            }
        }
    }
}
