// Stand-in for the host platform: a text in several languages, by locale id.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS
{
    [Serializable]
    public class LocaleValue : Dictionary<int, string>
    {
        public LocaleValue() { }

        /// <summary>A copy's text (a form's metadata is copied by serialization).</summary>
        protected LocaleValue(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public void Add(KeyValuePair<int, string> item)
        {
            this[item.Key] = item.Value;
        }

        public LocaleValue(string value, int lcid = 2052)
        {
            this[lcid] = value;
        }

        public static implicit operator string(LocaleValue value)
        {
            return value == null ? null : value.ToString();
        }

        public static implicit operator LocaleValue(string value)
        {
            return value == null ? null : new LocaleValue(value);
        }

        public override string ToString()
        {
            foreach (var kv in this) return kv.Value;
            return string.Empty;
        }
    }
}
