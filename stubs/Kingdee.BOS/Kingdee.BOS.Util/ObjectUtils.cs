// Stand-in for the host platform: small checks on values; copies of entities.
using System;
using System.Collections;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Util
{
    public static class ObjectUtils
    {
        public static string GetString(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        public static bool IsNullOrEmpty(object value)
        {
            if (value == null || value == DBNull.Value) return true;
            var s = value as string;
            if (s != null) return s.Length == 0;
            var c = value as ICollection;
            return c != null && c.Count == 0;
        }

        /// <summary>A deep copy of an entity or a collection of them (their rows and entries copied
        /// too), or of a form's metadata (business info, layout, a field, an appearance: all it holds
        /// copied); other values are returned as they are.</summary>
        public static object CreateCopy(object value)
        {
            if (value != null && value.GetType().IsSerializable && (value.GetType().Namespace ?? string.Empty).StartsWith("Kingdee.BOS.Core.Metadata"))
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (var stream = new System.IO.MemoryStream())
                {
                    formatter.Serialize(stream, value);
                    stream.Position = 0;
                    return formatter.Deserialize(stream);
                }
            }
            var rows = value as DynamicObjectCollection;
            if (rows != null) return new DynamicObjectCollection(rows.DynamicCollectionItemPropertyType, rows.Parent, rows.Select(r => (DynamicObject)CreateCopy(r)));
            var o = value as DynamicObject;
            if (o == null) return value;
            var copy = new DynamicObject(o.DynamicObjectType) { Parent = o.Parent };
            foreach (var p in o.DynamicObjectType.Properties.ToList())
            {
                var items = o[p.Name] as DynamicObjectCollection;
                if (items == null) copy[p.Name] = CreateCopy(o[p.Name]);
                else foreach (DynamicObject r in items) ((DynamicObjectCollection)copy[p.Name]).Add((DynamicObject)CreateCopy(r));
            }
            return copy;
        }

        public static bool IsNullOrEmptyOrWhiteSpace(object value)
        {
            if (IsNullOrEmpty(value)) return true;
            var s = value as string;
            return s != null && s.Trim().Length == 0;
        }
    }
}
